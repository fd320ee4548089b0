/*
 * Exercises library circulation over HTTP as an admin client: issuing and returning copies,
 * overdue fines, copy search and the registers. Setup writes a title, its copies and a member for
 * a new student straight into the database, Issue posts the issue form, and each test then checks
 * both the rendered HTML and the stored rows. Every name and number carries a per-test tag because
 * the database is shared.
 */
using System.Net;
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data.Tables.Library;

namespace zaldeTia.Tests;

/// <summary>
/// Tests in one xUnit collection share the TestApp fixture and its database and never run in
/// parallel with each other.
/// </summary>
[Collection("app")]
public class CirculationTests(TestApp app)
{
    private static readonly DateTime Today = DateTime.UtcNow.Date;

    /// <summary>A title "Title tag" (ISBN "ISBN-tag") with copies "A-tag-1".. of the given statuses, and a member "M-tag" for a new student.</summary>
    private (int Member, int[] Copies) Setup(string tag, int? limit = null, DateTime? validTo = null, params string[] statuses)
    {
        var student = TestData.Student(app, tag);
        return app.Db(db =>
        {
            var title = new LibBookTitle { Title = "Title " + tag, ISBN = "ISBN-" + tag, IsActive = true };
            // One copy per status in the order given: ("Available", "Lost") yields A-tag-1
            // Available and A-tag-2 Lost, and BookTitle saves the title along with them.
            var copies = statuses.Select((s, i) => new LibBookAccession { BookTitle = title, AccessionNumber = $"A-{tag}-{i + 1}", BarcodeValue = $"BC-{tag}-{i + 1}", Condition = "Good", Status = s, IsActive = true }).ToList();
            // A null limit or validTo is stored as null; the first test caps member ci1 at a limit
            // of 1.
            var member = new LibMember { MemberType = "Student", StudentId = student.StudentId, MemberNo = "M-" + tag, MemberName = "Student " + tag, JoinDate = Today, ValidTo = validTo, MaxIssueLimit = limit, Status = "Active", IsActive = true };
            db.LibBookAccessions.AddRange(copies);
            db.LibMembers.Add(member);
            db.SaveChanges();
            // Ids exist only after SaveChanges; Copies[i] is the copy made for statuses[i].
            return (member.MemberId, copies.Select(c => c.AccessionId).ToArray());
        });
    }

    /// <summary>
    /// An empty DueDate leaves the due date to the server, which the first test expects to be 14
    /// days after issue.
    /// </summary>
    private static Task<HttpResponseMessage> Issue(HttpClient client, int member, int copy, DateTime? issued = null, DateTime? due = null) =>
        client.PostFormAsync("/LibCirculation/Issue", "/LibCirculation/Issue", new()
        {
            ["MemberId"] = member.ToString(), ["AccessionId"] = copy.ToString(),
            ["IssueDate"] = (issued ?? Today).ToString("yyyy-MM-dd"), ["DueDate"] = due?.ToString("yyyy-MM-dd") ?? ""
        });

    /// <summary>
    /// Queries the database on every call, so it reflects what the server last saved.
    /// </summary>
    private string CopyStatus(int copy) => app.Db(db => db.LibBookAccessions.Single(a => a.AccessionId == copy).Status);

