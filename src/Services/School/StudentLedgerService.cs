/*
 * Records fee charges on a student's ledger and soft-deletes ledger rows. Each change also updates
 * the student's cached Debits and Credits totals. Applying a template adds a debit row and raises
 * Debits, and both are written in one save. Deleting a row flags it and subtracts its amounts.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Services.School
{
    public class StudentLedgerService : IStudentLedgerService
    {
        private readonly ErpDbContext _context;

        public StudentLedgerService(ErpDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Adds one debit row for the sum of the template's active fee lines. An empty template sums
        /// to 0 and still records a zero debit.
        /// </summary>
        public async Task ApplyFeeTemplateToStudentAsync(int studentId, int templateId, int userId)
        {
            // 1. Get Student's Current Academic Year
            var academicYearId = await _context.SchStudentClasses
                .Where(x => x.StudentId == studentId && x.IsCurrent)
                .Select(x => x.AcademicYearId)
                .FirstOrDefaultAsync();

            // FirstOrDefaultAsync gives 0 when the student has no current class row, so 0 means
            // the student is not assigned.
            if (academicYearId == 0)
                throw new Exception("Student is not assigned to an academic year.");

            // 2. Calculate Total Fee Amount
            var totalAmount = await _context.SchFeeStructures
                .Where(x => x.TemplateId == templateId && x.IsActive)
                .SumAsync(x => x.Amount);

            // 3. Create Demand Entry (Debit)
            var ledger = new SchStudentLedger
            {
                StudentId = studentId,
                AcademicYearId = academicYearId,
                TemplateId = templateId,
                TransactionDate = DateTime.Now,
                DebitAmount = totalAmount,
                CreditAmount = 0,
                ReferenceNo = "Fee Demand",
                Description = "Fee applied from template",
                RefStudentLedgerId = null,
                IsDeleted = false,
                CreatedBy = userId,
                CreatedAt = DateTime.Now
            };

            // Add only tracks the row, and the single SaveChangesAsync below writes it together
            // with the balance change.
            _context.SchStudentLedgers.Add(ledger);

            // 4. Update Student Cached Balance
            var student = await _context.SchStudents
                .FirstOrDefaultAsync(x => x.StudentId == studentId);

            // If no student matches, the ledger row is still saved but no cached balance changes.
            if (student != null)
            {
                // Example: Debits of 500 plus a template summing to 1200 gives 1700.
                student.Debits += totalAmount;
            }

            await _context.SaveChangesAsync();
        }

        public async Task DeleteLedgerAsync(long ledgerId, int userId)
        {
            var record = await _context.SchStudentLedgers
                .FirstOrDefaultAsync(x => x.StudentLedgerId == ledgerId);

            // An unknown id returns without changes.
            if (record == null) return;

            record.IsDeleted = true;
            // FirstAsync throws if the row's student is missing, and nothing is saved in that
            // case.
            var student = await _context.SchStudents.FirstAsync(x => x.StudentId == record.StudentId);
            // Subtracting both amounts undoes what the row added; for example, a 1200 debit takes
            // Debits from 1700 back to 500.
            student.Debits -= record.DebitAmount;
            student.Credits -= record.CreditAmount;
            record.UpdatedBy = userId;
            record.UpdatedAt = DateTime.Now;

            await _context.SaveChangesAsync();
        }
    }
}
