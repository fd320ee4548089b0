/*
 * Backs a page that debits a student using a fee template. The GET actions return JSON for
 * searching students, for listing a student's templates and for showing a template's total amount.
 * Apply posts the chosen student and template to the ledger service. All of the work is handed to
 * the three injected services.
 */
using zaldeTia.Services.School;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;

namespace zaldeTia.Controllers.School
{
    public class StudentDebitController : SecureController
    {
        private readonly IStudentLedgerService _ledgerService;
        private readonly IStudentService _studentService;
        private readonly IFeeTemplateService _templateService;

        public StudentDebitController(IStudentLedgerService ledgerService,
                                      IStudentService studentService,
                                      IFeeTemplateService templateService)
        {
            _ledgerService = ledgerService;
            _studentService = studentService;
            _templateService = templateService;
        }

        public IActionResult Index()
        {
            return View(new StudentDebitVm());
        }

        [HttpGet]
        public async Task<IActionResult> SearchStudent(string term)
        {
            var students = await _studentService.SearchAsync(term);
            return Json(students);
        }

        [HttpGet]
        public async Task<IActionResult> GetTemplatesForStudent(int studentId)
        {
            var templates = await _templateService.GetTemplatesForStudentAsync(studentId);
            return Json(templates);
        }

        [HttpGet]
        public async Task<IActionResult> GetTemplateAmount(int templateId)
        {
            var amount = await _templateService.GetTotalAmountAsync(templateId);
            return Json(amount);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Apply(StudentDebitVm vm)
        {
            // The fixed value 1 is passed as the third argument. The success message is set only
            // if the call finishes without throwing, and the redirect returns to an empty form.
            await _ledgerService.ApplyFeeTemplateToStudentAsync(vm.StudentId, vm.TemplateId, 1);
            TempData["SuccessMessage"] = "Fee debited successfully";
            return RedirectToAction(nameof(Index));
        }
    }
}