    [Fact]
    public async Task IssueAndReturn_ChangeCopyStatusAndRefuseUnavailableExpiredOrLimit()
    {
        var client = await app.AdminAsync();
        // Limit 1 and two available copies, so the second copy can test the limit.
        var (member, copies) = Setup("ci1", 1, null, "Available", "Available");
        var form = await client.GetPageAsync("/LibCirculation/Issue");
        Assert.Contains("M-ci1", form);
        Assert.Contains("A-ci1-1 - Title ci1", form);

        var issued = await Issue(client, member, copies[0]);
        Assert.Equal("/LibCirculation/Issue", issued.Headers.Location?.OriginalString);
        var loan = app.Db(db => db.LibBookIssues.AsNoTracking().Single(i => i.AccessionId == copies[0]));
        Assert.Equal(("Open", Today.AddDays(14)), (loan.Status, loan.DueDate));
        Assert.Equal("Issued", CopyStatus(copies[0]));
        Assert.Contains("A-ci1-1", await client.GetPageAsync("/LibCirculation/Issue"));

        var (other, _) = Setup("ci3");
        var again = await Issue(client, other, copies[0]);
        Assert.Contains("Issue failed: Copy is not available (Status: Issued).", await again.BodyAsync());
        // copies[1] is still available, so this refusal comes only from member ci1's limit of 1.
        var limit = await Issue(client, member, copies[1]);
        Assert.Contains("Issue failed: Issue limit reached (1).", await limit.BodyAsync());
        // Validity ended three days ago and there is no limit, so expiry is the only ground for
        // refusal.
        var (expired, _) = Setup("ci2", null, Today.AddDays(-3));
        var refused = await Issue(client, expired, copies[1]);
        Assert.Contains("Issue failed: Member validity has expired.", await refused.BodyAsync());
        // One loan across all three members: none of the refused attempts wrote a row.
        Assert.Equal(1, app.Db(db => db.LibBookIssues.Count(i => i.MemberId == member || i.MemberId == other || i.MemberId == expired)));

        Assert.Contains("A-ci1-1 - Title ci1", await client.GetPageAsync("/LibCirculation/Return"));
        var returned = await client.PostFormAsync("/LibCirculation/Return", "/LibCirculation/Return", new()
        {
            ["IssueId"] = loan.IssueId.ToString(), ["ReturnDate"] = Today.ToString("yyyy-MM-dd"), ["ConditionOnReturn"] = "Good"
        });
        Assert.Equal("/LibCirculation/Return", returned.Headers.Location?.OriginalString);
        loan = app.Db(db => db.LibBookIssues.AsNoTracking().Single(i => i.IssueId == loan.IssueId));
        Assert.Equal(("Returned", Today), (loan.Status, loan.ReturnDate));
        // A separate return record is written besides the loan update.
        Assert.True(app.Db(db => db.LibBookReturns.Any(r => r.IssueId == loan.IssueId)));
        Assert.Equal("Available", CopyStatus(copies[0]));
        // The return page lists only open loans, so the returned copy drops out.
        Assert.DoesNotContain("A-ci1-1", await client.GetPageAsync("/LibCirculation/Return"));

        var home = await client.GetPageAsync("/LibraryHome");
        Assert.Contains("<td>Return</td><td>M-ci1</td><td>A-ci1-1</td>", home);
        Assert.Contains("<td>Issue</td><td>M-ci1</td><td>A-ci1-1</td>", home);
        Assert.Contains("Book Renewal", await client.GetPageAsync("/LibCirculation/Renewal"));
    }

    [Fact]
    public async Task OverdueLoan_ShowsInOverdueListFinePageAndReport()
    {
        var client = await app.AdminAsync();
        // Reads the configured per-day fine, adding 2 only when the key is missing, so the
        // expectations follow the shared database's rate.
        var rate = app.Db(db =>
        {
            var row = db.LibConfigs.FirstOrDefault(c => c.ConfigKey == "LIB_FINE_PER_DAY");
            if (row == null) db.LibConfigs.Add(row = new LibConfig { ConfigKey = "LIB_FINE_PER_DAY", ConfigValue = "2", ConfigGroup = "Fine", IsActive = true });
            db.SaveChanges();
            return decimal.Parse(row.ConfigValue!);
        });
        var (member, copies) = Setup("co1", null, null, "Available");
        // Issued 20 days ago and due 5 days ago: 5 days overdue, so at a rate of 2 the fine shows
        // 10.00.
        var issued = await Issue(client, member, copies[0], Today.AddDays(-20), Today.AddDays(-5));
        Assert.Equal(HttpStatusCode.Redirect, issued.StatusCode);

        var overdue = await client.GetPageAsync("/LibOverdue");
        Assert.Contains($"<td>A-co1-1</td><td>Title co1</td><td>{Today.AddDays(-20):dd-MM-yyyy}</td><td>{Today.AddDays(-5):dd-MM-yyyy}</td><td class=\"num\">5</td><td class=\"num\">{5 * rate:0.00}</td>", overdue);

        var fine = await client.GetPageAsync("/LibFine");
        Assert.Contains($"<strong>{rate:0.00}</strong>", fine);
        Assert.Contains("<td>Student co1</td><td>Student</td><td>M-co1</td>", fine);

        var report = await client.GetPageAsync("/LibReport/Overdue");
        Assert.Contains("<td>A-co1-1</td><td>Title co1</td><td>Student co1</td>", report);
        Assert.Contains($"{Today.AddDays(-5):dd-MM-yyyy}</td><td class=\"num\">5</td>", report);

        app.Db(db => db.LibBookIssues.Where(i => i.MemberId == member).ExecuteUpdate(u => u.SetProperty(i => i.FineAmount, 7.5m)));
        // Expected home figures span every non-deleted fined issue in the shared database, since
        // the page totals all of them.
        var (fines, dues) = app.Db(db => (db.LibBookIssues.Count(i => i.FineAmount > 0 && !i.IsDeleted), db.LibBookIssues.Where(i => i.FineAmount > 0 && !i.IsDeleted).Sum(i => i.FineAmount)));
        var home = await client.GetPageAsync("/LibraryHome");
        Assert.Contains($"<strong>{fines}</strong><span>Fines collected</span>", home);
        Assert.Contains($"<strong>{dues:N2}</strong><span>Dues</span>", home);
    }

