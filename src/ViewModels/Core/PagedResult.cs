namespace zaldeTia.ViewModels.Core
{
    /// <summary>One page of a list, with what the pager needs.</summary>
    public class PagedResult<T>
    {
        public List<T> Items { get; set; } = new();
        public int Page { get; set; }
        public int PageSize { get; set; }
        public int TotalRecords { get; set; }
        public int TotalPages => PageSize > 0 ? (TotalRecords + PageSize - 1) / PageSize : 0;
    }
}
