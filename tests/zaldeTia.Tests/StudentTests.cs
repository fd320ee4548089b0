/*
 * Integration tests drive the student admission, edit, list and Excel import pages through an
 * admin-logged-in client, then check both the HTML and the database rows. Each test seeds its own
 * rows through TestData with a unique suffix, such as adm1 or imp1, so tests sharing the "app"
 * fixture don't see each other's data. Every form post carries the antiforgery token scraped from
 * its form page. Spreadsheets are built and read in memory with the Open XML SDK.
 */
using System.Net;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data.Tables.School;

namespace zaldeTia.Tests;

[Collection("app")]
public class StudentTests(TestApp app)
{
    /// <summary>
    /// The form page is fetched first because its hidden antiforgery token must be posted back. The
    /// regex expects the attributes in name, type, value order. formUrl and action can differ, so a
    /// token from one page can be posted to another action.
    /// </summary>
    private static async Task<HttpResponseMessage> PostFileAsync(HttpClient client, string formUrl, string action,
        Dictionary<string, string> fields, string fileField, byte[] file, string fileName)
    {
        var page = await client.GetPageAsync(formUrl);
        var content = new MultipartFormDataContent
        {
            { new StringContent(Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value), "__RequestVerificationToken" },
            { new ByteArrayContent(file), fileField, fileName }
        };
        foreach (var (k, v) in fields) content.Add(new StringContent(v), k);
        return await client.PostAsync(action, content);
    }

    /// <summary>
    /// Only the first sheet is read, and each cell's stored CellValue text is returned. For
    /// shared-string cells that text is the table index, not the string. Skipped cells are not
    /// padded, and a cell with no value becomes "".
    /// </summary>
    private static List<List<string>> ReadSheet(byte[] xlsx)
    {
        using var doc = SpreadsheetDocument.Open(new MemoryStream(xlsx), false);
        var wb = doc.WorkbookPart!;
        var part = (WorksheetPart)wb.GetPartById(wb.Workbook!.Sheets!.Elements<Sheet>().First().Id!);
        return part.Worksheet!.Descendants<Row>().Select(r => r.Elements<Cell>().Select(c => c.CellValue?.Text ?? "").ToList()).ToList();
    }

    [Fact]
    public async Task Create_AdmitsStudentWithPhoto_RefusesRegnNoInUse()
    {
        var existing = TestData.Student(app, "adm1");
        var yearId = TestData.Year(app);
        // The existing student's class section is reused, so the new admission needs no new class
        // or section.
        var csId = app.Db(db => db.SchStudentClasses.Single(c => c.StudentId == existing.StudentId).ClassSectionId);
        var client = await app.AdminAsync();
        var form = await client.GetPageAsync("/SchStudent/Create");
        // The class dropdown labels each option as "class - section".
        Assert.Contains("C-adm1 - S-adm1", form);

        var uploads = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/uploads/students");
        // Files in the upload folder are counted before and after each post to prove exactly one
        // photo was written. If the folder doesn't exist yet, the count starts at 0.
        var before = Directory.Exists(uploads) ? Directory.GetFiles(uploads).Length : 0;
        var fields = new Dictionary<string, string>
        {
            ["RegnNo"] = "N-adm1", ["StudentName"] = "New adm1", ["Gender"] = "Female", ["DateOfBirth"] = "2015-06-01",
            ["AcademicYearId"] = yearId.ToString(), ["ClassSectionId"] = csId.ToString()
        };
        // The three bytes are no real image, yet the .png name is accepted and creation redirects
        // to the list.
        var created = await PostFileAsync(client, "/SchStudent/Create", "/SchStudent/Create", fields, "Photo", [1, 2, 3], "me.png");
        Assert.Equal("/SchStudent", created.Headers.Location?.OriginalString);
        var map = app.Db(db => db.SchStudentClasses.Include(c => c.SchStudent).Single(c => c.SchStudent.RegnNo == "N-adm1"));
        // Comparing tuples checks four values in one assert, including that the new enrolment is
        // marked current.
        Assert.Equal(("New adm1", yearId, csId, true), (map.SchStudent.StudentName, map.AcademicYearId, map.ClassSectionId, map.IsCurrent));
        Assert.Equal(before + 1, Directory.GetFiles(uploads).Length);
        Assert.Contains("New adm1", await client.GetPageAsync("/SchStudent"));

        fields["RegnNo"] = "P-adm1";
        // After the .html upload is refused, the file count and the student table stay unchanged,
        // so the check runs before anything is saved.
        var page = await PostFileAsync(client, "/SchStudent/Create", "/SchStudent/Create", fields, "Photo", "<p>"u8.ToArray(), "me.html");
        Assert.Contains("Photo must be a .jpg, .jpeg, .png or .gif image.", await page.BodyAsync());
        Assert.Equal(before + 1, Directory.GetFiles(uploads).Length);
        Assert.False(app.Db(db => db.SchStudents.Any(s => s.RegnNo == "P-adm1")));

        fields["RegnNo"] = "R-adm1";
        // R-adm1 is already used by the seeded student, so this post must fail.
        var dup = await PostFileAsync(client, "/SchStudent/Create", "/SchStudent/Create", fields, "Photo", [1], "x.png");
        var dupPage = await dup.BodyAsync();
        Assert.Contains("Registration No 'R-adm1' already exists.", dupPage);
        // The redisplayed form must still fill the academic-year dropdown.
        Assert.Contains(">2026-27</option>", dupPage);
        // A count of 1 shows the duplicate was never inserted.
        Assert.Equal(1, app.Db(db => db.SchStudents.Count(s => s.RegnNo == "R-adm1")));
    }

