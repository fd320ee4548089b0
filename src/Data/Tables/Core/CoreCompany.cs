/*
 * Company master record. CompanyId is its key, and every other field is an optional string, so
 * name, address, contact and registration values may all be null.
 */
namespace zaldeTia.Data.Tables.Core
{
    public class CoreCompany
    {
        public int CompanyId { get; set; }
        public string? CompanyName { get; set; }
        public string? Address01 { get; set; }
        public string? Address02 { get; set; }
        public string? Address03 { get; set; }
        public string? City { get; set; }
        public string? State { get; set; }
        public string? Pincode { get; set; }
        public string? MobileNo { get; set; }
        public string? LandLineNo { get; set; }
        public string? CompRegnNo { get; set; }
        public string? EmailId { get; set; }
        public string? Website { get; set; }
        public string? PanNo { get; set; }
        /// <summary>
        /// PanNo and GSTNo are free text, with no length or format rule declared here.
        /// </summary>
        public string? GSTNo { get; set; }
    }
}
