/*
 * Creates the import staging, subject, teacher, receipt, class-teacher and subject-teacher tables,
 * indexes their foreign keys, links ledger rows to receipts, and defines a function reporting each
 * current student's outstanding balance. Up creates referenced tables first, and Down drops
 * everything in reverse dependency order. The function's balance is OpDr minus OpCr plus debit
 * minus credit summed over non-deleted ledger rows. For example, OpDr 500, OpCr 100 and rows
 * netting 300 give 700. Through COALESCE, a student with no ledger rows shows just 400.
 */
using System;
using zaldeTia.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace zaldeTia.Migrations
{
    /// <summary>
    /// Teachers, subjects, their mappings, student import rows and receipts, which the earlier
    /// migrations do not create, and the outstanding-report function.
    /// </summary>
    [DbContext(typeof(ErpDbContext))]
    [Migration("20261201000000_CreateTeacherSubjectReceiptSchema")]
    public partial class CreateTeacherSubjectReceiptSchema : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The staging table has no foreign keys, so class, section and year names are not
            // checked by the database. Every text column except ErrorMessage and UserCreated is
            // unbounded and NOT NULL, matching the entity's empty-string defaults; only
            // DateOfBirth may be null.
            migrationBuilder.CreateTable(
                name: "sch_student_import_temp",
                columns: table => new
                {
                    ImportTempId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    BatchId = table.Column<Guid>(type: "uuid", nullable: false),
                    RegnNo = table.Column<string>(type: "text", nullable: false),
                    StudentName = table.Column<string>(type: "text", nullable: false),
                    Gender = table.Column<string>(type: "text", nullable: false),
                    DateOfBirth = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ClassName = table.Column<string>(type: "text", nullable: false),
                    SectionName = table.Column<string>(type: "text", nullable: false),
                    AcademicYear = table.Column<string>(type: "text", nullable: false),
                    FatherContact = table.Column<string>(type: "text", nullable: false),
                    FatherName = table.Column<string>(type: "text", nullable: false),
                    MotherName = table.Column<string>(type: "text", nullable: false),
                    GuardianName = table.Column<string>(type: "text", nullable: false),
                    Address01 = table.Column<string>(type: "text", nullable: false),
                    City = table.Column<string>(type: "text", nullable: false),
                    Pincode = table.Column<string>(type: "text", nullable: false),
                    IsValid = table.Column<bool>(type: "boolean", nullable: false),
                    ErrorMessage = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    UserCreated = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // ImportTempId is identity by default, so PostgreSQL fills it from a sequence
                    // unless the insert supplies a value itself.
                    table.PrimaryKey("PK_sch_student_import_temp", x => x.ImportTempId);
                });

            // SubjectName varchar(100) NOT NULL and SubjectCode varchar(20) nullable match
            // SchSubjectConfig. No uniqueness is enforced on either column.
            migrationBuilder.CreateTable(
                name: "sch_subject",
                columns: table => new
                {
                    SubjectId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SubjectName = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    SubjectCode = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    DisplayOrder = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_subject", x => x.SubjectId);
                });

            // Created before the class-teacher and subject-teacher tables whose foreign keys
            // reference it. Each varchar length matches SchTeacherConfig.
            migrationBuilder.CreateTable(
                name: "sch_teacher",
                columns: table => new
                {
                    TeacherId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TeacherName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    Qualification = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    SubjectSpecialization = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    ContactNo = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    EmailId = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: true),
                    Address = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true),
                    JoinDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_teacher", x => x.TeacherId);
                });

            // TotalAmount is numeric(18,2), so 250.005 is stored as 250.01. ReceiptNo is NOT NULL
            // and holds at most 30 characters.
            migrationBuilder.CreateTable(
                name: "sch_receipt",
                columns: table => new
                {
                    ReceiptId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ReceiptNo = table.Column<string>(type: "character varying(30)", maxLength: 30, nullable: false),
                    StudentId = table.Column<int>(type: "integer", nullable: false),
                    ReceiptDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    TotalAmount = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    PaymentMode = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    ReferenceNo = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_receipt", x => x.ReceiptId);
                    // sch_student already exists, so receipts can reference it here. Restrict
                    // makes deleting a student who has receipts fail.
                    table.ForeignKey(
                        name: "FK_sch_receipt_sch_student_StudentId",
                        column: x => x.StudentId,
                        principalTable: "sch_student",
                        principalColumn: "StudentId",
                        onDelete: ReferentialAction.Restrict);
                });

            // CreatedAt and CreatedBy are NOT NULL, so an entity that never sets them saves
            // DateTime.MinValue and zero; the update pair may stay null.
            migrationBuilder.CreateTable(
                name: "sch_classteacher",
                columns: table => new
                {
                    ClassTeacherId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TeacherId = table.Column<int>(type: "integer", nullable: false),
                    ClassSectionId = table.Column<int>(type: "integer", nullable: false),
                    AcademicYearId = table.Column<int>(type: "integer", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CreatedBy = table.Column<int>(type: "integer", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    UpdatedBy = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    // All three keys below use Restrict, so a teacher, class section or academic
                    // year cannot be deleted while an assignment points at it.
                    table.PrimaryKey("PK_sch_classteacher", x => x.ClassTeacherId);
                    // Npgsql quotes identifiers, and quoted PostgreSQL names are case-sensitive,
                    // so this mixed-case principal name must equal the existing academic year
                    // table's name.
                    table.ForeignKey(
                        name: "FK_sch_classteacher_Sch_AcademicYear_AcademicYearId",
                        column: x => x.AcademicYearId,
                        principalTable: "Sch_AcademicYear",
                        principalColumn: "AcademicYearId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_sch_classteacher_sch_classsection_ClassSectionId",
                        column: x => x.ClassSectionId,
                        principalTable: "sch_classsection",
                        principalColumn: "ClassSectionId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_sch_classteacher_sch_teacher_TeacherId",
                        column: x => x.TeacherId,
                        principalTable: "sch_teacher",
                        principalColumn: "TeacherId",
                        onDelete: ReferentialAction.Restrict);
                });

            // All three foreign keys are required, and no composite unique index is created, so
            // the same teacher, subject and class section can be linked twice.
            migrationBuilder.CreateTable(
                name: "sch_subjectteacher",
                columns: table => new
                {
                    SubjectTeacherId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TeacherId = table.Column<int>(type: "integer", nullable: false),
                    SubjectId = table.Column<int>(type: "integer", nullable: false),
                    ClassSectionId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sch_subjectteacher", x => x.SubjectTeacherId);
                    // These Restrict keys block deleting a class section, subject or teacher that
                    // is still linked here.
                    table.ForeignKey(
                        name: "FK_sch_subjectteacher_sch_classsection_ClassSectionId",
                        column: x => x.ClassSectionId,
                        principalTable: "sch_classsection",
                        principalColumn: "ClassSectionId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_sch_subjectteacher_sch_subject_SubjectId",
                        column: x => x.SubjectId,
                        principalTable: "sch_subject",
                        principalColumn: "SubjectId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_sch_subjectteacher_sch_teacher_TeacherId",
                        column: x => x.TeacherId,
                        principalTable: "sch_teacher",
                        principalColumn: "TeacherId",
                        onDelete: ReferentialAction.Restrict);
                });

            // PostgreSQL does not index foreign key columns on its own. Each referencing column
            // therefore gets an index, so joins and the Restrict checks on parent deletes can
            // avoid scanning the child table.
            migrationBuilder.CreateIndex(
                name: "IX_sch_classteacher_AcademicYearId",
                table: "sch_classteacher",
                column: "AcademicYearId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_classteacher_ClassSectionId",
                table: "sch_classteacher",
                column: "ClassSectionId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_classteacher_TeacherId",
                table: "sch_classteacher",
                column: "TeacherId");

            // Serves lookups of a student's receipts and the Restrict check when a student is
            // deleted.
            migrationBuilder.CreateIndex(
                name: "IX_sch_receipt_StudentId",
                table: "sch_receipt",
                column: "StudentId");

            // Indexes the ReceiptId column that the ledger table already has, which the foreign
            // key added next uses.
            migrationBuilder.CreateIndex(
                name: "IX_sch_studentledger_ReceiptId",
                table: "sch_studentledger",
                column: "ReceiptId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_subjectteacher_ClassSectionId",
                table: "sch_subjectteacher",
                column: "ClassSectionId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_subjectteacher_SubjectId",
                table: "sch_subjectteacher",
                column: "SubjectId");

            migrationBuilder.CreateIndex(
                name: "IX_sch_subjectteacher_TeacherId",
                table: "sch_subjectteacher",
                column: "TeacherId");

            // Added only after sch_receipt exists. Because sch_receipt starts empty, this step
            // succeeds only if every existing ledger row has a null ReceiptId; a non-null value
            // matches no receipt and fails the constraint.
            migrationBuilder.AddForeignKey(
                name: "FK_sch_studentledger_sch_receipt_ReceiptId",
                table: "sch_studentledger",
                column: "ReceiptId",
                principalTable: "sch_receipt",
                principalColumn: "ReceiptId",
                onDelete: ReferentialAction.Restrict);

            // Stands in for the SQL Server procedure of that name: one row per student whose
            // current class-section is in the class (and the section, when given).
            migrationBuilder.Sql(@"
CREATE FUNCTION usp_GetStudentOutstandingClassWithSection(p_class_id integer, p_section_id integer)
RETURNS TABLE (""AdmissionNo"" text, ""StudentName"" text, ""SectionName"" text, ""Outstanding"" numeric)
LANGUAGE sql STABLE AS $$
SELECT s.""RegnNo""::text, COALESCE(s.""StudentName"", '')::text, sec.""SectionName""::text,
       s.""OpDr"" - s.""OpCr"" + COALESCE((SELECT SUM(l.""DebitAmount"" - l.""CreditAmount"")
                                        FROM sch_studentledger l
                                        WHERE l.""StudentId"" = s.""StudentId"" AND NOT l.""IsDeleted""), 0)
FROM sch_student s
JOIN sch_student_class sc ON sc.""StudentId"" = s.""StudentId"" AND sc.""IsCurrent""
JOIN sch_classsection cs ON cs.""ClassSectionId"" = sc.""ClassSectionId""
JOIN sch_section sec ON sec.""SectionId"" = cs.""SectionId""
WHERE cs.""ClassId"" = p_class_id AND (p_section_id IS NULL OR cs.""SectionId"" = p_section_id)
$$;");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The (integer, integer) argument list identifies which function to drop, so it must
            // stay in step with the parameters Up declares. The function takes a class id and an
            // optional section id. For example, (5, NULL) lists current students in every section
            // of class 5, while (5, 2) keeps only section 2.
            migrationBuilder.Sql("DROP FUNCTION usp_GetStudentOutstandingClassWithSection(integer, integer);");

            // Removed before sch_receipt, since PostgreSQL refuses to drop a table that a foreign
            // key still references.
            migrationBuilder.DropForeignKey(
                name: "FK_sch_studentledger_sch_receipt_ReceiptId",
                table: "sch_studentledger");

            // Only the index goes; the ReceiptId column stays on the ledger table along with its
            // values.
            migrationBuilder.DropIndex(
                name: "IX_sch_studentledger_ReceiptId",
                table: "sch_studentledger");

            // Both link tables go before sch_teacher and sch_subject, whose keys they reference.
            migrationBuilder.DropTable(
                name: "sch_classteacher");

            migrationBuilder.DropTable(
                name: "sch_subjectteacher");

            // Can be dropped now that the ledger's foreign key to it has been removed. Dropping it
            // discards every stored receipt.
            migrationBuilder.DropTable(
                name: "sch_receipt");

            // Nothing references the staging table, so its position in this order does not matter;
            // its staged rows are lost.
            migrationBuilder.DropTable(
                name: "sch_student_import_temp");

            // Dropped last, because the link tables removed above referenced these tables.
            migrationBuilder.DropTable(
                name: "sch_subject");

            migrationBuilder.DropTable(
                name: "sch_teacher");
        }
    }
}