    [Fact]
    public async Task Edit_ChangesFields_AndMovesToNewSectionInSameYear()
    {
        var student = TestData.Student(app, "ed1");
        var yearId = TestData.Year(app);
        // A second section is added to the same class so the student can move within the class.
        var (oldCs, newSectionId) = app.Db(db =>
        {
            var cs = db.SchStudentClasses.Include(c => c.SchClassSection).Single(c => c.StudentId == student.StudentId).SchClassSection;
            var other = new SchClassSection { ClassId = cs.ClassId, SchSection = new SchSection { SectionName = "S2-ed1", IsActive = true }, IsActive = true };
            db.SchClassSections.Add(other);
            db.SaveChanges();
            return (cs.ClassSectionId, other.SectionId);
        });
        var client = await app.AdminAsync();
        var url = $"/SchStudent/Edit/{student.StudentId}";
        var form = await client.GetPageAsync(url);
        Assert.Contains("value=\"R-ed1\"", form);
        Assert.Contains("S2-ed1", form);

        // The post sends the old ClassSectionId and the new SectionId. The controller must resolve
        // the class section from these two values.
        var saved = await client.PostFormAsync(url, url, new()
        {
            ["StudentId"] = student.StudentId.ToString(), ["ClassSectionId"] = oldCs.ToString(), ["RegnNo"] = "R-ed1",
            ["StudentName"] = "Renamed ed1", ["City"] = "Pune", ["IsActive"] = "true", ["SectionId"] = newSectionId.ToString()
        });
        Assert.Equal("/SchStudent", saved.Headers.Location?.OriginalString);
        var (s, maps) = app.Db(db => (db.SchStudents.Single(x => x.StudentId == student.StudentId),
            db.SchStudentClasses.Include(c => c.SchClassSection).Where(c => c.StudentId == student.StudentId).ToList()));
        Assert.Equal(("Renamed ed1", "Pune"), (s.StudentName, s.City));
        var current = maps.Single(m => m.IsCurrent);
        Assert.Equal((newSectionId, yearId), (current.SchClassSection.SectionId, current.AcademicYearId));
        // Two mappings exist after the move: the old one is kept, and only the new one is current.
        Assert.Equal(2, maps.Count);
        // The debit search's JSON reflects the new section, so the move shows up beyond the
        // student pages.
        Assert.Contains("\"sectionName\":\"S2-ed1\"", await client.GetPageAsync("/StudentDebit/SearchStudent?term=R-ed1"));
    }

