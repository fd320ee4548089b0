// Stand-in for the X.PagedList library (not served here): the paged list, its page figures and
// the ToPagedList extension that the stock inward list calls.
namespace X.PagedList
{
    public interface IPagedList<out T> : IEnumerable<T>
    {
        int PageNumber { get; }
        int PageSize { get; }
        int PageCount { get; }
        int TotalItemCount { get; }
        bool HasPreviousPage { get; }
        bool HasNextPage { get; }
    }

    public class PagedList<T> : List<T>, IPagedList<T>
    {
        public PagedList(IEnumerable<T> source, int pageNumber, int pageSize)
        {
            var all = source as IQueryable<T> ?? source.AsQueryable();
            // Page number and size below 1 are raised to 1 here, where X.PagedList throws
            // ArgumentOutOfRangeException.
            PageNumber = Math.Max(pageNumber, 1);
            PageSize = Math.Max(pageSize, 1);
            TotalItemCount = all.Count();
            PageCount = (TotalItemCount + PageSize - 1) / PageSize;
            AddRange(all.Skip((PageNumber - 1) * PageSize).Take(PageSize).ToList());
        }

        public int PageNumber { get; }
        public int PageSize { get; }
        public int PageCount { get; }
        public int TotalItemCount { get; }
        public bool HasPreviousPage => PageNumber > 1;
        public bool HasNextPage => PageNumber < PageCount;
    }
}

namespace X.PagedList.Extensions
{
    public static class PagedListExtensions
    {
        public static IPagedList<T> ToPagedList<T>(this IEnumerable<T> source, int pageNumber, int pageSize)
            => new PagedList<T>(source, pageNumber, pageSize);
    }
}
