/*
 * Holds the counts and totals shown on the library dashboard, plus a list of recent activity rows.
 */
namespace zaldeTia.ViewModels.Library;

public class LibraryDashboardVM
{
    public int TotalBooks { get; set; }
    public int ActiveMembers { get; set; }
    public int BooksIssuedToday { get; set; }
    public int BooksReturnedToday { get; set; }
    public int OverdueIssues { get; set; }
    public int TotalFinesCollected { get; set; }
    public decimal TotalDuesAmount { get; set; }
    public int TotalPublishers { get; set; }
    public int TotalPublications { get; set; }
    /// <summary>
    /// Starts empty, so a dashboard with no activity still renders without a null check.
    /// </summary>
    public List<LibraryRecentActivityVM> RecentActivity { get; set; } = new();
}