    [Fact]
    public async Task StudentList_FiltersByYearClassSection_AndPages()
    {
        var first = TestData.Student(app, "lst1");
        var yearId = TestData.Year(app);
        var (classId, sectionId) = app.Db(db =>
        {
            var map = db.SchStudentClasses.Include(c => c.SchClassSection).Single(c => c.StudentId == first.StudentId);
            // The second student shares the first one's class section and year, so with pageSize=1
            // the filter matches two students on two pages.
            var second = new SchStudent { RegnNo = "R2-lst1", StudentName = "Zed lst1", IsActive = true, CreatedAt = DateTime.Now };
            second.SchStudentClasses.Add(new SchStudentClass { ClassSectionId = map.ClassSectionId, AcademicYearId = yearId, IsCurrent = true });
            db.SchStudents.Add(second);
            db.SaveChanges();
            return (map.SchClassSection.ClassId, map.SchClassSection.SectionId);
        });
        // The lst2 student sits in its own class section, so its absence shows the class/section
        // filter works.
        TestData.Student(app, "lst2");
        var client = await app.AdminAsync();

        var query = $"/SchStudentList?academicYearId={yearId}&classId={classId}&sectionId={sectionId}&pageSize=1";
        var page1 = await client.GetPageAsync(query);
        Assert.Contains("Student lst1", page1);
        Assert.DoesNotContain("Zed lst1", page1);
        Assert.DoesNotContain("Student lst2", page1);
        // Page links keep every filter, and "&" is HTML-encoded as "&amp;" in the markup.
        Assert.Contains($"classId={classId}&amp;sectionId={sectionId}&amp;pageSize=1&amp;page=2", page1);
        var page2 = await client.GetPageAsync(query + "&page=2");
        Assert.Contains("Zed lst1", page2);
        Assert.DoesNotContain("Student lst1", page2);
    }

