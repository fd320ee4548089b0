/*
 * Lists, creates, edits and activates or deactivates school fee templates through the injected EF
 * Core context, rendering views or redirecting to the index. Create and Edit share one view model
 * and the same duplicate-name rule: a name compared trimmed and lowercased must be unique within
 * an academic year. Both also keep at most one default per year and class scope by clearing older
 * defaults before saving. Those cleared rows are tracked entities, so they are written in the same
 * SaveChangesAsync call as the new or edited template.
 */
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.Core;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.School
{
    public class SchFeeTemplateController : BaseSchoolController
    {
        /// <summary>
        /// Every action reads and writes through this context. Entities loaded by one call stay
        /// tracked for the rest of the request, which the Edit post relies on.
        /// </summary>
        private readonly ErpDbContext _context;

        public SchFeeTemplateController(ErpDbContext context)
        {
            _context = context;
        }

        // ===============================
        // GET: SchFeeTemplate/Index
        // ===============================
        public async Task<IActionResult> Index(
            int page = 1,
            int pageSize = 10,
            int? classId = null,
            string search = null)
        {
            // The class is loaded so the projection below can read its name. For a template
            // without a class, the name comes back null and is replaced by an empty string.
            var query = _context.SchFeeTemplates
                .Include(x => x.SchClass)
                .AsQueryable();

            if (classId.HasValue)
            {
                query = query.Where(x => x.ClassId == classId);
            }

            if (!string.IsNullOrWhiteSpace(search))
            {
                query = query.Where(x => x.TemplateName.Contains(search));
            }

            // Counted after filtering but before paging, so the total covers all matching rows
            // rather than one page.
            int totalCount = await query.CountAsync();

            // Sorting by name keeps the pages stable. For example, page 3 with size 10 skips 20
            // rows and takes rows 21 to 30.
            var data = await query
                .OrderBy(x => x.TemplateName)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .Select(x => new FeeTemplateIndexVM
                {
                    FeeTemplateId = x.FeeTemplateId,
                    ClassName = x.SchClass.ClassName ?? "",
                    TemplateName = x.TemplateName,
                    IsDefault = x.IsDefault
                })
                .ToListAsync();

            var result = new PagedResult<FeeTemplateIndexVM>
            {
                Items = data,
                Page = page,
                PageSize = pageSize,
                TotalRecords = totalCount
            };

            // Echoed back so the view can keep the filter fields filled in. The class list below
            // includes inactive classes, so older templates stay filterable.
            ViewBag.ClassId = classId;
            ViewBag.Search = search;

            ViewBag.Classes = await _context.SchClasses
                .OrderBy(x => x.DisplayOrder)
                .ToListAsync();

            return View(result);
        }

        // ===============================
        // GET: SchFeeTemplate/Create
        // ===============================
        public async Task<IActionResult> Create()
        {
            // Only active years are offered, with the newest start date first.
            var academicYears = await _context.SchAcademicYears
            .Where(x => x.IsActive)  
            .OrderByDescending(x => x.StartDate)
            .ToListAsync();


            var classes = await _context.SchClasses
                .Where(x => x.IsActive)
                .OrderBy(x => x.DisplayOrder)
                .ToListAsync();

            // The default year is the first item, which is the newest active year. If no year is
            // active, FirstOrDefault yields 0, and the post rejects that.
            var vm = new FeeTemplateCreateVM
            {
                AcademicYearId = academicYears
               .Select(x => x.AcademicYearId)
               .FirstOrDefault(),
                AcademicYearList = academicYears.Select(x => new SelectListItem
                {
                    Value = x.AcademicYearId.ToString(),
                    Text = x.AcademicYearName
                }).ToList(),
                ClassList = classes.Select(x => new SelectListItem
                {
                    Value = x.ClassId.ToString(),
                    Text = x.ClassName
                }).Prepend(new SelectListItem{Value = "",Text = "-- Select Class --"}).ToList(),
                IsGlobal = false
            };

            return View(vm);
        }

        // ===============================
        // POST: SchFeeTemplate/Create
        // ===============================
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(FeeTemplateCreateVM vm)
        {
            // A zero year means the select posted nothing. The duplicate check below still runs,
            // but validation fails either way.
            if (vm.AcademicYearId == 0)
            {
                ModelState.AddModelError("AcademicYearId", "Academic Year not received from form.");
            }  

            // Normalised the same way as the stored names in the query. For example, "  Term Fee "
            // becomes "term fee" and matches a stored "Term fee".
            var name = (vm.TemplateName ?? "").Trim().ToLower();

            bool exists = await _context.SchFeeTemplates
                .AnyAsync(x =>
                    x.AcademicYearId == vm.AcademicYearId &&
                    x.TemplateName.Trim().ToLower() == name);

            if (exists)
            {
                ModelState.AddModelError("TemplateName", "Template name already exists for this academic year.");
            }

            // Class required if not global
            if (!vm.IsGlobal)
            {
                if (vm.ClassId == null)
                {
                    ModelState.AddModelError("ClassId", "Class is required");
                }
            }

            // A global template belongs to no class, so any class posted alongside the global flag
            // is dropped.
            if (vm.IsGlobal)
            {
                vm.ClassId = null;
            }
            // The select lists are not posted back, so they are rebuilt before the form is shown
            // again with its errors.
            if (!ModelState.IsValid)
            {
                vm.AcademicYearList = await _context.SchAcademicYears
                    .Where(x => x.IsActive)
                    .OrderByDescending(x => x.StartDate)
                    .Select(x => new SelectListItem
                    {
                        Value = x.AcademicYearId.ToString(),
                        Text = x.AcademicYearName
                    })
                    .ToListAsync();

                vm.ClassList = await _context.SchClasses
                    .Where(x => x.IsActive)
                    .OrderBy(x => x.DisplayOrder)
                    .Select(x => new SelectListItem
                    {
                        Value = x.ClassId.ToString(),
                        Text = x.ClassName
                    })
                    .ToListAsync();

                return View(vm);
            }

            // Ready for save
            var entity = new SchFeeTemplate
            {
                AcademicYearId = vm.AcademicYearId,
                ClassId = !vm.IsGlobal ? vm.ClassId : null,
                TemplateName = vm.TemplateName.Trim(),
                Description = vm.Description,
                IsDefault = vm.IsDefault,
                IsGlobal = vm.IsGlobal,
                IsActive = true,
                CreatedAt = DateTime.Now
            };

            // The new entity is not added yet, so it cannot match this query. A new global default
            // clears the global defaults of the same year, while a class default clears only that
            // class's defaults in that year, for example class 4 in year 2.
            if (vm.IsDefault)
            {
                var others = _context.SchFeeTemplates
                    .Where(x =>
                        x.AcademicYearId == vm.AcademicYearId &&
                        x.IsDefault &&
                        ((vm.IsGlobal && x.IsGlobal) ||
                         (!vm.IsGlobal && x.ClassId == vm.ClassId)));

                // Enumerating the query runs it, and the rows become tracked. The flags changed
                // here are saved together with the Add below.
                foreach (var item in others)
                {
                    item.IsDefault = false;
                }
            }

            _context.SchFeeTemplates.Add(entity);
            await _context.SaveChangesAsync();

            TempData["Success"] = "Fee Template created successfully.";
            return RedirectToAction(nameof(Index));
        }

        // ===============================
        // GET: SchFeeTemplate/Edit/5
        // ===============================
        public async Task<IActionResult> Edit(int id)
        {
            // Returns 404 when no template has this key.
            var entity = await _context.SchFeeTemplates.FindAsync(id);

            if (entity == null)
                return NotFound();

            // Only the editable fields are copied. The year is not, because the post keeps the
            // stored year.
            var vm = new FeeTemplateCreateVM
            {
                FeeTemplateId = entity.FeeTemplateId,
                ClassId = entity.ClassId,
                TemplateName = entity.TemplateName,
                Description = entity.Description,
                IsDefault = entity.IsDefault
            };

            // Unlike Create, this list includes inactive classes, so a template whose class was
            // deactivated still shows its current class.
            vm.ClassList = await _context.SchClasses
                .OrderBy(x => x.DisplayOrder)
                .Select(x => new SelectListItem
                {
                    Value = x.ClassId.ToString(),
                    Text = x.ClassName
                })
                .ToListAsync();

            return View(vm);
        }

        // ===============================
        // POST: SchFeeTemplate/Edit/5
        // ===============================
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, FeeTemplateCreateVM vm)
        {
            // The route id and the posted hidden id must agree before anything is read or written.
            if (id != vm.FeeTemplateId)
                return BadRequest();

            // Same rule as Create: trimmed, lowercased names are unique within the template's year.
            var name = (vm.TemplateName ?? "").Trim().ToLower();
            // FindAsync tracks the row, so the FindAsync below answers from the context without a second query.
            var yearId = (await _context.SchFeeTemplates.FindAsync(id))?.AcademicYearId;
            // The template itself is excluded, so saving without renaming does not count as a
            // duplicate. If the row no longer exists, yearId is null, nothing matches, and the
            // lookup below returns 404.
            if (await _context.SchFeeTemplates.AnyAsync(x => x.FeeTemplateId != id && x.AcademicYearId == yearId && x.TemplateName.Trim().ToLower() == name))
                ModelState.AddModelError("TemplateName", "Template name already exists for this academic year.");

            if (!ModelState.IsValid)
            {
                vm.ClassList = await _context.SchClasses
                    .OrderBy(x => x.DisplayOrder)
                    .Select(x => new SelectListItem
                    {
                        Value = x.ClassId.ToString(),
                        Text = x.ClassName
                    })
                    .ToListAsync();

                return View(vm);
            }

            // Missing is possible only if the row was deleted between the two lookups in this
            // request.
            var entity = await _context.SchFeeTemplates.FindAsync(id);

            if (entity == null)
                return NotFound();

            // Reset other defaults of the same year and class (global: no class); this row is set again below
            if (vm.IsDefault)
            {
                var others = await _context.SchFeeTemplates
                    .Where(x => x.AcademicYearId == entity.AcademicYearId && x.ClassId == vm.ClassId && x.IsDefault)
                    .ToListAsync();

                foreach (var item in others)
                    item.IsDefault = false;
            }

            // The year is left unchanged, so the uniqueness check above, which ran against the
            // stored year, still applies.
            entity.ClassId = vm.ClassId;
            entity.TemplateName = vm.TemplateName.Trim();
            entity.Description = vm.Description;
            entity.IsDefault = vm.IsDefault;

            await _context.SaveChangesAsync();
            TempData["Success"] = "Fee Template Updated successfully.";
            return RedirectToAction(nameof(Index));
        }

        // ===============================
        // POST: SchFeeTemplate/ToggleStatus/5
        // ===============================
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ToggleStatus(int id)
        {
            // Returns 404 when no template has this key.
            var entity = await _context.SchFeeTemplates
                .FirstOrDefaultAsync(x => x.FeeTemplateId == id);

            if (entity == null)
                return NotFound();

            // The active flag is flipped rather than set, so posting twice restores the original
            // state. Index does not filter on this flag, so inactive templates stay listed.
            entity.IsActive = !entity.IsActive;
            // Local server time, matching CreatedAt in Create.
            entity.UpdatedAt = DateTime.Now;

            await _context.SaveChangesAsync();
            TempData["Success"] = "Template status updated successfully.";
            return RedirectToAction(nameof(Index));
        }

        // ===============================
        // Helper - Class List
        // ===============================
        private async Task<List<SelectListItem>> GetClassList()
        {
            // Lists all classes in display order, active or not, with no placeholder entry.
            return await _context.SchClasses
                .OrderBy(x => x.DisplayOrder)
                .Select(x => new SelectListItem
                {
                    Value = x.ClassId.ToString(),
                    Text = x.ClassName
                })
                .ToListAsync();
        }

        // ===============================
        // Helper - Reset default template
        // ===============================
        private async Task ResetDefault(int classId)
        {
            // Clears the default flag on every template of the class across all academic years,
            // without saving. The caller must call SaveChangesAsync to persist the change.
            var others = await _context.SchFeeTemplates
                .Where(x => x.ClassId == classId && x.IsDefault)
                .ToListAsync();

            foreach (var item in others)
                item.IsDefault = false;
        }
    }
}
