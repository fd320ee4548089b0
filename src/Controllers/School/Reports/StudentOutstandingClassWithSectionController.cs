/*
 * Builds an outstanding-balance report for one school class, optionally narrowed to one section,
 * with the rows grouped by section. Index fills the class and section dropdowns and, once a class
 * is chosen, calls a PostgreSQL function and groups what it returns. ExportPdf runs Index to get
 * the same model, renders the "Print" view to HTML and converts that HTML to an A4 portrait PDF
 * through the injected DinkToPdf converter.
 */
using System.Threading.Tasks;
using DinkToPdf;
using DinkToPdf.Contracts;
using zaldeTia.Data;
using zaldeTia.ViewModels.School;
using zaldeTia.Views.Helper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Npgsql;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace zaldeTia.Controllers.School.Reports
{
    public class StudentOutstandingClassWithSectionController : Controller
    {
        private readonly ErpDbContext _context;
        /// <summary>
        /// DinkToPdf converter that turns the rendered HTML into PDF bytes.
        /// </summary>
        private readonly IConverter _converter;

        public StudentOutstandingClassWithSectionController(
            ErpDbContext context,
            IConverter converter)
        {
            _context = context;
            _converter = converter;
        }

        public async Task<IActionResult> ExportPdf(int? classId, int? sectionId)
        {
            // Calls Index directly so the PDF uses the same query and grouping as the on-screen
            // report; Index always returns a view, so the cast succeeds.
            var viewResult =
                await Index(classId, sectionId) as ViewResult;

            var vm =
                viewResult?.Model
                as StudentOutstandingClassWithSectionVm;

            // Without a classId, Index sets no Groups, so the Print view gets a model that has
            // only the dropdown lists.
            string html =
                await ViewRenderer
                    .RenderViewToStringAsync(
                        this,
                        "Print",
                        vm);

            // One HTML object on A4 portrait pages; the whole report is a single HTML string.
            var pdf = new HtmlToPdfDocument()
            {
                GlobalSettings =
                {
                    PaperSize = PaperKind.A4,
                    Orientation = Orientation.Portrait
                },
                Objects =
                {
                    new ObjectSettings
                    {
                        HtmlContent = html
                    }
                }
            };

            // Sends the converted bytes as a download named StudentOutstanding.pdf.
            return File(
                _converter.Convert(pdf),
                "application/pdf",
                "StudentOutstanding.pdf");
        }

        public async Task<IActionResult> Index(int? classId, int? sectionId)
        {
            var vm = new StudentOutstandingClassWithSectionVm
            {
                ClassId = classId,
                SectionId = sectionId
            };

            // The dropdowns are loaded before any query, so the filter form appears even when no
            // class has been chosen.
            await LoadDropdowns(vm);

            // Without a class nothing is fetched and Groups is left unset.
            if (classId != null)
            {
                // A null sectionId must be sent as DBNull.Value, because an NpgsqlParameter with a
                // null value has no value to send and the function would miss its argument.
                var rows = await _context.StudentOutstandingVm
                    .FromSqlRaw(
                        "SELECT * FROM usp_GetStudentOutstandingClassWithSection(@ClassId, @SectionId)",
                        new NpgsqlParameter("@ClassId", classId),
                        new NpgsqlParameter("@SectionId", (object?)sectionId ?? DBNull.Value)
                    )
                    .ToListAsync();

                // Rows are grouped by SectionName, for example rows A 100, A 50 and B 20 give
                // group A with 150 and group B with 20, and each group's students become options
                // with AdmissionNo as the value and StudentName as the text.
                vm.Groups = rows
                    .GroupBy(x => x.SectionName)
                    .Select(g => new SectionGroupVm
                    {
                        SectionName = g.Key,

                        TotalOutstanding = g.Sum(x => x.Outstanding),

                        Students =
                    new SelectList(
                        g,
                        "AdmissionNo",
                        "StudentName"
                    )
                    })
                    .ToList();
            }

            return View(vm);
        }

        private async Task LoadDropdowns(
            StudentOutstandingClassWithSectionVm vm)
        {
            // Only active classes are offered, sorted by name, with the current ClassId selected.
            var classes = await _context.SchClasses
       .Where(c => c.IsActive)
       .OrderBy(c => c.ClassName)
       .ToListAsync();

            vm.ClassList = new SelectList(classes, "ClassId", "ClassName", vm.ClassId);

            // With no class chosen, sections from every class are listed; Distinct on id and name
            // shows a section used by several classes only once.
            vm.SectionList = new SelectList(
                await _context.SchClassSections
                    .Include(x => x.SchSection)
                    .Where(x => vm.ClassId == null || x.ClassId == vm.ClassId)
                    .Select(x => new { x.SectionId, SectionName = x.SchSection.SectionName }).Distinct()
                    .OrderBy(x => x.SectionName)
                    .ToListAsync(), "SectionId", "SectionName", vm.SectionId);
        }
    }
}