    /// <summary>
    /// Each argument becomes one row, with every cell typed as an inline string. Cell references
    /// come from 'A' + column index, so row index 1 and column 2 give "C2"; this covers only
    /// columns A to Z. The document is disposed before ToArray so the package is fully written to
    /// the stream.
    /// </summary>
    private static byte[] Sheet(params string[][] rows)
    {
        var stream = new MemoryStream();
        using (var doc = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
        {
            var wb = doc.AddWorkbookPart();
            wb.Workbook = new Workbook();
            var ws = wb.AddNewPart<WorksheetPart>();
            var data = new SheetData();
            ws.Worksheet = new Worksheet(data);
            wb.Workbook.AppendChild(new Sheets()).Append(new Sheet { Id = wb.GetIdOfPart(ws), SheetId = 1, Name = "Students" });
            for (var r = 0; r < rows.Length; r++)
                data.Append(new Row(rows[r].Select((v, c) => new Cell
                    { CellReference = $"{(char)('A' + c)}{r + 1}", DataType = CellValues.String, CellValue = new CellValue(v) })));
        }
        return stream.ToArray();
    }

    [Fact]
    public async Task Import_PreviewsRows_ImportsValidOnes_GivesErrorSheet()
    {
        TestData.Student(app, "imp1");
        var client = await app.AdminAsync();

        var template = await client.GetAsync("/SchStudent/DownloadTemplate");
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", template.Content.Headers.ContentType?.MediaType);
        // Row 0 of the template holds something other than the header, so the header is row 1.
        Assert.Equal(["RegnNo", "StudentName", "Gender"], ReadSheet(await template.Content.ReadAsByteArrayAsync())[1].Take(3));

        // A post with no file redirects, and the error appears on the list page.
        var none = await client.PostFormAsync("/SchStudent/Import", "/SchStudent/Import", new());
        Assert.Equal("/SchStudent", none.Headers.Location?.OriginalString);
        Assert.Contains("Please select a valid Excel file.", await client.GetPageAsync("/SchStudent"));

        string[] header = ["RegnNo", "StudentName", "Gender", "Class", "Section", "AcademicYear", "FatherName", "FatherContact", "MotherName", "GuardianName", "Address01", "City", "Pincode", "DateOfBirth"];
        // Sheet rows 1 and 2 are a note and the header, so data rows start at 3. Row 3 is valid.
        // Row 4 has no name and reuses the seeded RegnNo. Row 5 repeats row 3's RegnNo. Row 6
        // names an unknown class and year.
        var file = Sheet(["NOTE:", "text"], header,
            ["I-imp1", "Imported imp1", "Male", "C-imp1", "S-imp1", "2026-27", "F", "9800", "M", "G", "Street 1", "Goa", "403001", "03/05/2019"],
            ["R-imp1", "", "Male", "C-imp1", "S-imp1", "2026-27", "F", "9800", "M", "G", "Street 1", "Goa", "403001"],
            ["I-imp1", "Again imp1", "Male", "C-imp1", "S-imp1", "2026-27", "F", "9800", "M", "G", "Street 1", "Goa", "403001"],
            ["X-imp1", "Nowhere imp1", "Male", "C-none", "S-imp1", "1999-00", "F", "9800", "M", "G", "Street 1", "Goa", "403001"]);
        var uploaded = await PostFileAsync(client, "/SchStudent/Import", "/SchStudent/Import", new(), "ExcelFile", file, "students.xlsx");
        var previewUrl = uploaded.Headers.Location!.OriginalString;
        Assert.StartsWith("/SchStudent/ImportPreview?batchId=", previewUrl);
        // The page is decoded so that encoded characters in the messages compare as plain text.
        var preview = WebUtility.HtmlDecode(await client.GetPageAsync(previewUrl));
        Assert.Contains("Imported imp1", preview);
        Assert.Contains("StudentName required, Duplicate RegnNo", preview);

        // The first download is discarded. The second must return the same rows, so downloading
        // leaves the batch's errors in place.
        await client.GetAsync("/SchStudent/DownloadImportErrors");
        var errors = await client.GetAsync("/SchStudent/DownloadImportErrors");
        // RowNo is the row's number in the uploaded sheet, and each row lists its errors joined by
        // ", ".
        Assert.Equal([["RowNo", "RegnNo", "Error"], ["4", "R-imp1", "StudentName required, Duplicate RegnNo"], ["5", "I-imp1", "Duplicate RegnNo"],
            ["6", "X-imp1", "Class-Section not found, AcademicYear not found"]],
            ReadSheet(await errors.Content.ReadAsByteArrayAsync()));

        // The batch id is taken from the preview query string after the single '='.
        var confirmed = await client.PostFormAsync(previewUrl, "/SchStudent/ConfirmImport", new() { ["batchId"] = previewUrl.Split('=')[1] });
        Assert.Equal("/SchStudent", confirmed.Headers.Location?.OriginalString);
        Assert.Contains("1 students imported successfully.", await client.GetPageAsync("/SchStudent"));
        var map = app.Db(db => db.SchStudentClasses.Include(c => c.SchClassSection.SchClass).Include(c => c.SchStudent)
            .Single(c => c.SchStudent.RegnNo == "I-imp1"));
        // "03/05/2019" must be read day-first as 3 May 2019.
        Assert.Equal(("Imported imp1", "C-imp1", true, new DateTime(2019, 5, 3)), (map.SchStudent.StudentName, map.SchClassSection.SchClass.ClassName, map.IsCurrent, map.SchStudent.DateOfBirth));
        // The count stays at 1 because confirming imports only the valid row, not the row that
        // reused R-imp1.
        Assert.Equal(1, app.Db(db => db.SchStudents.Count(s => s.RegnNo == "R-imp1")));
    }
}
