/*
 * Lists, creates and edits teacher records through the injected database context. Index filters by
 * name or contact number and counts the filtered rows. It then fetches one alphabetical page and
 * projects it into a lighter row model. Create and Edit share the CreateEdit view and the
 * SchTeacherVM form model, and both copy the same eight fields between the form and the entity.
 * After a successful post, each action stores a message in TempData and redirects to Index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;
using zaldeTia.Data.Tables.School;
using zaldeTia.ViewModels.School;

namespace zaldeTia.Controllers.School
{
    public class SchTeacherController : BaseSchoolController
    {
        private readonly ErpDbContext _context;

        public SchTeacherController(ErpDbContext context)
        {
            _context = context;
        }

        // GET: List all teachers with search and pagination
        public async Task<IActionResult> Index(string search, int page = 1)
        {
            const int pageSize = 15;

            // Zero or negative page numbers become the first page, so the Skip below never
            // receives a negative offset.
            if (page < 1)
                page = 1;

            IQueryable<SchTeacher> query = _context.SchTeachers.AsQueryable();

            if (!string.IsNullOrWhiteSpace(search))
            {
                // The search term matches anywhere within the teacher name or the contact number,
                // and either field is enough.
                query = query.Where(x => x.TeacherName.Contains(search) ||
                                         x.ContactNo.Contains(search));
            }

            // The count runs on the filtered query before paging, so the page total reflects the
            // search.
            int totalRecords = await query.CountAsync();

            // Ordering by name keeps pages consistent between requests. For example, page 3 skips
            // 30 rows and takes up to 15, and a page past the end returns an empty list.
            var teachers = await query.OrderBy(x => x.TeacherName)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .Select(x => new SchTeacherIndexVM
                {
                    TeacherId = x.TeacherId,
                    TeacherName = x.TeacherName,
                    Qualification = x.Qualification,
                    ContactNo = x.ContactNo,
                    JoinDate = x.JoinDate
                })
                .ToListAsync();

            // With 31 matches, Ceiling(31 / 15.0) gives 3 pages. With no matches, TotalPages is 0.
            var vm = new SchTeacherIndexPageVM
            {
                Teachers = teachers,
                CurrentPage = page,
                TotalPages = (int)Math.Ceiling((double)totalRecords / pageSize),
                Search = search
            };

            return View(vm);
        }

        // GET: Create form
        public IActionResult Create()
        {
            return View("CreateEdit", new SchTeacherVM());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(SchTeacherVM vm)
        {
            // When validation fails, the form is shown again with the posted values, and nothing
            // is saved.
            if (!ModelState.IsValid)
                return View("CreateEdit", vm);

            var entity = new SchTeacher
            {
                TeacherName = vm.TeacherName,
                Qualification = vm.Qualification,
                SubjectSpecialization = vm.SubjectSpecialization,
                ContactNo = vm.ContactNo,
                EmailId = vm.EmailId,
                Address = vm.Address,
                JoinDate = vm.JoinDate,
                IsActive = vm.IsActive
            };

            _context.SchTeachers.Add(entity);
            await _context.SaveChangesAsync();

            TempData["SuccessMessage"] = "Teacher created successfully.";
            return RedirectToAction(nameof(Index));
        }

        // GET: Edit form
        public async Task<IActionResult> Edit(int id)
        {
            var entity = await _context.SchTeachers.FirstOrDefaultAsync(x => x.TeacherId == id);
            if (entity == null)
                return NotFound();

            var vm = new SchTeacherVM
            {
                TeacherId = entity.TeacherId,
                TeacherName = entity.TeacherName,
                Qualification = entity.Qualification,
                SubjectSpecialization = entity.SubjectSpecialization,
                ContactNo = entity.ContactNo,
                EmailId = entity.EmailId,
                Address = entity.Address,
                JoinDate = entity.JoinDate,
                IsActive = entity.IsActive
            };

            return View("CreateEdit", vm);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, SchTeacherVM vm)
        {
            // The id from the route must equal the posted TeacherId. This is checked before
            // validation, so a mismatch always returns 400.
            if (id != vm.TeacherId)
                return BadRequest();

            if (!ModelState.IsValid)
                return View("CreateEdit", vm);

            // The loaded entity is tracked, so SaveChangesAsync writes the property assignments
            // below as an update. A missing id returns 404 instead.
            var entity = await _context.SchTeachers.FirstOrDefaultAsync(x => x.TeacherId == id);
            if (entity == null)
                return NotFound();

            // TeacherId is never copied from the form, so an edit can only change the row that was
            // loaded.
            entity.TeacherName = vm.TeacherName;
            entity.Qualification = vm.Qualification;
            entity.SubjectSpecialization = vm.SubjectSpecialization;
            entity.ContactNo = vm.ContactNo;
            entity.EmailId = vm.EmailId;
            entity.Address = vm.Address;
            entity.JoinDate = vm.JoinDate;
            entity.IsActive = vm.IsActive;

            await _context.SaveChangesAsync();

            TempData["SuccessMessage"] = "Teacher updated successfully.";
            return RedirectToAction(nameof(Index));
        }
    }
}
