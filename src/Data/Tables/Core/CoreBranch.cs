/*
 * A branch belongs to one company through CompanyId. CoreCompany stays null unless it is loaded.
 */
namespace zaldeTia.Data.Tables.Core
{
    public class CoreBranch
    {
        public int BranchId { get; set; }
        public int CompanyId { get; set; }
        public string BranchName { get; set; } = string.Empty;
        public CoreCompany? CoreCompany { get; set; }
    }
}
