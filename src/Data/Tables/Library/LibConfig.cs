namespace zaldeTia.Data.Tables.Library;

/// <summary>
/// A library setting: a ConfigKey with an optional string ConfigValue, grouped by ConfigGroup, with
/// active and deleted flags.
/// </summary>
public class LibConfig
{
    public int ConfigId { get; set; }
    public string ConfigKey { get; set; } = string.Empty;
    public string? ConfigValue { get; set; }
    public string? ConfigGroup { get; set; }
    public string? Description { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? UpdatedAt { get; set; }
}
