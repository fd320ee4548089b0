/*
 * Collects fees for one student. Index finds the student and builds a ledger grid in which each
 * debit row (a fee demand) shows how much the credit rows pointing back at it have paid. The GET
 * actions PayFull and PayPartial work out what is still pending on one debit row and fill the
 * shared Receipt form, with the amount either locked or left editable. Each POST path recomputes
 * pending from the database, saves a SchReceipt numbered by GenerateReceiptNo, adds a credit
 * ledger row linked to the debit through RefStudentLedgerId and raises the student's Credits
 * total. PrintReceipt follows those links back to build a printable receipt, and DeleteLedger
 * hands removal to the ledger service.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;
using zaldeTia.Services.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace zaldeTia.Controllers.School
{
    public class SchFeeCollectionController : BaseSchoolController
    {
        /// <summary>
        /// Every action uses this one context. The pending amount of a debit row is always rebuilt
        /// from the non-deleted credit rows that reference it.
        /// </summary>
        private readonly ErpDbContext _context;
        /// <summary>
        /// Used only by DeleteLedger.
        /// </summary>
        private readonly IStudentLedgerService _ledgerService;

        public SchFeeCollectionController(ErpDbContext context, IStudentLedgerService ledgerService)
        {
            _context = context;
            _ledgerService = ledgerService;
        }

        /// <summary>
        /// There are two entry modes. A search text resolves to one student and redirects with its
        /// id; a studentId loads the ledger grid. An empty or zero id, or an unknown one, renders
        /// an empty model.
        /// </summary>
        public async Task<IActionResult> Index(string? search, int? studentId)
        {
            var vm = new StudentFeeCollectionIndexVM();
            if (!string.IsNullOrWhiteSpace(search))
            {
                // A match is an exact registration number, part of the name, or an exact father or
                // mother contact. When several students match, the first by name wins, so
                // searching "ra" opens the alphabetically first student whose name contains it.
                var stud = await _context.SchStudents
                    .Where(s => s.RegnNo == search || s.StudentName.Contains(search) ||
                                s.FatherContact == search || s.MotherContact == search)
                    .OrderBy(s => s.StudentName)
                    .FirstOrDefaultAsync();
                if (stud != null)
                {
                    // The redirect leaves the student id in the URL. When nothing matches,
                    // execution falls through and uses whatever studentId came with the request.
                    return RedirectToAction(nameof(Index), new { studentId = stud.StudentId });
                }
            }

            if (!studentId.HasValue || studentId.Value == 0)
            {
                return View(vm);
            }

            var stu = await _context.SchStudents.FirstOrDefaultAsync(s => s.StudentId == studentId);
            if (stu == null)
            {
                return View(vm);
            }

            // Class
            var studentClass = await _context.SchStudentClasses.FirstOrDefaultAsync(sc => sc.StudentId == studentId && sc.IsCurrent);
            // Class and section names are found through the student's current SchStudentClasses
            // row, then its class section, then the class and section tables. A missing link at
            // any step leaves the name empty instead of failing.
            string className = "", sectionName = "";
            if (studentClass != null)
            {
                var classSection = await _context.SchClassSections.FirstOrDefaultAsync(cs => cs.ClassSectionId == studentClass.ClassSectionId);
                if (classSection != null)
                {
                    className = await _context.SchClasses.Where(c => c.ClassId == classSection.ClassId).Select(c => c.ClassName).FirstOrDefaultAsync() ?? "";
                    sectionName = await _context.SchSections.Where(s => s.SectionId == classSection.SectionId).Select(s => s.SectionName).FirstOrDefaultAsync() ?? "";
                }
            }

            // Ledger rows (for grid)
            var ledgers = await _context.SchStudentLedgers.Where(l => l.StudentId == studentId && !l.IsDeleted)
                .OrderBy(l => l.TransactionDate)
                .ToListAsync();

            // The projection runs over the list already loaded in memory. Academic year and
            // template names are therefore looked up separately for each row.
            var rows = ledgers
                .Select(l =>
                {
                    // Only debit rows gather payments. For a 5000 debit with non-deleted credits
                    // of 2000 and 1500 referencing it, paidAgainst is 3500 and PendingAmount is
                    // 1500. Credit rows have a DebitAmount of 0, so their pending is 0.
                    decimal paidAgainst = 0;
                    if (l.DebitAmount > 0)
                    {
                        paidAgainst = ledgers
                            .Where(x => x.RefStudentLedgerId == l.StudentLedgerId)
                            .Sum(x => x.CreditAmount);
                    }

                    // In this grid, a TemplateId that is null or not positive is shown as
                    // "Advance", because a null compared with > 0 evaluates to false.
                    return new StudentLedgerRowVM
                    {
                        StudentLedgerId = l.StudentLedgerId,
                        TxnDate = l.TransactionDate,
                        AcademicYear = _context.SchAcademicYears.Where(y => y.AcademicYearId == l.AcademicYearId).Select(y => y.AcademicYearName).FirstOrDefault() ?? "",
                        TemplateName = l.TemplateId > 0
                            ? _context.SchFeeTemplates.Where(t => t.FeeTemplateId == l.TemplateId).Select(t => t.TemplateName).FirstOrDefault() ?? ""
                            : "Advance",
                        Description = l.ReferenceNo,
                        Debit = l.DebitAmount,
                        Credit = l.CreditAmount,

                        PaidAgainst = paidAgainst,
                        PendingAmount = l.DebitAmount - paidAgainst
                    };
                }).ToList();

            vm.StudentId = stu.StudentId;
            vm.RegnNo = stu.RegnNo ?? "";
            vm.StudentName = stu.StudentName ?? "";
            vm.ClassName = className;
            vm.SectionName = sectionName;
            // The opening balances are passed through on their own. The totals below cover only
            // the non-deleted ledger rows.
            vm.OpDr = stu.OpDr;
            vm.OpCr = stu.OpCr;
            vm.TotalDebits = rows.Sum(x => x.Debit);
            vm.TotalCredits = rows.Sum(x => x.Credit);
            vm.LedgerRows = rows;
            return View(vm);
        }
        /// <summary>
        /// Prepares a receipt for the whole outstanding amount of one debit row. A missing row, or
        /// a row that is not a debit, gives 404, and a fully paid debit sends the user back to the
        /// grid.
        /// </summary>
        [HttpGet]
        public IActionResult PayFull(long ledgerId)
        {


            var ledger = _context.SchStudentLedgers
                .FirstOrDefault(x => x.StudentLedgerId == ledgerId);

            if (ledger == null || ledger.DebitAmount <= 0)
                return NotFound();

            // The amount already paid is the sum of non-deleted credits whose RefStudentLedgerId
            // is this debit. For a 3000 debit with 1000 paid, pending is 2000.
            decimal receiptAmount =
                _context.SchStudentLedgers
                .Where(l => l.RefStudentLedgerId == ledger.StudentLedgerId && !l.IsDeleted)
                .Sum(l => l.CreditAmount);

            decimal pending = ledger.DebitAmount - receiptAmount;
            if (pending <= 0)
                return RedirectToAction(nameof(Index), new { studentId = ledger.StudentId });
            // 3. Get student
            var student = _context.SchStudents
                .FirstOrDefault(s => s.StudentId == ledger.StudentId);

            if (student == null)
                return NotFound();


            string className = "";
            string sectionName = "";

            // 6. Get class/section from SchStudentClass
            var studentClass = _context.SchStudentClasses
                .FirstOrDefault(sc => sc.StudentId == student.StudentId && sc.IsCurrent);

            if (studentClass != null)
            {
                var classSection = _context.SchClassSections
                    .FirstOrDefault(cs => cs.ClassSectionId == studentClass.ClassSectionId);

                if (classSection != null)
                {
                    className = _context.SchClasses
                        .Where(c => c.ClassId == classSection.ClassId)
                        .Select(c => c.ClassName)
                        .FirstOrDefault() ?? "";

                    sectionName = _context.SchSections
                        .Where(s => s.SectionId == classSection.SectionId)
                        .Select(s => s.SectionName)
                        .FirstOrDefault() ?? "";
                }
            }

            // A debit with no template is labelled "Advance", and TemplateId is sent to the form
            // as 0.
            string templateName =
                ledger.TemplateId.HasValue
                ? _context.SchFeeTemplates
                    .Where(t => t.FeeTemplateId == ledger.TemplateId)
                    .Select(t => t.TemplateName)
                    .FirstOrDefault() ?? ""
                : "Advance";
            // AmountReadonly true makes this the full-payment variant of the shared Receipt view.
            // The amount is fixed to the pending value worked out above.
            var vm = new FeeReceiptVM
            {
                StudentId = student.StudentId,
                LedgerId = ledger.StudentLedgerId,
                AcademicYearId = ledger.AcademicYearId,
                TemplateId = ledger.TemplateId ?? 0,
                Amount = pending,
                AmountReadonly = true,

                RegnNo = student.RegnNo,
                StudentName = student.StudentName,
                ClassName = className,
                SectionName = sectionName,
                TemplateName = templateName
            };

            return View("Receipt", vm);
        }

        /// <summary>
        /// Builds the next receipt number as RCPT/&lt;two-digit start year&gt;&lt;two-digit end
        /// year&gt;/&lt;sequence&gt;. The year window runs from April to March, so any month from
        /// April on starts it in the current year. For a year ending in 24, May gives RCPT/2425/
        /// and February gives RCPT/2324/.
        /// </summary>
        public string GenerateReceiptNo()
        {
            var now = DateTime.Now;

            int startYear, endYear;

            if (now.Month >= 4)
            {
                startYear = now.Year % 100;
                endYear = (now.Year + 1) % 100;
            }
            else
            {
                startYear = (now.Year - 1) % 100;
                endYear = now.Year % 100;
            }

            string yearPart = $"{startYear:D2}{endYear:D2}";

            string prefix = $"RCPT/{yearPart}/";

            // The last receipt is the one with the highest ReceiptId under this prefix, not the
            // highest text. With a last number of RCPT/2425/0042, the next is RCPT/2425/0043.
            var lastReceipt = _context.SchReceipt
                 .Where(x => x.ReceiptNo.StartsWith(prefix))
                 .OrderByDescending(x => x.ReceiptId)
                 .Select(x => x.ReceiptNo)
                 .FirstOrDefault();

            int nextSeq = 1;

            // When no receipt exists yet in the window, or the last segment is not a number, the
            // sequence restarts at 1. The D4 format pads to four digits, and larger numbers simply
            // get longer.
            if (!string.IsNullOrEmpty(lastReceipt))
            {
                string lastSeqStr = lastReceipt.Split('/').Last();
                if (int.TryParse(lastSeqStr, out int lastSeq))
                {
                    nextSeq = lastSeq + 1;
                }
            }

            return $"{prefix}{nextSeq:D4}";
        }

        /// <summary>
        /// Records a full payment. The posted amount must equal the pending value recomputed now,
        /// so a form that went stale after another payment on the same debit is shown again with an
        /// error.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult PayFull(FeeReceiptVM vm)
        {
            var debitLedger = _context.SchStudentLedgers
       .FirstOrDefault(x => x.StudentLedgerId == vm.LedgerId);

            if (debitLedger == null)
                return NotFound();

            decimal receiptAmount =
              _context.SchStudentLedgers
              .Where(l => l.RefStudentLedgerId == debitLedger.StudentLedgerId && !l.IsDeleted)
              .Sum(l => l.CreditAmount);

            decimal pending = debitLedger.DebitAmount - receiptAmount;
            if (vm.Amount != pending)
            {
                ModelState.AddModelError("", "Invalid receipt amount.");
                return View("Receipt", vm);
            }
            // SAVE RECEIPT
            var receipt = new SchReceipt
            {
                ReceiptNo = GenerateReceiptNo(),
                StudentId = debitLedger.StudentId,
                ReceiptDate = DateTime.Now,
                TotalAmount = pending,
                PaymentMode = vm.PaymentMode,
                ReferenceNo = vm.ReferenceNo
            };

            // The receipt is saved first so that its generated ReceiptId and its number exist
            // before the credit ledger row refers to them.
            _context.SchReceipt.Add(receipt);
            _context.SaveChanges();

            // UPDATE LEDGER
            _context.SchStudentLedgers.Add(new SchStudentLedger
            {
                StudentId = debitLedger.StudentId,
                AcademicYearId = debitLedger.AcademicYearId,
                TemplateId = debitLedger.TemplateId,
                TransactionDate = DateTime.Now,
                DebitAmount = 0,
                CreditAmount = pending,
                ReferenceNo = receipt.ReceiptNo,
                Description = "Receipt against " + debitLedger.Description,
                RefStudentLedgerId = debitLedger.StudentLedgerId,
                ReceiptId = receipt.ReceiptId
            });
            // Credits is the student's running total of payments, which Advance uses for its
            // balance. This path dates the credit row with the current time and ignores any date
            // on the form.
            _context.SchStudents.Find(debitLedger.StudentId)!.Credits += pending;

            _context.SaveChanges();

            return RedirectToAction(nameof(Index), new { studentId = debitLedger.StudentId });
        }
        /// <summary>
        /// Same preparation as the GET PayFull, except that the amount is only a suggestion.
        /// AmountReadonly false lets the user enter any part of the pending value.
        /// </summary>
        [HttpGet]
        public IActionResult PayPartial(long ledgerId)
        {
            var ledger = _context.SchStudentLedgers.FirstOrDefault(x => x.StudentLedgerId == ledgerId);
            if (ledger == null || ledger.DebitAmount <= 0) return NotFound();

            decimal receiptAmount =
                _context.SchStudentLedgers
                .Where(l => l.RefStudentLedgerId == ledger.StudentLedgerId && !l.IsDeleted)
                .Sum(l => l.CreditAmount);

            decimal pending = ledger.DebitAmount - receiptAmount;
            if (pending <= 0) return RedirectToAction(nameof(Index), new { studentId = ledger.StudentId });

            var student = _context.SchStudents.FirstOrDefault(s => s.StudentId == ledger.StudentId);
            if (student == null) return NotFound();

            string className = "";
            string sectionName = "";

            var studentClass = _context.SchStudentClasses
                .FirstOrDefault(sc => sc.StudentId == student.StudentId && sc.IsCurrent);

            if (studentClass != null)
            {
                var classSection = _context.SchClassSections
                    .FirstOrDefault(cs => cs.ClassSectionId == studentClass.ClassSectionId);

                if (classSection != null)
                {
                    className = _context.SchClasses
                        .Where(c => c.ClassId == classSection.ClassId)
                        .Select(c => c.ClassName).FirstOrDefault() ?? "";

                    sectionName = _context.SchSections
                        .Where(s => s.SectionId == classSection.SectionId)
                        .Select(s => s.SectionName).FirstOrDefault() ?? "";
                }
            }

            string templateName = ledger.TemplateId.HasValue
                ? _context.SchFeeTemplates
                    .Where(t => t.FeeTemplateId == ledger.TemplateId)
                    .Select(t => t.TemplateName)
                    .FirstOrDefault() ?? ""
                : "Advance";

            var vm = new FeeReceiptVM
            {
                StudentId = student.StudentId,
                LedgerId = ledger.StudentLedgerId,
                AcademicYearId = ledger.AcademicYearId,
                TemplateId = ledger.TemplateId ?? 0,
                Amount = pending,
                AmountReadonly = false,

                RegnNo = student.RegnNo,
                StudentName = student.StudentName,
                ClassName = className,
                SectionName = sectionName,
                TemplateName = templateName
            };

            return View("Receipt", vm);
        }

        /// <summary>
        /// Records a part payment against one debit row. The amount has to be more than 0 and no
        /// more than the pending value recomputed from the database.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult PayPartial(FeeReceiptVM vm)
        {
            var ledger = _context.SchStudentLedgers
                .FirstOrDefault(l => l.StudentLedgerId == vm.LedgerId);

            if (ledger == null || ledger.DebitAmount <= 0)
                return NotFound();

            decimal receiptAmount =
                _context.SchStudentLedgers
                .Where(l => l.RefStudentLedgerId == ledger.StudentLedgerId && !l.IsDeleted)
                .Sum(l => l.CreditAmount);

            decimal pending = ledger.DebitAmount - receiptAmount;
            // With 1500 pending, 1500 and 0.01 pass, while 0 and 1500.01 are rejected. The posted
            // form is shown again, editable, with the error attached to Amount.
            if (vm.Amount <= 0 || vm.Amount > pending)
            {
                ModelState.AddModelError("Amount", $"Amount must be between 0 and {pending:0.00}");
                vm.AmountReadonly = false;
                return View("Receipt", vm);
            }

            var receipt = new SchReceipt
            {
                ReceiptNo = GenerateReceiptNo(),
                StudentId = ledger.StudentId,
                ReceiptDate = vm.ReceiptDate == default ? DateTime.Now : vm.ReceiptDate,
                TotalAmount = vm.Amount,
                PaymentMode = vm.PaymentMode,
                ReferenceNo = vm.ReferenceNo
            };

            _context.SchReceipt.Add(receipt);
            _context.SaveChanges();

            _context.SchStudentLedgers.Add(new SchStudentLedger
            {
                StudentId = ledger.StudentId,
                AcademicYearId = ledger.AcademicYearId,
                TemplateId = ledger.TemplateId,
                TransactionDate = receipt.ReceiptDate,
                DebitAmount = 0,
                CreditAmount = vm.Amount,
                ReferenceNo = receipt.ReceiptNo,
                Description = "Partial Fee Receipt",
                RefStudentLedgerId = ledger.StudentLedgerId,
                ReceiptId = receipt.ReceiptId
            });
            // The linked credit row is what reduces this debit's pending amount from now on.
            // Raising Credits keeps the student-level balance in line with it.
            _context.SchStudents.Find(ledger.StudentId)!.Credits += vm.Amount;

            _context.SaveChanges();

            return RedirectToAction(nameof(Index), new { studentId = ledger.StudentId });
        }
        /// <summary>
        /// Shows the advance form only when the student owes nothing. The balance is OpDr - OpCr +
        /// Debits - Credits, so opening 0/0 with 10000 debited and 8000 credited gives 2000 and
        /// redirects to the grid, while 0 or a negative balance opens the form.
        /// </summary>
        [HttpGet]
        public IActionResult Advance(int studentId)
        {
            var student = _context.SchStudents
                .FirstOrDefault(x => x.StudentId == studentId);
            if (student == null)
                return NotFound();
            decimal balance = student.OpDr - student.OpCr + student.Debits - student.Credits;
            if (balance > 0)
                return RedirectToAction(nameof(Index), new { studentId });

            var vm = new FeeReceiptVM
            {
                StudentId = studentId,
                AmountReadonly = false
            };

            return View("Advance", vm);
        }
        /// <summary>
        /// Posting the advance form is always refused with 400, even though the GET action can
        /// still display it.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Advance(FeeReceiptVM vm)
        => BadRequest("Advance receipt is disabled");

        /// <summary>
        /// A general receipt post with the same rules as PayPartial. The debit lookup itself
        /// requires DebitAmount &gt; 0, so a credit row id gives 404.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Receipt(FeeReceiptVM vm)
        {
            // 1. Load debit ledger (the dues) - STRICT validation
            var debitLedger = _context.SchStudentLedgers
                .FirstOrDefault(l => l.StudentLedgerId == vm.LedgerId && l.DebitAmount > 0);

            if (debitLedger == null)
                return NotFound();

            var student = _context.SchStudents
                .FirstOrDefault(s => s.StudentId == debitLedger.StudentId);

            if (student == null)
                return NotFound();

            // 2. Calculate REAL pending amount for THIS due
            decimal paidSoFar = _context.SchStudentLedgers
                .Where(l => l.RefStudentLedgerId == debitLedger.StudentLedgerId && !l.IsDeleted)
                .Sum(l => l.CreditAmount);

            decimal pending = debitLedger.DebitAmount - paidSoFar;

            // 3. Validate
            if (vm.Amount <= 0 || vm.Amount > pending)
            {
                ModelState.AddModelError("Amount", $"Amount must be between 0 and {pending:0.00}");
                vm.AmountReadonly = false;
                return View("Receipt", vm);
            }

            // 4. Create receipt
            var receipt = new SchReceipt
            {
                ReceiptNo = GenerateReceiptNo(),
                StudentId = debitLedger.StudentId,
                ReceiptDate = vm.ReceiptDate == default ? DateTime.Now : vm.ReceiptDate,
                TotalAmount = vm.Amount,
                PaymentMode = vm.PaymentMode,
                ReferenceNo = vm.ReferenceNo
            };

            _context.SchReceipt.Add(receipt);
            _context.SaveChanges();

            // 5. Insert CREDIT ledger tied to THIS specific debit
            _context.SchStudentLedgers.Add(new SchStudentLedger
            {
                StudentId = debitLedger.StudentId,
                AcademicYearId = debitLedger.AcademicYearId,
                TemplateId = debitLedger.TemplateId,
                TransactionDate = receipt.ReceiptDate,
                DebitAmount = 0,
                CreditAmount = vm.Amount,
                ReferenceNo = receipt.ReceiptNo,
                Description = "Fee Receipt",
                RefStudentLedgerId = debitLedger.StudentLedgerId, // ✅ ONLY parent
                ReceiptId = receipt.ReceiptId
            });
            // The student entity loaded above is tracked, so this change is written by the
            // SaveChanges that follows, together with the new credit row.
            student.Credits += vm.Amount;

            _context.SaveChanges();

            return RedirectToAction(nameof(Index), new { studentId = debitLedger.StudentId });
        }

        // ============================================================
        // PrintReceipt
        // GET /SchFeeCollection/PrintReceipt?ledgerId=79
        // ============================================================
        [HttpGet]
        public async Task<IActionResult> PrintReceipt(long ledgerId)
        {
            // 1. Company
            var company = await _context.CoreCompanies
    .OrderBy(c => c.CompanyId)
    .Select(c => new
    {
        c.CompanyName,
        c.Address01,
        c.Address02,
        c.Address03,
        c.City,
        c.State,
        c.Pincode,
        c.LandLineNo,
        c.MobileNo,
        c.CompRegnNo,
        c.EmailId,
        c.Website
    })
    .FirstOrDefaultAsync();

            if (company == null)
                return NotFound("Company master not configured.");

            // 2. Receipt ledger (credit entry)
            var creditLedger = await _context.SchStudentLedgers
                .FirstOrDefaultAsync(l => l.StudentLedgerId == ledgerId
                                       && l.CreditAmount > 0);

            if (creditLedger == null)
                return NotFound("Invalid receipt.");

            if (creditLedger.RefStudentLedgerId == null)
                return NotFound("Linked fee demand not found.");

            // 3. Debit (fee demand) ledger
            var debitLedger = await _context.SchStudentLedgers
                .FirstOrDefaultAsync(l => l.StudentLedgerId == creditLedger.RefStudentLedgerId);

            // Only credits against a templated debit can be printed. The template is what drives
            // the fee item list.
            if (debitLedger == null || debitLedger.TemplateId == null)
                return NotFound("Template-based fee demand not found.");

            // 4. Student
            var student = await _context.SchStudents
                .FirstOrDefaultAsync(s => s.StudentId == creditLedger.StudentId);

            if (student == null)
                return NotFound("Student not found.");

            // 5. Class & Section via SchStudentClass
            string className = "";
            string sectionName = "";

            var studentClass = await _context.SchStudentClasses
                .FirstOrDefaultAsync(sc => sc.StudentId == student.StudentId
                                        && sc.IsCurrent);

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

            // 6. Academic year
            string academicYear = await _context.SchAcademicYears
                .Where(y => y.AcademicYearId == creditLedger.AcademicYearId)
                .Select(y => y.AcademicYearName)
                .FirstOrDefaultAsync() ?? "";

            // 7. Template name
            string templateName = await _context.SchFeeTemplates
                .Where(t => t.FeeTemplateId == debitLedger.TemplateId)
                .Select(t => t.TemplateName)
                .FirstOrDefaultAsync() ?? "";

            // 8. Fee items for the template
            var feeItems = await _context.SchFeeStructures
    .Where(s => s.TemplateId == debitLedger.TemplateId)
    .Select(s => new StudentReceiptFeeItemVM
    {
        FeeHeadName = _context.SchFeeHeads
            .Where(h => h.FeeHeadId == s.FeeHeadId)
            .Select(h => h.FeeHeadName)
            .FirstOrDefault() ?? "",

        Amount = s.Amount
    })
    .ToListAsync();

            // 9. Payment info from receipt header
            var receiptHeader = await _context.SchReceipt
                .FirstOrDefaultAsync(r => r.ReceiptId == creditLedger.ReceiptId);

            // 10. Build view model
            var vm = new StudentReceiptPrintVM
            {
                CompanyName = company.CompanyName ?? "",

                CompanyAddress =
    $"{company.Address01} {company.Address02} {company.Address03}, {company.City} - {company.Pincode}, {company.State}",
                CompanyPhone = string.IsNullOrWhiteSpace(company.MobileNo) ? company.LandLineNo ?? "" : company.MobileNo,

                CompRegnNo = "Affiliation No. : " + company.CompRegnNo,
                CompanyEmail = company.EmailId ?? "",

                ReceiptNo = creditLedger.ReferenceNo ?? "",
                ReceiptDate = creditLedger.TransactionDate,

                RegnNo = student.RegnNo ?? "",
                StudentName = student.StudentName ?? "",
                FatherName = student.FatherName ?? "",
                FatherContact = student.FatherContact ?? "",

                ClassName = className,
                SectionName = sectionName,
                AcademicYear = academicYear,
                TemplateName = templateName,

                PaymentMode = receiptHeader.PaymentMode ?? "",
                PaymentReference = receiptHeader.ReferenceNo ?? "",

                TotalAmount = creditLedger.CreditAmount,
                FeeItems = feeItems
            };

            return View("~/Views/SchFeeCollection/Receipts/ReceiptPrint.cshtml", vm);
        }

        /// <summary>
        /// Called from script and answers with JSON. An id of 0 or below is rejected before the
        /// service is called.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteLedger(long ledgerId)
        {
            if (ledgerId <= 0) { return Json(new { success = false, message = "Invalid ledger id" }); }

            // The acting user comes from the session's "UserId" value. When it is missing or not a
            // number, 0 is passed. Any exception from the service is not caught here, so the
            // success reply is sent only after the call returns.
            await _ledgerService.DeleteLedgerAsync(ledgerId, userId: int.TryParse(HttpContext.Session.GetString("UserId"), out var uid) ? uid : 0);
            return Json(new { success = true, message = "Ledger entry deleted successfully" });
        }
    }
}
