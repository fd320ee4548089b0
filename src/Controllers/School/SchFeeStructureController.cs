/*
 * Manages the fee rows that link fee heads and amounts to a fee template for a school academic
 * year and class. Index picks a year, fills the year, class and template drop-downs and, when the
 * view model asks for the grid, lists the chosen template's rows with their active total.
 * MapFeeHead and EditFeeHead both render the _MapFeeHead partial, one blank and one filled from an
 * existing row. Save keeps a single row per template and fee head pair, then redirects to Index
 * with the same selection. ToggleStatus and DeleteFeeHead only change the active flag, so the
 * shown code never removes a row.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.School;

public class SchFeeStructureController : BaseSchoolController
{
    private readonly ErpDbContext _context;
    public SchFeeStructureController(ErpDbContext context) => _context = context;

    public async Task<IActionResult> Index(int? academicYearId, int? classId, int? templateId)
    {
        // With no year given, the active year with the latest start date is used. If no year is
        // active, FirstOrDefaultAsync yields 0, so academicYearId becomes 0 rather than null and
        // the template queries below find nothing.
        if (!academicYearId.HasValue)
            academicYearId = await _context.SchAcademicYears.Where(x => x.IsActive)
                .OrderByDescending(x => x.StartDate).Select(x => x.AcademicYearId).FirstOrDefaultAsync();

        var vm = new FeeStructureIndexVM
        {
            AcademicYearId = academicYearId,
            ClassId = classId,
            TemplateId = templateId,
            AcademicYears = await _context.SchAcademicYears.Where(x => x.IsActive)
                .OrderByDescending(x => x.StartDate)
                .Select(x => new SelectListItem { Value = x.AcademicYearId.ToString(), Text = x.AcademicYearName })
                .ToListAsync(),
            Classes = await _context.SchClasses.Where(x => x.IsActive).OrderBy(x => x.DisplayOrder)
                .Select(x => new SelectListItem { Value = x.ClassId.ToString(), Text = x.ClassName })
                .ToListAsync(),
            Templates = new List<SelectListItem>()
        };

        // Load templates for selected AY+Class
        if (academicYearId.HasValue && classId.HasValue)
        {
            // Both global templates and this class's own templates are listed. Ordering descending
            // on the bool puts globals first, and only they get the "(All Classes)" suffix.
            vm.Templates = await _context.SchFeeTemplates
                .Where(x => x.AcademicYearId == academicYearId && x.IsActive && (x.IsGlobal || x.ClassId == classId))
                .OrderByDescending(x => x.IsGlobal)
                .ThenBy(x => x.TemplateName)
                .Select(x => new SelectListItem
                {
                    Value = x.FeeTemplateId.ToString(),
                    Text = x.IsGlobal ? x.TemplateName + " (All Classes)" : x.TemplateName
                })
                .ToListAsync();
        }
        else if (academicYearId.HasValue)
        {
            // With a year but no class, only global templates are offered, since class templates
            // cannot be narrowed without a class.
            vm.Templates = await _context.SchFeeTemplates
                .Where(x => x.AcademicYearId == academicYearId && x.IsGlobal && x.IsActive)
                .OrderBy(x => x.TemplateName)
                .Select(x => new SelectListItem
                {
                    Value = x.FeeTemplateId.ToString(),
                    Text = x.TemplateName + " (All Classes)"
                })
                .ToListAsync();
        }

        // The list starts empty so the view gets a non-null list even when the grid is hidden.
        vm.FeeStructures = new List<FeeStructureRowVM>();
        if (vm.ShowGrid)
        {
            // Inactive rows are loaded too, so they can still be shown and switched back on. A fee
            // head with a null name shows as an empty string.
            vm.FeeStructures = await _context.SchFeeStructures
                .Include(x => x.SchFeeHead)
                .Where(x => x.TemplateId == templateId)
                .OrderBy(x => x.DisplayOrder)
                .Select(x => new FeeStructureRowVM
                {
                    FeeStructureId = x.FeeStructureId,
                    FeeHeadId = x.FeeHeadId,
                    FeeHeadName = x.SchFeeHead.FeeHeadName ?? "",
                    Amount = x.Amount,
                    IsMandatory = x.IsMandatory,
                    DisplayOrder = x.DisplayOrder,
                    IsActive = x.IsActive
                })
                .ToListAsync();
            // The total adds the active rows only, as applying the template does. For example, rows
            // of 500 and 300 with the 300 switched off give 500.
            vm.TotalAmount = vm.FeeStructures.Where(x => x.IsActive).Sum(x => x.Amount);
        }

        return View(vm);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(int academicYearId, int classId, int templateId, int feeHeadId, decimal amount, bool isMandatory, int displayOrder)
    {
        // Only negative amounts are refused, so zero is accepted. The check comes before any
        // database access, and the redirect keeps the current selection.
        if (amount < 0) { TempData["Error"] = "Amount cannot be negative."; return RedirectToAction("Index", new { academicYearId, classId, templateId }); }
        // The row is found by template and fee head, not by row id, so saving a head that is
        // already mapped updates that row instead of adding a duplicate.
        var existing = await _context.SchFeeStructures.FirstOrDefaultAsync(x => x.TemplateId == templateId && x.FeeHeadId == feeHeadId);
        if (existing == null)
        {
            // A new row starts active and gets its CreatedAt from local server time.
            existing = new SchFeeStructure { TemplateId = templateId, FeeHeadId = feeHeadId, Amount = amount, IsMandatory = isMandatory, DisplayOrder = displayOrder, IsActive = true, CreatedAt = DateTime.Now };
            _context.SchFeeStructures.Add(existing);
        }
        else
        {
            // Saving a head again makes its row active, so a deleted head can be added back.
            existing.IsActive = true;
            existing.Amount = amount;
            existing.IsMandatory = isMandatory;
            existing.DisplayOrder = displayOrder;
            existing.UpdatedAt = DateTime.Now;
        }
        // One SaveChangesAsync call writes either the insert or the update.
        await _context.SaveChangesAsync();
        TempData["Success"] = "Fee structure saved successfully.";
        return RedirectToAction("Index", new { academicYearId, classId, templateId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ToggleStatus(int id)
    {
        // An unknown id returns 400 here, while DeleteFeeHead returns 404 for the same case.
        var entity = await _context.SchFeeStructures.FirstOrDefaultAsync(x => x.FeeStructureId == id);
        if (entity == null) return BadRequest();
        // The flag is flipped rather than set, so two calls leave the row as it started.
        entity.IsActive = !entity.IsActive;
        entity.UpdatedAt = DateTime.Now;
        await _context.SaveChangesAsync();
        return Ok();
    }

    public IActionResult MapFeeHead(int academicYearId, int classId, int templateId)
    {
        var vm = new FeeHeadMapVM
        {
            AcademicYearId = academicYearId,
            ClassId = classId,
            TemplateId = templateId,
            FeeHeads = _context.SchFeeHeads.Where(x => x.IsActive).OrderBy(x => x.DisplayOrder)
                .Select(x => new SelectListItem { Value = x.FeeHeadId.ToString(), Text = x.FeeHeadName })
                .ToList()
        };
        // This builds the same partial as EditFeeHead, but it loads no existing row and only
        // passes along the year, class and template.
        return PartialView("_MapFeeHead", vm);
    }

    public async Task<IActionResult> EditFeeHead(int feeStructureId)
    {
        var vm = await _context.SchFeeStructures
            .Where(x => x.FeeStructureId == feeStructureId)
            .Select(x => new FeeHeadMapVM
            {
                FeeStructureId = x.FeeStructureId,
                TemplateId = x.TemplateId,
                FeeHeadId = x.FeeHeadId,
                Amount = x.Amount,
                Mandatory = x.IsMandatory,
                DisplayOrder = x.DisplayOrder
            })
            .FirstOrDefaultAsync();

        if (vm == null) return NotFound();

        // The year and class come from the row's template, so the dialog's hidden fields post back
        // to the same selection; a global template has no class, which posts back as 0.
        var ids = await _context.SchFeeTemplates
            .Where(t => t.FeeTemplateId == vm.TemplateId)
            .Select(t => new { t.AcademicYearId, t.ClassId })
            .FirstAsync();

        // FirstAsync above throws if the row's template no longer exists, instead of returning
        // NotFound as the missing-row check does.
        vm.AcademicYearId = ids.AcademicYearId;
        vm.ClassId = ids.ClassId ?? 0;
        vm.FeeHeads = await _context.SchFeeHeads.Where(x => x.IsActive).OrderBy(x => x.DisplayOrder)
            .Select(x => new SelectListItem { Value = x.FeeHeadId.ToString(), Text = x.FeeHeadName })
            .ToListAsync();
        return PartialView("_MapFeeHead", vm);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteFeeHead(int id)
    {
        var entity = await _context.SchFeeStructures.FirstOrDefaultAsync(x => x.FeeStructureId == id);
        if (entity == null) return NotFound();
        // The row is only marked inactive. It drops out of the grid total, and a later Save for
        // the same template and fee head makes it active again.
        entity.IsActive = false;
        entity.UpdatedAt = DateTime.Now;
        await _context.SaveChangesAsync();
        return Ok();
    }
}
