/*
 * Drives fee collection through the web pages as admin. A fee template of 1000 and 500 is applied
 * to a fresh student as one 1,500.00 debit, and part, full, advance and deleted payments are then
 * checked in the database and on the collection, ledger, summary and outstanding pages.
 * FeeTemplate builds the template in the database, Debited applies it over HTTP and returns the
 * debit's ledger id, and Pay posts a payment against that id. Each test uses its own tag because
 * the app and database are shared.
 */
using System.Net;
using System.Text.RegularExpressions;
using zaldeTia.Data.Tables.Core;
using zaldeTia.Data.Tables.School;

namespace zaldeTia.Tests;

[Collection("app")]
public class CollectionTests(TestApp app)
{
    private const string Form = "/SchFeeCollection/Index";

    /// <summary>A fee template "T-tag" of 1000 + 500 for the class "C-tag".</summary>
    private int FeeTemplate(string tag) => app.Db(db =>
    {
        // Single throws unless exactly one class is named C-tag; every caller first calls
        // TestData.Student with the same tag.
        var classId = db.SchClasses.Single(c => c.ClassName == "C-" + tag).ClassId;
        var template = new SchFeeTemplate { AcademicYearId = TestData.Year(app), ClassId = classId, TemplateName = "T-" + tag, IsActive = true, CreatedAt = DateTime.Now };
        db.SchFeeTemplates.Add(template);
        // Saved first so FeeTemplateId holds the generated key before the fee structures reference
        // it.
        db.SaveChanges();
        // Each structure gets a new fee head through its navigation, named with the tag: Tuition
        // 1000 plus Bus 500.
        foreach (var (head, amount) in new[] { ("Tuition " + tag, 1000m), ("Bus " + tag, 500m) })
            db.SchFeeStructures.Add(new SchFeeStructure { SchFeeHead = new SchFeeHead { FeeHeadName = head, IsActive = true }, TemplateId = template.FeeTemplateId, Amount = amount, IsActive = true, CreatedAt = DateTime.Now });
        db.SaveChanges();
        return template.FeeTemplateId;
    });

    /// <summary>A student of its own with a fee template of 1000 + 500, debited through StudentDebit/Apply.</summary>
    private async Task<(HttpClient client, SchStudent student, long debitId)> Debited(string tag)
    {
        var client = await app.AdminAsync();
        var student = TestData.Student(app, tag);
        var templateId = FeeTemplate(tag);
        var apply = await client.PostFormAsync(Form, "/StudentDebit/Apply",
            new() { ["StudentId"] = student.StudentId.ToString(), ["TemplateId"] = templateId.ToString() });
        Assert.Equal(HttpStatusCode.Redirect, apply.StatusCode);
        // The template's two amounts arrive as a single 1,500.00 debit row; Single fails the test
        // if the apply wrote none or several.
        var debitId = app.Db(db => db.SchStudentLedgers.Single(l => l.StudentId == student.StudentId && l.DebitAmount == 1500m).StudentLedgerId);
        return (client, student, debitId);
    }

    private static Task<HttpResponseMessage> Pay(HttpClient client, string action, long debitId, decimal amount, string? date = null)
    {
        var fields = new Dictionary<string, string> { ["LedgerId"] = debitId.ToString(), ["Amount"] = amount.ToString(), ["PaymentMode"] = "UPI" };
        if (date != null) fields["ReceiptDate"] = date;
        // For "Receipt" the first URL is the PayPartial page while the post goes to
        // /SchFeeCollection/Receipt; other actions use their own page. ReceiptDate is sent only
        // when given.
        return client.PostFormAsync($"/SchFeeCollection/{(action == "Receipt" ? "PayPartial" : action)}?ledgerId={debitId}", "/SchFeeCollection/" + action, fields);
    }

