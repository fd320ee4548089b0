/*
 * Student list page: optional year, class and section filters, their dropdowns, one page of
 * student rows, and paging figures. The filters are nullable, so an unchosen filter binds as null
 * rather than 0.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.School;

public class StudentListIndexVM
{
    public int? AcademicYearId { get; set; }
    public int? ClassId { get; set; }
    public int? SectionId { get; set; }
    public SelectList? AcademicYearList { get; set; }
    public SelectList? ClassList { get; set; }
    public SelectList? SectionList { get; set; }
    public List<StudentListRowVM> Students { get; set; } = new();
    public int Page { get; set; }
    public int PageSize { get; set; }
    public int TotalRecords { get; set; }
    public int TotalPages { get; set; }
}
