/*
 * Up builds a PostgreSQL library schema of eleven lib_ tables followed by nine non-unique indexes,
 * and Down drops the same eleven tables. Up creates each table only after the tables its foreign
 * keys point at, with one exception: lib_member's key to sch_student, which this migration does
 * not create and which must already exist. Each identity key is generated by the database. Each
 * shown foreign key uses Restrict, so a parent row cannot be deleted while child rows still point
 * at it. Down reverses that dependency order and removes child tables before their parents.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace zaldeTia.Migrations
{
    /// <inheritdoc />
    public partial class LibraryCoreDemo : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // IdentityByDefaultColumn maps to GENERATED BY DEFAULT AS IDENTITY. The database fills
            // AuthorId when an insert omits it but still accepts an explicit value. Such a value
            // does not advance the identity sequence, so a later generated id can equal it and
            // fail the primary key. The varying(n) limits are enforced by PostgreSQL, which
            // rejects a longer AuthorName such as one of 201 characters. IsActive and IsDeleted
            // are non-null with no default, so every insert must supply them.
            migrationBuilder.CreateTable(
                name: "lib_author",
                columns: table => new
                {
                    AuthorId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AuthorName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    Remarks = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lib_author", x => x.AuthorId);
                });

            // lib_category has no foreign keys of its own. It must be created before
            // lib_book_title, whose CategoryId key references it.
            migrationBuilder.CreateTable(
                name: "lib_category",
                columns: table => new
                {
                    CategoryId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CategoryName = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lib_category", x => x.CategoryId);
                });

            // lib_config references no table, and no table here references it, so its position in
            // Up and Down has no effect on key checks. It has no DeletedOn column. ConfigKey is
            // required but carries no unique constraint in this migration, so two rows may hold
            // the same key.
            migrationBuilder.CreateTable(
                name: "lib_config",
                columns: table => new
                {
                    ConfigId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ConfigKey = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    ConfigValue = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    ConfigGroup = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Description = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lib_config", x => x.ConfigId);
                });

            // lib_location has to exist before lib_book_accession, whose optional LocationId key
            // points here. LocationCode may be null while LocationName is required.
            migrationBuilder.CreateTable(
                name: "lib_location",
                columns: table => new
                {
                    LocationId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    LocationCode = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    LocationName = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: false),
                    Rack = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    Shelf = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    Description = table.Column<string>(type: "character varying(250)", maxLength: 250, nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lib_location", x => x.LocationId);
                });

            // lib_publisher is a parent only: lib_book_title's PublisherId key references it, so
            // it is created before that table.
            migrationBuilder.CreateTable(
                name: "lib_publisher",
                columns: table => new
                {
                    PublisherId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PublisherName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    ContactInfo = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    Address = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lib_publisher", x => x.PublisherId);
                });

            // CategoryId and PublisherId are nullable, so a title can be stored with neither.
            // PostgreSQL skips the foreign-key check when the referencing column is null.
            // PublicationYear is a plain integer with no range check, and ISBN allows at most 20
            // characters.
            migrationBuilder.CreateTable(
                name: "lib_book_title",
                columns: table => new
                {
                    BookTitleId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "character varying(300)", maxLength: 300, nullable: false),
                    Subtitle = table.Column<string>(type: "character varying(300)", maxLength: 300, nullable: true),
                    ISBN = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Edition = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    Language = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    PublicationYear = table.Column<int>(type: "integer", nullable: true),
                    CategoryId = table.Column<int>(type: "integer", nullable: true),
                    PublisherId = table.Column<int>(type: "integer", nullable: true),
                    Description = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeletedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lib_book_title", x => x.BookTitleId);
                    // Restrict makes deleting a lib_category row fail while any title still holds
                    // its CategoryId. For example, category 3 used by titles 10 and 11 can only be
                    // deleted after both titles point elsewhere or are removed. Unlike NO ACTION,
                    // RESTRICT is checked at once and cannot be deferred to the end of the
                    // transaction.
                    table.ForeignKey(
                        name: "FK_lib_book_title_lib_category_CategoryId",
                        column: x => x.CategoryId,
                        principalTable: "lib_category",
                        principalColumn: "CategoryId",
                        onDelete: ReferentialAction.Restrict);
                    // The same Restrict rule protects lib_publisher rows. A publisher still
                    // referenced by any title cannot be deleted, while titles with a null
                    // PublisherId are not checked.
                    table.ForeignKey(
                        name: "FK_lib_book_title_lib_publisher_PublisherId",
                        column: x => x.PublisherId,
                        principalTable: "lib_publisher",
                        principalColumn: "PublisherId",
                        onDelete: ReferentialAction.Restrict);
                });

            // MemberType and Status are free text of up to 30 characters, and no check constraint
            // limits their values. JoinDate is required. ValidFrom, ValidTo and MaxIssueLimit may
            // be null, and nothing here requires ValidFrom to precede ValidTo. This table has no
            // UpdatedAt or DeletedOn column.
            migrationBuilder.CreateTable(
                name: "lib_member",
                columns: table => new
                {
                    MemberId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MemberType = table.Column<string>(type: "character varying(30)", maxLength: 30, nullable: false),
                    StudentId = table.Column<int>(type: "integer", nullable: true),
                    MemberNo = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    MemberName = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    JoinDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ValidFrom = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ValidTo = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    MaxIssueLimit = table.Column<int>(type: "integer", nullable: true),
                    Status = table.Column<string>(type: "character varying(30)", maxLength: 30, nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lib_member", x => x.MemberId);
                    // sch_student is not created in Up, so a table with a StudentId column must
                    // already be present when this runs, or the CREATE TABLE fails. A null
                    // StudentId is not checked. A student row referenced by a member cannot be
                    // deleted.
                    table.ForeignKey(
                        name: "FK_lib_member_sch_student_StudentId",
                        column: x => x.StudentId,
                        principalTable: "sch_student",
                        principalColumn: "StudentId",
                        onDelete: ReferentialAction.Restrict);
                });

            // BookTitleId is required, so many rows here can point at one title but none can exist
            // without one. PurchaseCost as numeric(18,2) holds up to 16 digits before the point
            // and two after. PostgreSQL rounds extra fractional digits, so 12.345 is stored as
            // 12.35. AccessionNumber is required but not unique in this migration.
            migrationBuilder.CreateTable(
                name: "lib_book_accession",
                columns: table => new
                {
                    AccessionId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    BookTitleId = table.Column<int>(type: "integer", nullable: false),
                    AccessionNumber = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    BarcodeValue = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    QrValue = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    AcquisitionDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    PurchaseCost = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: true),
                    Condition = table.Column<string>(type: "character varying(30)", maxLength: 30, nullable: false),
                    Status = table.Column<string>(type: "character varying(30)", maxLength: 30, nullable: false),
                    LocationId = table.Column<int>(type: "integer", nullable: true),
                    Notes = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lib_book_accession", x => x.AccessionId);
                    // Because BookTitleId is not nullable, each row must name an existing title.
                    // Restrict then blocks deleting a title that still has rows in this table.
                    table.ForeignKey(
                        name: "FK_lib_book_accession_lib_book_title_BookTitleId",
                        column: x => x.BookTitleId,
                        principalTable: "lib_book_title",
                        principalColumn: "BookTitleId",
                        onDelete: ReferentialAction.Restrict);
                    // LocationId is optional, so rows without a location skip the check. A
                    // location in use by any row cannot be deleted.
                    table.ForeignKey(
                        name: "FK_lib_book_accession_lib_location_LocationId",
                        column: x => x.LocationId,
                        principalTable: "lib_location",
                        principalColumn: "LocationId",
                        onDelete: ReferentialAction.Restrict);
                });

            // lib_book_author has only two required integer columns and no identity column. Its
            // constraints come from BookAuthorSteps.Instance.BuildBookAuthorTable, which receives
            // the same table builder the other tables' constraint lambdas use. lib_author and
            // lib_book_title both exist by this point, so constraints built there may reference
            // either one.
            migrationBuilder.CreateTable(
                name: "lib_book_author",
                columns: table => new
                {
                    BookTitleId = table.Column<int>(type: "integer", nullable: false),
                    AuthorId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table => BookAuthorSteps.Instance.BuildBookAuthorTable(table));

            // FineAmount and TotalDaysOverdue are non-null with no default, so each insert must
            // supply them. ReturnDate may be null while DueDate is required, and no check ties
            // DueDate to IssueDate. IssuedBy is a plain integer with no foreign key, so any value
            // is accepted.
            migrationBuilder.CreateTable(
                name: "lib_book_issue",
                columns: table => new
                {
                    IssueId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AccessionId = table.Column<int>(type: "integer", nullable: false),
                    MemberId = table.Column<int>(type: "integer", nullable: false),
                    IssueDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DueDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ReturnDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    IssuedBy = table.Column<int>(type: "integer", nullable: true),
                    Status = table.Column<string>(type: "character varying(30)", maxLength: 30, nullable: false),
                    Remarks = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    FineAmount = table.Column<decimal>(type: "numeric(18,2)", precision: 18, scale: 2, nullable: false),
                    TotalDaysOverdue = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lib_book_issue", x => x.IssueId);
                    // Restrict blocks deleting an accession row that any issue row references.
                    // Nothing here limits how many issue rows share one AccessionId.
                    table.ForeignKey(
                        name: "FK_lib_book_issue_lib_book_accession_AccessionId",
                        column: x => x.AccessionId,
                        principalTable: "lib_book_accession",
                        principalColumn: "AccessionId",
                        onDelete: ReferentialAction.Restrict);
                    // A member with issue rows cannot be deleted. MemberId is required, so every
                    // issue row names an existing member.
                    table.ForeignKey(
                        name: "FK_lib_book_issue_lib_member_MemberId",
                        column: x => x.MemberId,
                        principalTable: "lib_member",
                        principalColumn: "MemberId",
                        onDelete: ReferentialAction.Restrict);
                });

            // ReceivedBy is a plain integer with no foreign key. This table has its own required
            // ReturnDate, and no constraint keeps it equal to the nullable
            // lib_book_issue.ReturnDate of the referenced issue.
            migrationBuilder.CreateTable(
                name: "lib_book_return",
                columns: table => new
                {
                    ReturnId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    IssueId = table.Column<int>(type: "integer", nullable: false),
                    ReturnDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ConditionOnReturn = table.Column<string>(type: "character varying(30)", maxLength: 30, nullable: false),
                    ReceivedBy = table.Column<int>(type: "integer", nullable: true),
                    Remarks = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_lib_book_return", x => x.ReturnId);
                    // IssueId is required but not unique, so several return rows may reference one
                    // issue. Restrict stops an issue with return rows from being deleted.
                    table.ForeignKey(
                        name: "FK_lib_book_return_lib_book_issue_IssueId",
                        column: x => x.IssueId,
                        principalTable: "lib_book_issue",
                        principalColumn: "IssueId",
                        onDelete: ReferentialAction.Restrict);
                });

            // PostgreSQL does not index foreign-key columns by itself, so each index below sits on
            // a referencing column. The indexes speed joins from parent to child rows and the scan
            // that a Restrict check makes when a parent row is deleted. All nine indexes are
            // created after every table exists, and none is unique.
            migrationBuilder.CreateIndex(
                name: "IX_lib_book_accession_BookTitleId",
                table: "lib_book_accession",
                column: "BookTitleId");

            migrationBuilder.CreateIndex(
                name: "IX_lib_book_accession_LocationId",
                table: "lib_book_accession",
                column: "LocationId");

            // Only AuthorId gets an index from the CreateIndex calls here; BookTitleId on
            // lib_book_author is not indexed by them.
            migrationBuilder.CreateIndex(
                name: "IX_lib_book_author_AuthorId",
                table: "lib_book_author",
                column: "AuthorId");

            migrationBuilder.CreateIndex(
                name: "IX_lib_book_issue_AccessionId",
                table: "lib_book_issue",
                column: "AccessionId");

            migrationBuilder.CreateIndex(
                name: "IX_lib_book_issue_MemberId",
                table: "lib_book_issue",
                column: "MemberId");

            migrationBuilder.CreateIndex(
                name: "IX_lib_book_return_IssueId",
                table: "lib_book_return",
                column: "IssueId");

            migrationBuilder.CreateIndex(
                name: "IX_lib_book_title_CategoryId",
                table: "lib_book_title",
                column: "CategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_lib_book_title_PublisherId",
                table: "lib_book_title",
                column: "PublisherId");

            // StudentId is nullable. A PostgreSQL B-tree index still stores rows whose value is
            // null, so members with no student link are indexed too.
            migrationBuilder.CreateIndex(
                name: "IX_lib_member_StudentId",
                table: "lib_member",
                column: "StudentId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // lib_book_author goes first, before lib_author and lib_book_title. Whatever
            // constraints BuildBookAuthorTable placed on it are therefore gone before those tables
            // are dropped. Dropping a table also drops its indexes, which is why Down has no
            // DropIndex calls.
            migrationBuilder.DropTable(
                name: "lib_book_author");

            // lib_book_return must go before lib_book_issue. PostgreSQL refuses to drop a table
            // that another table's foreign key still references, unless CASCADE is used.
            migrationBuilder.DropTable(
                name: "lib_book_return");

            // lib_config has no keys in either direction, so it can be dropped at any point.
            migrationBuilder.DropTable(
                name: "lib_config");

            // lib_author is dropped only after lib_book_author, the one table created later that
            // could hold a key to it.
            migrationBuilder.DropTable(
                name: "lib_author");

            // lib_book_issue references both lib_book_accession and lib_member, so it must go
            // before either of them.
            migrationBuilder.DropTable(
                name: "lib_book_issue");

            // lib_book_accession is dropped after lib_book_issue and before lib_book_title and
            // lib_location, which it references.
            migrationBuilder.DropTable(
                name: "lib_book_accession");

            // Dropping lib_member removes its key to sch_student, but sch_student itself stays,
            // since this migration did not create it.
            migrationBuilder.DropTable(
                name: "lib_member");

            // lib_book_title can go once lib_book_accession and lib_book_author are gone, and it
            // must precede lib_category and lib_publisher.
            migrationBuilder.DropTable(
                name: "lib_book_title");

            // lib_location, lib_category and lib_publisher hold no foreign keys. Nothing
            // references them by this point, so they are dropped last.
            migrationBuilder.DropTable(
                name: "lib_location");

            migrationBuilder.DropTable(
                name: "lib_category");

            migrationBuilder.DropTable(
                name: "lib_publisher");
        }
    }
}