    [Fact]
    public async Task FeeCollection_PaysPartThenFullWithNumberedReceiptsAndPrints()
    {
        var (client, student, debitId) = await Debited("fc1");
        var search = await client.GetAsync("/SchFeeCollection/Index?search=R-fc1");
        // A search by registration number redirects to that student's collection page.
        Assert.Equal($"/SchFeeCollection?studentId={student.StudentId}", search.Headers.Location?.OriginalString);

        var tooMuch = await Pay(client, "PayPartial", debitId, 2000m);
        // Amounts above the 1500.00 still due are refused, with the allowed range in the message.
        Assert.Contains("Amount must be between 0 and 1500.00", await tooMuch.BodyAsync());
        Assert.Equal(HttpStatusCode.Redirect, (await Pay(client, "PayPartial", debitId, 500m, "2026-05-11")).StatusCode);
        // The Receipt action also takes a part payment, leaving 1500 - 500 - 300 = 700 due.
        Assert.Equal(HttpStatusCode.Redirect, (await Pay(client, "Receipt", debitId, 300m, "2026-05-11")).StatusCode);

        var full = await client.GetPageAsync($"/SchFeeCollection/PayFull?ledgerId={debitId}");
        // Pay Full pre-fills the remaining 700.00 in a read-only Amount field, with the attributes
        // in either order.
        Assert.Matches("name=\"Amount\"[^>]*value=\"700.00\"|value=\"700.00\"[^>]*name=\"Amount\"", full);
        Assert.Contains("readonly", full);
        Assert.Contains("Invalid receipt amount.", await (await Pay(client, "PayFull", debitId, 600m)).BodyAsync());
        Assert.Equal(HttpStatusCode.Redirect, (await Pay(client, "PayFull", debitId, 700m)).StatusCode);

        // Credits point back to the debit through RefStudentLedgerId; id order is posting order.
        var credits = app.Db(db => db.SchStudentLedgers.Where(l => l.RefStudentLedgerId == debitId).OrderBy(l => l.StudentLedgerId)
            .Select(l => new { l.StudentLedgerId, l.CreditAmount, l.ReferenceNo, l.SchReceipt!.ReceiptNo, l.SchReceipt.PaymentMode }).ToList());
        Assert.Equal([500m, 300m, 700m], credits.Select(c => c.CreditAmount));
        // Receipt numbers look like RCPT/dddd/dddd and double as the ledger reference; the payment
        // mode is stored on the receipt.
        Assert.All(credits, c => { Assert.Matches(@"^RCPT/\d{4}/\d{4}$", c.ReceiptNo); Assert.Equal(c.ReceiptNo, c.ReferenceNo); Assert.Equal("UPI", c.PaymentMode); });
        var seq = credits.Select(c => int.Parse(c.ReceiptNo[^4..])).ToList();
        // The last four digits go up by one per receipt, e.g. 0041, 0042, 0043; tests in the
        // collection never run concurrently, so no other receipts interleave.
        Assert.Equal([seq[0], seq[0] + 1, seq[0] + 2], seq);

        var page = await client.GetPageAsync($"/SchFeeCollection/Index?studentId={student.StudentId}");
        Assert.Contains("C-fc1", page);
        Assert.Contains(credits[2].ReceiptNo, page);
        Assert.DoesNotContain("PayFull?ledgerId=", page);

        var print = $"/SchFeeCollection/PrintReceipt?ledgerId={credits[0].StudentLedgerId}";
        // Printing needs a company row: with none, the page shows a message, so one is added at
        // that point; the first company by id is expected afterwards.
        if (!app.Db(db => db.CoreCompanies.Any()))
        {
            Assert.Contains("Company master not configured.", await (await client.GetAsync(print)).BodyAsync());
            app.Db(db => { db.CoreCompanies.Add(new CoreCompany { CompanyName = "Test School", City = "Pune" }); return db.SaveChanges(); });
        }
        var receipt = await client.GetPageAsync(print);
        var company = app.Db(db => db.CoreCompanies.OrderBy(c => c.CompanyId).First().CompanyName);
        // Expected texts are HTML-encoded before comparing because the view output is encoded; the
        // first receipt shows its 500.00 payment.
        foreach (var text in new[] { company!, credits[0].ReceiptNo, "Student fc1", "C-fc1", "Tuition fc1", "1,000.00", "Bus fc1", "UPI", "500.00" })
            Assert.Contains(WebUtility.HtmlEncode(text), receipt);
    }

    [Fact]
    public async Task FeeCollection_AdvanceIsRefusedAndDeleteSoftDeletes()
    {
        var (client, student, debitId) = await Debited("fc2");
        var fresh = TestData.Student(app, "fc2b");
        // Posting an advance is refused with 400 Bad Request, here for a student with no debits at
        // all.
        var advance = await client.PostFormAsync($"/SchFeeCollection/Advance?studentId={fresh.StudentId}", "/SchFeeCollection/Advance",
            new() { ["StudentId"] = fresh.StudentId.ToString(), ["Amount"] = "100" });
        Assert.Equal(HttpStatusCode.BadRequest, advance.StatusCode);
        Assert.Contains("Advance receipt is disabled", await advance.BodyAsync());

        var deleted = await client.PostFormAsync(Form, "/SchFeeCollection/DeleteLedger", new() { ["ledgerId"] = debitId.ToString() });
        // Delete answers with JSON and only flags the row IsDeleted; the row stays in the table.
        Assert.Contains("\"success\":true", await deleted.BodyAsync());
        Assert.True(app.Db(db => db.SchStudentLedgers.Single(l => l.StudentLedgerId == debitId).IsDeleted));
        Assert.DoesNotContain("1,500.00", await client.GetPageAsync($"/SchFeeCollection/Index?studentId={student.StudentId}"));
    }

    [Fact]
    public async Task StudentLedger_ListsBalanceAndRows()
    {
        var (client, student, debitId) = await Debited("sl1");
        // sl2 gets no debit; the search for it below shows that a zero-balance student is not
        // listed.
        TestData.Student(app, "sl2");
        var list = await client.GetPageAsync("/SchStudentLedger/Index?search=R-sl1");
        Assert.Contains("Student sl1", list);
        Assert.Contains("1,500.00", list);
        Assert.DoesNotContain("Student sl2", await client.GetPageAsync("/SchStudentLedger/Index?search=R-sl2"));

        await Pay(client, "PayPartial", debitId, 400m);

        var ledger = await client.GetPageAsync($"/SchStudentLedger/Ledger?studentId={student.StudentId}");
        // Balance after the 400.00 part payment: 1500 - 400 = 1,100.00.
        foreach (var text in new[] { "C-sl1", "Fee applied from template", "Partial Fee Receipt", "400.00", "1,100.00" })
            Assert.Contains(text, ledger);
    }

