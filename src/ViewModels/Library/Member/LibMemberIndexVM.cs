/*
 * One row of the member listing with number, optional name, member type, optional StudentRegnNo,
 * status text and join date.
 */
namespace zaldeTia.ViewModels.Library.Member;

public class LibMemberIndexVM
{
    public int MemberId { get; set; }
    public string MemberNo { get; set; } = string.Empty;
    public string? MemberName { get; set; }
    public string MemberType { get; set; } = string.Empty;
    public string? StudentRegnNo { get; set; }
    public string Status { get; set; } = string.Empty;
    public DateTime JoinDate { get; set; }
}
