/*
 * Lists, registers and looks up student library members. Index left-joins non-deleted members to
 * students, so a member with no matching student still appears, and can filter by name, member
 * number or registration number. Both Create actions call Populate to rebuild the student
 * dropdown. The POST then checks that the student exists and has no active membership before it
 * saves. SearchStudents returns up to 30 students as JSON in a results/id/text shape for a
 * remote-search picker.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data;
using zaldeTia.Data.Tables.Library;
using zaldeTia.ViewModels.Library.Member;

namespace zaldeTia.Controllers.Library;

public class LibMemberController : LibraryBaseController
{
    private readonly ErpDbContext _context;

    public LibMemberController(ErpDbContext context)
    {
        _context = context;
    }

    public async Task<IActionResult> Index(string? search)
    {
        ViewData["PageTitle"] = "Library Members";
        // DefaultIfEmpty makes this a left join, so StudentRegnNo is null when no student row
        // matches the member.
        var query = from m in _context.LibMembers.Where(x => !x.IsDeleted)
                    join s in _context.SchStudents on m.StudentId equals s.StudentId into sj
                    from s in sj.DefaultIfEmpty()
                    select new LibMemberIndexVM
                    {
                        MemberId = m.MemberId,
                        MemberNo = m.MemberNo,
                        MemberName = m.MemberName,
                        MemberType = m.MemberType,
                        StudentRegnNo = s != null ? s.RegnNo : null,
                        Status = m.Status,
                        JoinDate = m.JoinDate
                    };

        // The null registration number is coalesced to an empty string so members without a
        // student can still match on name or member number.
        if (!string.IsNullOrWhiteSpace(search))
            query = query.Where(x => x.MemberName!.Contains(search)
                                     || x.MemberNo.Contains(search)
                                     || (x.StudentRegnNo ?? "").Contains(search));

        ViewBag.Search = search;
        var data = await query
            .OrderByDescending(x => x.MemberId)
            .ToListAsync();

        return View(data);
    }

    public async Task<IActionResult> Create()
    {
        ViewData["PageTitle"] = "Register Library Member";
        var vm = new LibMemberCreateVM();
        await Populate(vm);
        return View(vm);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Create(LibMemberCreateVM vm)
    {
        // Select lists are not posted back, so the dropdown is rebuilt before any path that
        // redisplays the view.
        await Populate(vm);
        if (!ModelState.IsValid)
        {
            return View(vm);
        }

        var student = await _context.SchStudents.FirstOrDefaultAsync(s => s.StudentId == vm.StudentId && !s.IsDeleted);
        if (student == null)
        {
            TempData["Error"] = "Selected student not found.";
            return View(vm);
        }

        // Only a non-deleted membership with Status "Active" blocks registration, so a student
        // whose membership has any other status can be registered again.
        var activeExists = await _context.LibMembers
            .AnyAsync(m => !m.IsDeleted && m.StudentId == vm.StudentId && m.Status == "Active");
        if (activeExists)
        {
            TempData["Error"] = "An active library membership already exists for this student.";
            return View(vm);
        }

        // With a blank member number and StudentId 42, this gives "STU-000042". If that number is
        // taken, the current time is appended, for example "STU-000042-143005".
        var memberNo = string.IsNullOrWhiteSpace(vm.MemberNo) ? $"STU-{student.StudentId:000000}" : vm.MemberNo.Trim();
        var exists = await _context.LibMembers.AnyAsync(m => m.MemberNo == memberNo && !m.IsDeleted);
        if (exists)
            memberNo = $"STU-{student.StudentId:000000}-{DateTime.Now:HHmmss}";

        // MaxIssueLimit defaults to 3 when none is given. The name falls back to "Student
        // 42"-style text when the student has no name.
        _context.LibMembers.Add(new LibMember
        {
            MemberType = "Student",
            StudentId = student.StudentId,
            MemberNo = memberNo,
            MemberName = student.StudentName ?? $"Student {student.StudentId}",
            JoinDate = vm.JoinDate,
            ValidFrom = vm.JoinDate,
            ValidTo = vm.ValidTo,
            MaxIssueLimit = vm.MaxIssueLimit ?? 3,
            Status = "Active",
            IsActive = true
        });

        await _context.SaveChangesAsync();
        TempData["Success"] = "Library member registered.";
        return RedirectToAction(nameof(Index));
    }

    private async Task Populate(LibMemberCreateVM vm)
    {
        // The list holds at most the one chosen student, pre-selected. It stays empty when
        // StudentId is 0 or no such student exists.
        vm.Students = new List<SelectListItem>();
        if (vm.StudentId > 0)
        {
            // Here any non-deleted membership counts as existing, whatever its status, unlike
            // SearchStudents, which counts only Active ones.
            var existing = await _context.LibMembers
                .Where(m => !m.IsDeleted && m.StudentId == vm.StudentId)
                .Select(m => m.StudentId!.Value)
                .ToListAsync();

            var selected = await _context.SchStudents
                .Where(x => !x.IsDeleted && x.StudentId == vm.StudentId)
                .Select(x => new { x.StudentId, x.RegnNo, x.StudentName })
                .FirstOrDefaultAsync();

            if (selected != null)
            {
                var text = $"{selected.RegnNo} - {selected.StudentName}" + (existing.Contains(selected.StudentId) ? " (Member exists)" : "");
                vm.Students.Add(new SelectListItem(text, selected.StudentId.ToString(), true));
            }
        }
    }

    [HttpGet]
    public async Task<IActionResult> SearchStudents(string q)
    {
        var term = (q ?? string.Empty).Trim();
        // The active member ids are loaded first and then used inside the student query to flag
        // students who are already members.
        var existing = await _context.LibMembers
            .Where(m => !m.IsDeleted && m.StudentId != null && m.Status == "Active")
            .Select(m => m.StudentId!.Value)
            .ToListAsync();

        var students = _context.SchStudents.Where(s => !s.IsDeleted);
        if (!string.IsNullOrWhiteSpace(term))
            students = students.Where(s => (s.StudentName ?? "").Contains(term) || (s.RegnNo ?? "").Contains(term));
        // Results are ordered by name before Take(30). The trim means a blank registration number
        // yields text like "- Name".
        var data = await students.OrderBy(s => s.StudentName).Take(30)
            .Select(s => new { id = s.StudentId, text = ((s.RegnNo ?? "") + " - " + (s.StudentName ?? "") + (existing.Contains(s.StudentId) ? " (Member exists)" : "")).Trim() })
            .ToListAsync();
        return Json(new { results = data });
    }
}
