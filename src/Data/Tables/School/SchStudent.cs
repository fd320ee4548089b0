/*
 * Student master record. It holds the registration number, personal and family details, address,
 * identity and category fields, opening and running balances, and flags. Class placements are in
 * SchStudentClasses.
 */
namespace zaldeTia.Data.Tables.School;

public class SchStudent
{
    public int StudentId { get; set; }
    public string? RegnNo { get; set; }
    public string? StudentName { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public string? Gender { get; set; }
    public string? BloodGroup { get; set; }

    public string? FatherName { get; set; }
    public string? FatherContact { get; set; }
    public string? FatherOccupation { get; set; }

    public string? MotherName { get; set; }
    public string? MotherContact { get; set; }
    public string? MotherOccupation { get; set; }

    public string? GuardianName { get; set; }
    public string? GuardianContact { get; set; }

    public string? Address01 { get; set; }
    public string? Address02 { get; set; }
    public string? City { get; set; }
    public string? Pincode { get; set; }

    public string? EmailId { get; set; }
    public string? AadhaarNo { get; set; }

    public string? Religion { get; set; }
    public string? Caste { get; set; }
    public string? Category { get; set; }
    public string? SiblingDetails { get; set; }

    /// <summary>
    /// The outstanding-report function computes OpDr minus OpCr plus the ledger's debit minus
    /// credit. With OpDr 500, OpCr 100 and a ledger net of 300, the outstanding is 700.
    /// </summary>
    public decimal OpDr { get; set; }
    public decimal OpCr { get; set; }
    /// <summary>
    /// Debits and Credits are stored totals that the report function does not read.
    /// </summary>
    public decimal Debits { get; set; }
    public decimal Credits { get; set; }

    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }

    public ICollection<SchStudentClass> SchStudentClasses { get; set; } = new List<SchStudentClass>();
}
