/*
 * Manages stock templates in two steps. First, a header holding the name, academic year, class and
 * remarks is created or updated through the pair of Edit actions. Then item rows with quantities
 * are attached on the MapItems page through AddItem and DeleteItem, and GetItems serves the same
 * rows as JSON. Templates are soft-deleted by clearing IsActive, and Index and MapItems show only
 * active ones, while item rows are removed outright. Every action reads and writes through the one
 * injected ErpDbContext, and each POST ends with a redirect instead of rendering a view.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.School;

public class SchStockTemplateController : BaseSchoolController
{
    /// <summary>
    /// Shared by every action; all queries and each SaveChangesAsync call go through this context.
    /// </summary>
    private readonly ErpDbContext _context;

    public SchStockTemplateController(ErpDbContext context)
    {
        _context = context;
    }

    /// <summary>
    /// Stock Template List - Index Page
    /// </summary>
    public async Task<IActionResult> Index()
    {
        // Lists active templates, newest first. ItemCount is a per-template subquery in the
        // projection, so a template with three mapped rows shows 3 without its rows being loaded.
        var items = await _context.SchStockTemplates
            .Where(x => x.IsActive)
            .OrderByDescending(x => x.CreatedOn)
            .Select(x => new
            {
                x.StockTemplateId,
                x.TemplateName,
                x.AcademicYearId,
                x.ClassId,
                ItemCount = _context.SchStockTemplateItems.Count(i => i.StockTemplateId == x.StockTemplateId)
            })
            .ToListAsync();

        // Only ids and names of active items are sent to the view here, not full item records.
        ViewBag.Items = await _context.SchItems
            .Where(x => x.IsActive)
            .OrderBy(x => x.ItemName)
            .Select(x => new { x.ItemId, x.ItemName })
            .ToListAsync();

        return View(items);
    }

    /// <summary>
    /// Step 1: Create / Edit Header
    /// </summary>
    public async Task<IActionResult> Edit(long? id)
    {
        SchStockTemplate model;

        // A missing id means a new template, so the dropdowns are preselected from the new
        // object's default AcademicYearId and ClassId.
        if (id == null)
        {
            model = new SchStockTemplate();
        }
        else
        {
            // IsActive is not filtered here, so an inactive template can still be opened and
            // edited.
            model = await _context.SchStockTemplates.FirstOrDefaultAsync(x => x.StockTemplateId == id);

            if (model == null)
                return NotFound();
        }

        // Load Academic Year dropdown
        ViewBag.AcademicYears = new SelectList(
            await _context.SchAcademicYears.Where(x => x.IsActive).OrderByDescending(x => x.StartDate).ToListAsync(),
            "AcademicYearId", "AcademicYearName", model.AcademicYearId);

        // Load Classes dropdown
        ViewBag.Classes = new SelectList(
            await _context.SchClasses.Where(x => x.IsActive).OrderBy(x => x.DisplayOrder).ToListAsync(),
            "ClassId", "ClassName", model.ClassId);

        return View(model);
    }

    /// <summary>
    /// Save Step 1 Header
    /// </summary>
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(SchStockTemplate model)
    {
        // ViewBag does not carry over from the GET request, so both dropdowns are rebuilt the same
        // way before the form is shown again.
        if (!ModelState.IsValid)
        {
            ViewBag.AcademicYears = new SelectList(
                await _context.SchAcademicYears.Where(x => x.IsActive).OrderByDescending(x => x.StartDate).ToListAsync(),
                "AcademicYearId", "AcademicYearName", model.AcademicYearId);

            ViewBag.Classes = new SelectList(
                await _context.SchClasses.Where(x => x.IsActive).OrderBy(x => x.DisplayOrder).ToListAsync(),
                "ClassId", "ClassName", model.ClassId);

            return View(model);
        }

        // An id of 0 marks a new record. CreatedOn and IsActive are set on the server, whatever
        // the form posted for them.
        if (model.StockTemplateId == 0)
        {
            model.CreatedOn = DateTime.Now;
            model.IsActive = true;
            _context.SchStockTemplates.Add(model);
        }
        else
        {
            // On update, only five posted fields are copied onto the tracked entity, so CreatedOn
            // keeps its stored value. IsActive is among them, so the form can deactivate or
            // reactivate a template.
            var existing = await _context.SchStockTemplates
                .FirstOrDefaultAsync(x => x.StockTemplateId == model.StockTemplateId);

            if (existing == null)
                return NotFound();

            existing.TemplateName = model.TemplateName;
            existing.AcademicYearId = model.AcademicYearId;
            existing.ClassId = model.ClassId;
            existing.Remarks = model.Remarks;
            existing.IsActive = model.IsActive;
        }

        await _context.SaveChangesAsync();
        TempData["Success"] = "Stock template saved successfully.";
        return RedirectToAction(nameof(Index));
    }

    /// <summary>
    /// Delete Template
    /// </summary>
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(long id)
    {
        var model = await _context.SchStockTemplates.FirstOrDefaultAsync(x => x.StockTemplateId == id);
        if (model == null)
            return NotFound();

        // Soft delete: the template drops out of Index and MapItems, and its item rows stay in
        // place.
        model.IsActive = false;
        await _context.SaveChangesAsync();

        return RedirectToAction(nameof(Index));
    }

    // =====================================================
    // STEP 2 - ITEM MAPPING
    // =====================================================

    /// <summary>
    /// Get items JSON for AJAX refresh partial (JSON response)
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetItems(long templateId)
    {
        // There is no check that the template exists or is active, so an unknown id returns an
        // empty JSON array. A null item name becomes an empty string before sorting.
        var mappedItems = await _context.SchStockTemplateItems
            .Where(x => x.StockTemplateId == templateId)
            .Select(x => new StockTemplateItemRowVM
            {
                StockTemplateItemId = x.StockTemplateItemId,
                ItemId = x.ItemId,
                ItemName = x.Item.ItemName ?? "",
                Quantity = x.Quantity
            })
            .OrderBy(x => x.ItemName)
            .ToListAsync();

        return Json(mappedItems);
    }

    /// <summary>
    /// MapItems page - GET
    /// </summary>
    public async Task<IActionResult> MapItems(long templateId)
    {
        // Inactive templates get a 404 here, so items cannot be mapped to a deleted template.
        var model = await _context.SchStockTemplates
            .FirstOrDefaultAsync(x => x.StockTemplateId == templateId && x.IsActive);

        if (model == null)
            return NotFound();

        ViewBag.Items = await _context.SchItems.Where(x => x.IsActive).OrderBy(x => x.ItemName).ToListAsync();

        // These rows match the GetItems rows but leave out ItemId.
        ViewBag.MappedItems = await _context.SchStockTemplateItems
            .Where(x => x.StockTemplateId == templateId)
            .Select(x => new
            {
                x.StockTemplateItemId,
                ItemName = x.Item.ItemName ?? "",
                x.Quantity
            })
            .OrderBy(x => x.ItemName)
            .ToListAsync();

        return View(model);
    }

    /// <summary>
    /// Add Item to Template - POST
    /// </summary>
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddItem(long templateId, long itemId, decimal quantity)
    {
        // Zero or negative quantities are rejected before any database access; quantity 0
        // redirects back with an error.
        if (quantity <= 0)
        {
            TempData["Error"] = "Quantity must be greater than zero.";
            return RedirectToAction(nameof(MapItems), new { templateId });
        }

        // Check duplicate
        var exists = await _context.SchStockTemplateItems
            .AnyAsync(x => x.StockTemplateId == templateId && x.ItemId == itemId);

        if (exists)
        {
            TempData["Error"] = "Item already mapped to this template.";
            return RedirectToAction(nameof(MapItems), new { templateId });
        }

        // The new row is linked only by the two posted ids and gets its key when SaveChangesAsync
        // runs.
        _context.SchStockTemplateItems.Add(new SchStockTemplateItem
        {
            StockTemplateId = templateId,
            ItemId = itemId,
            Quantity = quantity
        });

        await _context.SaveChangesAsync();
        TempData["Success"] = "Item added successfully.";

        return RedirectToAction(nameof(MapItems), new { templateId });
    }

    /// <summary>
    /// Delete Item from Template - POST
    /// </summary>
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteItem(long id, long templateId)
    {
        // A row that is not found is ignored without an error. The redirect uses the posted
        // templateId, not the row's own template.
        var item = await _context.SchStockTemplateItems.FirstOrDefaultAsync(x => x.StockTemplateItemId == id);

        if (item != null)
        {
            _context.SchStockTemplateItems.Remove(item);
            await _context.SaveChangesAsync();
        }

        return RedirectToAction(nameof(MapItems), new { templateId });
    }
}
