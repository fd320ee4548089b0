/*
 * Lists students who still owe or are owed money, with paging and search, and shows one student's
 * full ledger with class, section and per-entry settlement. A balance is always opening debit
 * minus opening credit plus debits minus credits. Index filters and pages in the database using
 * the balance fields stored on the student. Ledger loads all of the student's non-deleted ledger
 * rows once, then matches payments to charges in memory through RefStudentLedgerId.
 */
using zaldeTia.Data;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.School
{
    public class SchStudentLedgerController : BaseSchoolController
    {
        private readonly ErpDbContext _context;

        public SchStudentLedgerController(ErpDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index(string search, int page = 1)
        {
            var pageSize = 15;

            var query = _context.SchStudents
                .Where(s => !s.IsDeleted);

            // A blank or whitespace search is ignored. Registration number and father's contact
            // must match exactly, while the name matches on any part.
            if (!string.IsNullOrWhiteSpace(search))
            {
                query = query.Where(s =>
                    s.RegnNo == search ||
                    s.StudentName.Contains(search) ||
                    s.FatherContact == search);
            }

            // Keeps only unsettled students, so negative (advance) balances stay in the list. For
            // example OpDr 500, OpCr 0, Debits 1200 and Credits 1700 give 0, and that student is
            // dropped.
            query = query.Where(s => s.OpDr - s.OpCr + s.Debits - s.Credits != 0);

            // Counted after all filters but before paging, so TotalPages covers every match and
            // not just this page.
            var totalCount = await query.CountAsync();

            // Sorting by name happens before Skip so pages follow alphabetical order. Page 3 with
            // size 15 skips 30 rows.
            var students = await query
                .OrderBy(s => s.StudentName)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();

            var rows = new List<StudentLedgerIndexVM>();
            foreach (var s in students)
            {
                var balance = s.OpDr - s.OpCr + s.Debits - s.Credits;
                rows.Add(new StudentLedgerIndexVM
                {
                    StudentId    = s.StudentId,
                    RegnNo       = s.RegnNo,
                    StudentName  = s.StudentName,
                    FatherContact = s.FatherContact,
                    Balance      = balance
                });
            }

            var vm = new StudentLedgerIndexPageVM
            {
                Students     = rows,
                CurrentPage  = page,
                TotalPages   = (int)Math.Ceiling(totalCount / (double)pageSize),
                Search       = search
            };

            return View(vm);
        }

        public async Task<IActionResult> Ledger(int studentId)
        {
            var student = await _context.SchStudents
                .FirstOrDefaultAsync(s => s.StudentId == studentId);

            if (student == null)
                return NotFound();

            string className = "";
            string sectionName = "";

            // Class and section are found through the current enrolment, then its class section,
            // then the class and section names. A missing link at any step leaves the names empty
            // instead of failing.
            var studentClass = await _context.SchStudentClasses
                .FirstOrDefaultAsync(sc => sc.StudentId == studentId && sc.IsCurrent);

            if (studentClass != null)
            {
                var classSection = await _context.SchClassSections
                    .FirstOrDefaultAsync(cs => cs.ClassSectionId == studentClass.ClassSectionId);

                if (classSection != null)
                {
                    className = await _context.SchClasses
                        .Where(c => c.ClassId == classSection.ClassId)
                        .Select(c => c.ClassName)
                        .FirstOrDefaultAsync() ?? "";

                    sectionName = await _context.SchSections
                        .Where(s => s.SectionId == classSection.SectionId)
                        .Select(s => s.SectionName)
                        .FirstOrDefaultAsync() ?? "";
                }
            }

            var ledgers = await _context.SchStudentLedgers
                .Where(l => l.StudentId == studentId && !l.IsDeleted)
                .OrderBy(l => l.TransactionDate)
                .ToListAsync();

            // Payments point at the charge they settle through RefStudentLedgerId. A debit of 1000
            // with linked credits of 300 and 200 gives PaidAgainst 500 and PendingAmount 500. A
            // row that nothing references shows its own debit as pending, or 0 for a credit row.
            var rows = ledgers.Select(l => new StudentLedgerRowVM
            {
                StudentLedgerId = l.StudentLedgerId,
                TxnDate         = l.TransactionDate,
                Description     = l.Description,
                Debit           = l.DebitAmount,
                Credit          = l.CreditAmount,
                PaidAgainst     = ledgers.Where(x => x.RefStudentLedgerId == l.StudentLedgerId)
                                         .Sum(x => x.CreditAmount),
                PendingAmount   = l.DebitAmount - ledgers
                                         .Where(x => x.RefStudentLedgerId == l.StudentLedgerId)
                                         .Sum(x => x.CreditAmount)
            }).ToList();

            // This balance uses totals from the loaded ledger rows, whereas Index uses the
            // student's stored Debits and Credits.
            var vm = new StudentLedgerVM
            {
                StudentId     = student.StudentId,
                RegnNo        = student.RegnNo,
                StudentName   = student.StudentName,
                ClassName     = className,
                SectionName   = sectionName,
                OpeningDebit  = student.OpDr,
                OpeningCredit = student.OpCr,
                Rows          = rows,
                TotalDebit    = rows.Sum(x => x.Debit),
                TotalCredit   = rows.Sum(x => x.Credit),
                Balance       = student.OpDr - student.OpCr + rows.Sum(x => x.Debit) - rows.Sum(x => x.Credit)
            };

            return View(vm);
        }

        
    }
}