    [Fact]
    public async Task Search_FindsCopiesByNumberBarcodeTitleIsbnAndStatus()
    {
        var client = await app.AdminAsync();
        // Copy 2 is Lost; each of the four queries must find it by accession number, barcode,
        // title or ISBN.
        Setup("cs1", null, null, "Available", "Lost");
        foreach (var q in new[] { "A-cs1-2", "BC-cs1-2", "Title cs1", "ISBN-cs1" })
            Assert.Contains("<td>A-cs1-2</td>", await client.GetPageAsync("/LibSearch?q=" + q));
        var lost = await client.GetPageAsync("/LibSearch?q=cs1&status=Lost");
        Assert.Contains("<td>A-cs1-2</td>", lost);
        Assert.DoesNotContain("<td>A-cs1-1</td>", lost);
        // An empty query lists no copies rather than all of them.
        var empty = await client.GetPageAsync("/LibSearch?q=");
        Assert.Contains("No copies to show.", empty);
        Assert.DoesNotContain("<td>A-cs1-1</td>", empty);
    }

    [Fact]
    public async Task Registers_FilterByStatusAndMemberHistoryListsLoans()
    {
        var client = await app.AdminAsync();
        // Copy 1 is issued below; copy 2 stays Damaged for the status filter.
        var (member, copies) = Setup("cr1", null, null, "Available", "Damaged");
        await Issue(client, member, copies[0]);

        var damaged = await client.GetPageAsync("/LibReport/AccessionRegister?status=Damaged");
        Assert.Contains("<td>A-cr1-2</td><td>Title cr1</td>", damaged);
        Assert.DoesNotContain("<td>A-cr1-1</td>", damaged);
        Assert.Contains("<td>A-cr1-1</td>", await client.GetPageAsync("/LibReport/AccessionRegister"));

        Assert.Contains("<td>Student cr1</td><td>Title cr1</td><td>Open</td>", await client.GetPageAsync("/LibReport/IssueRegister?status=Open"));
        // The loan is still open, so the Returned filter excludes it.
        Assert.DoesNotContain("Title cr1", await client.GetPageAsync("/LibReport/IssueRegister?status=Returned"));

        Assert.Contains($"<option value=\"{member}\">Student cr1 M-cr1</option>", await client.GetPageAsync("/LibReport/MemberHistory"));
        var history = await client.GetPageAsync($"/LibReport/MemberHistory?memberId={member}");
        // History row: issue date, due date 14 days on, empty return date, title, status.
        Assert.Contains($"<td>{Today:dd-MM-yyyy}</td><td>{Today.AddDays(14):dd-MM-yyyy}</td><td></td><td>Title cr1</td><td>Open</td>", history);
    }
}
