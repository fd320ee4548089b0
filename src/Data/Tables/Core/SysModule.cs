/*
 * The top of the module, menu group and menu hierarchy, identified by ModuleId and ModuleCode.
 */
namespace zaldeTia.Data.Tables.Core
{
    public class SysModule
    {
        public int ModuleId { get; set; }
        public string ModuleCode { get; set; } = string.Empty;
        public string ModuleName { get; set; } = string.Empty;
        public int DisplayOrder { get; set; }
        public bool IsActive { get; set; }
    }
}
