/*
 * Maintains the subject master list. Index shows non-deleted subjects in DisplayOrder. Create and
 * Edit share the CreateEdit view: the GET action fills the form, and the POST action validates,
 * saves, stores a success message and redirects back to Index.
 */
using System;

using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Controllers.School
{
    public class SchSubjectController : BaseSchoolController
    {
        private readonly ErpDbContext _context;

        public SchSubjectController(ErpDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index()
        {
            var subjects = await _context.SchSubjects
                .Where(x => !x.IsDeleted)
                .OrderBy(x => x.DisplayOrder)
                .ToListAsync();

            return View(subjects);
        }

        public IActionResult Create()
        {
            // Gives an empty model, which the view treats as a new subject.
            return View("CreateEdit", new SchSubjectVM());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(SchSubjectVM vm)
        {
            // Invalid input redisplays the form with the values entered, and nothing is saved.
            if (!ModelState.IsValid)
                return View("CreateEdit", vm);

            // Only name, code and display order are copied from the form.
            var entity = new SchSubject
            {
                SubjectName  = vm.SubjectName,
                SubjectCode  = vm.SubjectCode,
                DisplayOrder = vm.DisplayOrder
            };

            _context.SchSubjects.Add(entity);
            await _context.SaveChangesAsync();

            // TempData outlives the redirect, so Index can show the message on the next request.
            TempData["SuccessMessage"] = "Subject created successfully.";
            return RedirectToAction(nameof(Index));
        }

        public async Task<IActionResult> Edit(int id)
        {
            // Soft-deleted subjects return NotFound here.
            var entity = await _context.SchSubjects
                .FirstOrDefaultAsync(x => x.SubjectId == id && !x.IsDeleted);

            if (entity == null)
                return NotFound();

            var vm = new SchSubjectVM
            {
                SubjectId    = entity.SubjectId,
                SubjectName  = entity.SubjectName,
                SubjectCode  = entity.SubjectCode,
                DisplayOrder = entity.DisplayOrder
            };

            return View("CreateEdit", vm);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, SchSubjectVM vm)
        {
            // The route id must equal the posted SubjectId, or the request gets BadRequest before
            // any lookup.
            if (id != vm.SubjectId)
                return BadRequest();

            if (!ModelState.IsValid)
                return View("CreateEdit", vm);

            var entity = await _context.SchSubjects
                .FirstOrDefaultAsync(x => x.SubjectId == id);

            if (entity == null)
                return NotFound();

            // The entity is tracked by the context, so setting these properties is enough for
            // SaveChangesAsync to write them.
            entity.SubjectName  = vm.SubjectName;
            entity.SubjectCode  = vm.SubjectCode;
            entity.DisplayOrder = vm.DisplayOrder;

            await _context.SaveChangesAsync();

            TempData["SuccessMessage"] = "Subject updated successfully.";
            return RedirectToAction(nameof(Index));
        }

        
    }
}
