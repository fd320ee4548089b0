/*
 * Applies a fee template to students by adding one debit ledger entry per student for the
 * template's total fee. Index fills the year and class dropdowns, GetTemplates supplies the
 * template list once a year and class are picked, and the Apply POST does the posting. Apply loads
 * the template's active fee items, gathers current students for one class or every active class,
 * and adds a ledger row while raising each student's Debits. All changes are held by the context
 * and written in one save at the end.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.Controllers.School
{
    public class SchFeeTemplateApplyController : BaseSchoolController
    {
        private readonly ErpDbContext _context;

        public SchFeeTemplateApplyController(ErpDbContext context) { _context = context; }

        /// <summary>
        /// Years are active only and listed newest start date first; classes are active only and
        /// listed in display order.
        /// </summary>
        public async Task<IActionResult> Index()
        {
            var vm = new ApplyFeeTemplateVM
            {
                AcademicYears = await _context.SchAcademicYears.Where(x => x.IsActive)
                    .OrderByDescending(x => x.StartDate)
                    .Select(x => new SelectListItem { Value = x.AcademicYearId.ToString(), Text = x.AcademicYearName }).ToListAsync(),
                Classes = await _context.SchClasses.Where(x => x.IsActive).OrderBy(x => x.DisplayOrder)
                    .Select(x => new SelectListItem { Value = x.ClassId.ToString(), Text = x.ClassName }).ToListAsync(),
                FeeTemplates = new List<SelectListItem>()
            };
            return View(vm);
        }

        [HttpGet]
        public async Task<IActionResult> GetTemplates(int academicYearId, int classId)
        {
            // Returns only active templates of the year for the class or for all classes (global).
            // The Index page starts with an empty template list and fills it from this call.
            var templates = await _context.SchFeeTemplates
                .Where(x => x.AcademicYearId == academicYearId && (x.ClassId == classId || x.IsGlobal) && x.IsActive)
                .OrderBy(x => x.TemplateName)
                .Select(x => new { x.FeeTemplateId, x.TemplateName })
                .ToListAsync();
            return Json(templates);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Apply(ApplyFeeTemplateVM vm)
        {
            // Each failed check stores a message in TempData and redirects to Index, which shows
            // it after the redirect.
            if (!vm.ApplyAllClasses && vm.ClassId == null)
            { TempData["Error"] = "Please select a class or choose Apply All Classes."; return RedirectToAction("Index"); }
            if (vm.TemplateId == null)
            { TempData["Error"] = "Please select a fee template."; return RedirectToAction("Index"); }

            // The template must still be active, so a template switched off after the page loaded
            // is refused here.
            var template = await _context.SchFeeTemplates.FirstOrDefaultAsync(x => x.FeeTemplateId == vm.TemplateId && x.IsActive);
            if (template == null)
            { TempData["Error"] = "Template not found or inactive."; return RedirectToAction("Index"); }

            var feeItems = await _context.SchFeeStructures.Where(x => x.TemplateId == template.FeeTemplateId && x.IsActive).OrderBy(x => x.DisplayOrder).ToListAsync();
            if (feeItems.Count == 0)
            { TempData["Error"] = "Fee structure not defined for this template."; return RedirectToAction("Index"); }
            // The debit posted per student is the sum of the active items, for example items of
            // 1200 and 300 give 1500.
            decimal totalAmount = feeItems.Sum(x => x.Amount);

            // With ApplyAllClasses every active class is used, whatever class the template itself
            // is tied to.
            var classIds = vm.ApplyAllClasses
                ? await _context.SchClasses.Where(x => x.IsActive).Select(x => x.ClassId).ToListAsync()
                : new List<int> { vm.ClassId!.Value };

            foreach (var classId in classIds)
            {
                // Students are tracked entities, so changes to their Debits are saved with the
                // ledger rows.
                var students = await _context.SchStudentClasses
                    .Include(sc => sc.SchStudent)
                    .Where(sc => sc.IsCurrent &&
                        sc.IsActive &&
                        sc.SchStudent.IsActive &&
                        sc.AcademicYearId == template.AcademicYearId &&
                        sc.SchClassSection.ClassId == classId)
                    .Select(sc => sc.SchStudent)
                    .ToListAsync();

                if (students.Count == 0) continue;

                foreach (var student in students)
                {
                    if (vm.OverwriteExisting)
                    {
                        // Earlier debit rows for this student, template and year are removed,
                        // including rows flagged IsDeleted. Debits is reduced only by the
                        // non-deleted ones: rows of 500 and of 300 flagged deleted lower it by
                        // 500.
                        var existing = await _context.SchStudentLedgers
                            .Where(x => x.StudentId == student.StudentId
                                     && x.TemplateId == template.FeeTemplateId
                                     && x.AcademicYearId == template.AcademicYearId
                                     && x.DebitAmount > 0)
                            .ToListAsync();
                        if (existing.Count > 0)
                            _context.SchStudentLedgers.RemoveRange(existing);
                        student.Debits -= existing.Where(x => !x.IsDeleted).Sum(x => x.DebitAmount);
                    }

                    // The removals above are only pending, so this query still finds those rows;
                    // that is why the next condition also lets OverwriteExisting through.
                    var alreadyApplied = await _context.SchStudentLedgers.AnyAsync(x =>
                        x.StudentId == student.StudentId &&
                        x.TemplateId == template.FeeTemplateId &&
                        x.AcademicYearId == template.AcademicYearId &&
                        x.DebitAmount > 0);

                    // Without overwrite, a student who already has a debit for this template and
                    // year is skipped, so a repeated run does not charge twice.
                    if (!alreadyApplied || vm.OverwriteExisting)
                    {
                        var ledger = new SchStudentLedger
                        {
                            StudentId = student.StudentId,
                            AcademicYearId = template.AcademicYearId,
                            TemplateId = template.FeeTemplateId,
                            DebitAmount = totalAmount,
                            CreditAmount = 0,
                            TransactionDate = DateTime.Now,
                            ReferenceNo = template.TemplateName,
                            Description = "Fee Demand - " + template.TemplateName,
                            CreatedAt = DateTime.Now
                        };
                        _context.SchStudentLedgers.Add(ledger);
                        // Keeps the student's running Debits total in step with the ledger row
                        // just added.
                        student.Debits += totalAmount;
                    }
                }
            }
            // One save for all classes and students, so the removals, new rows and Debits changes
            // are written together.
            await _context.SaveChangesAsync();
            TempData["Success"] = vm.ApplyAllClasses ? "Fee template applied to ALL classes successfully." : "Fee template applied successfully.";
            return RedirectToAction("Index");
        }
    }
}
