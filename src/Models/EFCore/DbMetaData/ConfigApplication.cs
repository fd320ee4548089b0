using System;
using System.ComponentModel.DataAnnotations;

namespace zaldeTia.Models.EFCore.DbMetaData
{
    public partial class ConfigApplication
    {
        /// <summary>
        /// EF Core uses this property as the table's primary key.
        /// </summary>
        [Key]
        public int ConfigApplicationId { get; set; }
        /// <summary>
        /// Although the type is nullable, Required makes validation reject null and has EF Core map
        /// the column as non-nullable.
        /// </summary>
        [Required]
        public int? AutoLogOffMinutes { get; set; }
        /// <summary>
        /// Unlike the other strings, this one has no StringLength, so no maximum length is set.
        /// </summary>
        public string CutOverMessage { get; set; }
        public DateTime? DateLicenseExpiry { get; set; }
        /// <summary>
        /// StringLength limits validation to 150 characters and sets the column's maximum length.
        /// </summary>
        [StringLength(150)]
        public string DeveloperName { get; set; }
        [StringLength(100)]
        public string EmailId { get; set; }
        public bool? IsSchoolLicense { get; set; }
        [StringLength(150)]
        public string LicenseKey { get; set; }
        [StringLength(25)]
        public string SoftwareVersion { get; set; }
        public int? SysAdminRoleId { get; set; }
        public int? SysUserId { get; set; }
        [StringLength(150)]
        public string WebSite { get; set; }
    }
}