    [Fact]
    public async Task StudentLedger_ListBalanceFollowsClassApplyPaymentsAndDelete()
    {
        var client = await app.AdminAsync();
        var student = TestData.Student(app, "sl3");
        var templateId = FeeTemplate("sl3");
        var classId = app.Db(db => db.SchClasses.Single(c => c.ClassName == "C-sl3").ClassId);
        // Applies the template to the whole class; Single below shows the student received exactly
        // one ledger row.
        await client.PostFormAsync("/SchFeeTemplateApply", "/SchFeeTemplateApply/Apply",
            new() { ["ClassId"] = $"{classId}", ["TemplateId"] = $"{templateId}" });
        var debitId = app.Db(db => db.SchStudentLedgers.Single(l => l.StudentId == student.StudentId).StudentLedgerId);
        Task<string> List() => client.GetPageAsync("/SchStudentLedger/Index?search=R-sl3");

        await Pay(client, "PayPartial", debitId, 400m);
        Assert.Contains("1,100.00", await List());
        await Pay(client, "PayFull", debitId, 1100m);
        // Once fully paid, the student leaves the list, as with a student never debited.
        Assert.DoesNotContain("Student sl3", await List());
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/SchFeeCollection/Advance?studentId={student.StudentId}")).StatusCode);

        var partId = app.Db(db => db.SchStudentLedgers.Single(l => l.RefStudentLedgerId == debitId && l.CreditAmount == 400m).StudentLedgerId);
        await client.PostFormAsync(Form, "/SchFeeCollection/DeleteLedger", new() { ["ledgerId"] = $"{partId}" });
        // Deleting the 400.00 receipt puts that amount back on the balance: the list shows 400.00
        // and Pay Full offers exactly 400.00.
        Assert.Contains("400.00", await List());
        Assert.Contains(@"value=""400.00""", await client.GetPageAsync($"/SchFeeCollection/PayFull?ledgerId={debitId}"));
        await Pay(client, "PayFull", debitId, 400m);
        Assert.DoesNotContain("Student sl3", await List());
    }

    [Fact]
    public async Task CollectionSummary_ShowsMonthDayAndReceipts()
    {
        var (client, _, debitId) = await Debited("cs1");
        // Two payments on one fixed date, 200 + 250, give month, day and receipt-list totals of 2
        // receipts and 450.00.
        await Pay(client, "PayPartial", debitId, 200m, "2026-06-03");
        await Pay(client, "PayPartial", debitId, 250m, "2026-06-03");
        var yearId = TestData.Year(app);

        var index = await client.GetPageAsync("/SchCollectionSummary");
        Assert.Matches(@"June 2026</a></td><td class=""num"">2</td><td class=""num"">450.00<", index);
        var days = await client.GetPageAsync($"/SchCollectionSummary/DaySummary?academicYearId={yearId}&year=2026&month=6");
        Assert.Matches(@"03 Jun 2026</a></td><td class=""num"">2</td><td class=""num"">450.00<", days);
        var receipts = await client.GetPageAsync($"/SchCollectionSummary/ReceiptList?academicYearId={yearId}&date=2026-06-03");
        var numbers = app.Db(db => db.SchStudentLedgers.Where(l => l.RefStudentLedgerId == debitId).Select(l => l.ReferenceNo!).ToList());
        foreach (var text in numbers.Concat(["R-cs1", "Student cs1", "T-cs1", "UPI", "450.00"]))
            Assert.Contains(text, receipts);
        Assert.Contains("OK", await client.GetPageAsync("/SchCollectionSummary/Ping"));
    }

    [Fact]
    public async Task Outstanding_ListsSectionTotalsAndExportsPdf()
    {
        var (client, student, debitId) = await Debited("os1");
        // 1500 debited and 500 paid leaves 1,000.00 outstanding, listed under section S-os1.
        await Pay(client, "PayPartial", debitId, 500m);
        var classId = app.Db(db => db.SchClasses.Single(c => c.ClassName == "C-os1").ClassId);

        var page = await client.GetPageAsync($"/StudentOutstandingClassWithSection?classId={classId}");
        foreach (var text in new[] { "S-os1", "R-os1", "Student os1", "1,000.00" })
            Assert.Contains(text, page);

        var pdf = await client.GetAsync($"/StudentOutstandingClassWithSection/ExportPdf?classId={classId}");
        Assert.Equal("application/pdf", pdf.Content.Headers.ContentType?.MediaType);
        // A PDF file starts with the bytes %PDF, read here as ASCII.
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(await pdf.Content.ReadAsByteArrayAsync())[..4]);
    }
}
