/*
 * One recent-activity row: transaction label, member number, accession, book title and date.
 */
namespace zaldeTia.ViewModels.Library;

public class LibraryRecentActivityVM
{
    public string Transaction { get; set; } = string.Empty;
    public string MemberNo { get; set; } = string.Empty;
    public string Accession { get; set; } = string.Empty;
    public string BookTitle { get; set; } = string.Empty;
    public DateTime ActivityDate { get; set; }
}
