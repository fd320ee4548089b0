/*
 * Runs the library administration pages end to end: the simple name masters, book titles and their
 * copies, accession numbering, student membership, config keys and the purchase pages. Each test
 * seeds what it needs through app.Db under a random tag, posts forms with an admin client, then
 * checks redirects, page text and stored rows. Lookups of master rows skip rows flagged IsDeleted,
 * so a deleted name never matches.
 */
using System.Net;
using zaldeTia.Data.Tables.Library;

namespace zaldeTia.Tests;

[Collection("app")]
public class LibraryMasterTests(TestApp app)
{
    /// <summary>
    /// Eight hex characters of a new GUID, used bare both inside names and as a search term.
    /// </summary>
    private static string Tag() => Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// One run per master. Location passes null because no duplicate message is checked for it, so
    /// its second create is skipped.
    /// </summary>
    [Theory]
    [InlineData("LibAuthor", "Author", "Author already exists.")]
    [InlineData("LibCategory", "Category", "Category already exists.")]
    [InlineData("LibPublisher", "Publisher", "Publisher already exists.")]
    [InlineData("LibLocation", "Location", null)]
    public async Task Master_CreatesEditsAndSoftDeletes(string ctl, string kind, string? duplicate)
    {
        var client = await app.AdminAsync();
        var name = $"{kind} {Tag()}";
        // Each master's name field is its kind plus "Name", for example "AuthorName". Each post
        // gets its own copy of the dictionary.
        var form = new Dictionary<string, string> { [kind + "Name"] = name };
        var created = await client.PostFormAsync($"/{ctl}/Create", $"/{ctl}/Create", new(form));
        Assert.Equal($"/{ctl}", created.Headers.Location?.OriginalString);
        if (duplicate != null)
            Assert.Contains(duplicate, await (await client.PostFormAsync($"/{ctl}/Create", $"/{ctl}/Create", new(form))).BodyAsync());
        Assert.Contains(name, await client.GetPageAsync($"/{ctl}?search={Uri.EscapeDataString(name)}"));

        // Finds the row with that name that is not flagged IsDeleted, in the table that matches
        // the kind; Location is the fallback arm.
        int Id(string n) => app.Db(db => kind switch
        {
            "Author" => db.LibAuthors.Single(x => x.AuthorName == n && !x.IsDeleted).AuthorId,
            "Category" => db.LibCategories.Single(x => x.CategoryName == n && !x.IsDeleted).CategoryId,
            "Publisher" => db.LibPublishers.Single(x => x.PublisherName == n && !x.IsDeleted).PublisherId,
            _ => db.LibLocations.Single(x => x.LocationName == n && !x.IsDeleted).LocationId,
        });
        var id = Id(name);
        var renamed = name + " ed";
        var edited = await client.PostFormAsync($"/{ctl}/Edit/{id}", $"/{ctl}/Edit/{id}",
            new() { [kind + "Id"] = id.ToString(), [kind + "Name"] = renamed, ["IsActive"] = "true" });
        Assert.Equal($"/{ctl}", edited.Headers.Location?.OriginalString);
        // The renamed row keeps its id, which shows the edit updated the row in place.
        Assert.Equal(id, Id(renamed));

        var deleted = await client.PostFormAsync($"/{ctl}", $"/{ctl}/Delete/{id}", new());
        Assert.Equal(HttpStatusCode.Redirect, deleted.StatusCode);
        // The search uses the original name, which is a prefix of the renamed one; after the
        // delete it no longer finds the row.
        Assert.DoesNotContain(renamed, await client.GetPageAsync($"/{ctl}?search={Uri.EscapeDataString(name)}"));
    }

    [Fact]
    public async Task BookTitle_ListsCopiesAndRefusesDeleteWithCopies()
    {
        var client = await app.AdminAsync();
        var tag = Tag();
        // Seeds a category and a publisher to pick from. AddRange on the context itself routes
        // each entity to its own table.
        var (catId, pubId) = app.Db(db =>
        {
            var c = new LibCategory { CategoryName = "Cat " + tag, IsActive = true };
            var p = new LibPublisher { PublisherName = "Pub " + tag, IsActive = true };
            db.AddRange(c, p);
            db.SaveChanges();
            return (c.CategoryId, p.PublisherId);
        });
        Assert.Contains("Pub " + tag, await client.GetPageAsync("/LibBookTitle/Create"));
        var created = await client.PostFormAsync("/LibBookTitle/Create", "/LibBookTitle/Create",
            new() { ["Title"] = "Book " + tag, ["ISBN"] = "I" + tag, ["CategoryId"] = catId.ToString(), ["PublisherId"] = pubId.ToString() });
        Assert.Equal("/LibBookTitle", created.Headers.Location?.OriginalString);
        var id = app.Db(db =>
        {
            var t = db.LibBookTitles.Single(x => x.Title == "Book " + tag);
            db.LibBookAccessions.AddRange(
                new LibBookAccession { BookTitleId = t.BookTitleId, AccessionNumber = "A1-" + tag, Condition = "Good", Status = "Available", IsActive = true },
                new LibBookAccession { BookTitleId = t.BookTitleId, AccessionNumber = "A2-" + tag, Condition = "Good", Status = "Open", IsActive = true });
            db.SaveChanges();
            return t.BookTitleId;
        });

        var list = await client.GetPageAsync($"/LibBookTitle?search={tag}&categoryId={catId}");
        Assert.Contains("Pub " + tag, list);
        // The list's two number cells read 2 and then 1 for the two seeded copies, only one of
        // which is Available.
        Assert.Contains("<td class=\"num\">2</td><td class=\"num\">1</td>", list);

        var edited = await client.PostFormAsync($"/LibBookTitle/Edit/{id}", $"/LibBookTitle/Edit/{id}",
            new() { ["BookTitleId"] = id.ToString(), ["Title"] = "Renamed " + tag, ["CategoryId"] = catId.ToString(), ["IsActive"] = "true" });
        Assert.Equal("/LibBookTitle", edited.Headers.Location?.OriginalString);
        Assert.Equal("Renamed " + tag, app.Db(db => db.LibBookTitles.Find(id)!.Title));

        // Delete is refused while copies exist, and the message shows on the list page.
        await client.PostFormAsync("/LibBookTitle", $"/LibBookTitle/Delete/{id}", new());
        Assert.Contains("Cannot delete title with existing copies.", await client.GetPageAsync("/LibBookTitle"));
        // Marking every copy deleted lets the next delete go through and take the title off the
        // list.
        app.Db(db => { foreach (var a in db.LibBookAccessions.Where(a => a.BookTitleId == id)) a.IsDeleted = true; return db.SaveChanges(); });
        await client.PostFormAsync("/LibBookTitle", $"/LibBookTitle/Delete/{id}", new());
        Assert.DoesNotContain("Renamed " + tag, await client.GetPageAsync($"/LibBookTitle?search={tag}"));
    }

    [Fact]
    public async Task Accession_AddsNumberedCopiesFromTheSequence()
    {
        var client = await app.AdminAsync();
        var tag = Tag();
        var id = app.Db(db =>
        {
            var t = new LibBookTitle { Title = "Acc " + tag, IsActive = true };
            db.LibBookTitles.Add(t);
            db.SaveChanges();
            return t.BookTitleId;
        });
        // The title search answers with JSON whose ids include the new title.
        Assert.Contains($"\"id\":{id}", await client.GetPageAsync($"/LibBookAccession/SearchTitles?q=Acc%20{tag}"));

        // A title id of 0 is rejected and the form is shown again.
        var none = await client.PostFormAsync("/LibBookAccession/Create", "/LibBookAccession/Create", new() { ["BookTitleId"] = "0", ["NumberOfCopies"] = "1" });
        Assert.Contains("Select a valid book title.", await none.BodyAsync());

        var created = await client.PostFormAsync($"/LibBookAccession/Create?bookTitleId={id}", "/LibBookAccession/Create",
            new() { ["BookTitleId"] = id.ToString(), ["NumberOfCopies"] = "3", ["AcquisitionDate"] = "2026-05-01" });
        Assert.Equal($"/LibBookAccession?bookTitleId={id}", created.Headers.Location?.OriginalString);

        // Accession.Seq holds the last number issued, so the three new copies take the numbers
        // seq-2 to seq in insert order.
        var (copies, seq) = app.Db(db => (
            db.LibBookAccessions.Where(a => a.BookTitleId == id).OrderBy(a => a.AccessionId).ToList(),
            int.Parse(db.LibConfigs.Single(c => c.ConfigKey == "Accession.Seq").ConfigValue!)));
        // Each number is ACC-, the current year and six zero-padded digits. With seq at 45, the
        // copies would run from ACC-<year>-000043 to ACC-<year>-000045.
        var expected = Enumerable.Range(seq - 2, 3).Select(n => $"ACC-{DateTime.Now.Year}-{n:000000}");
        Assert.Equal(expected, copies.Select(c => c.AccessionNumber));
        // New copies default to Available status and Good condition.
        Assert.All(copies, c => Assert.Equal(("Available", "Good"), (c.Status, c.Condition)));
        var page = await client.GetPageAsync($"/LibBookAccession?bookTitleId={id}");
        Assert.All(expected, n => Assert.Contains(n, page));
    }

    [Fact]
    public async Task Member_RegistersStudentOnce()
    {
        var client = await app.AdminAsync();
        var tag = Tag();
        var student = TestData.Student(app, tag);
        Assert.Contains($"\"id\":{student.StudentId}", await client.GetPageAsync($"/LibMember/SearchStudents?q=R-{tag}"));

        var form = new Dictionary<string, string> { ["StudentId"] = student.StudentId.ToString(), ["JoinDate"] = "2026-06-01" };
        var created = await client.PostFormAsync("/LibMember/Create", "/LibMember/Create", new(form));
        Assert.Equal("/LibMember", created.Headers.Location?.OriginalString);
        // The member number is STU- followed by the student id padded to six digits; id 42 would
        // give STU-000042.
        var memberNo = $"STU-{student.StudentId:000000}";
        var member = app.Db(db => db.LibMembers.Single(m => m.MemberNo == memberNo));
        Assert.Equal(("Active", "Student " + tag), (member.Status, member.MemberName));
        Assert.Contains(memberNo, await client.GetPageAsync($"/LibMember?search=R-{tag}"));

        // Registering the same student again is refused, and no second member row appears.
        var again = await client.PostFormAsync("/LibMember/Create", "/LibMember/Create", new(form));
        Assert.Contains("An active library membership already exists for this student.", await again.BodyAsync());
        Assert.Equal(1, app.Db(db => db.LibMembers.Count(m => m.StudentId == student.StudentId)));
    }

    [Fact]
    public async Task Config_AddsKeysAndSavesValues()
    {
        var client = await app.AdminAsync();
        var key = "Test9." + Tag();
        var add = new Dictionary<string, string> { ["configKey"] = key, ["configValue"] = "a", ["configGroup"] = "Test" };
        await client.PostFormAsync("/LibConfig", "/LibConfig/Add", new(add));
        Assert.Contains(key, await client.GetPageAsync("/LibConfig"));
        // A second add with the same key is refused, and the message shows on the config page.
        await client.PostFormAsync("/LibConfig", "/LibConfig/Add", new(add));
        Assert.Contains("Config key already exists.", await client.GetPageAsync("/LibConfig"));
        // A key made only of spaces counts as missing.
        await client.PostFormAsync("/LibConfig", "/LibConfig/Add", new() { ["configKey"] = " " });
        Assert.Contains("Config key is required.", await client.GetPageAsync("/LibConfig"));

        var id = app.Db(db => db.LibConfigs.Single(c => c.ConfigKey == key).ConfigId);
        // Save changes the value of an existing row, found by its id.
        var saved = await client.PostFormAsync("/LibConfig", "/LibConfig/Save", new() { ["configId"] = id.ToString(), ["configValue"] = "b" });
        Assert.Equal("/LibConfig", saved.Headers.Location?.OriginalString);
        Assert.Equal("b", app.Db(db => db.LibConfigs.Single(c => c.ConfigId == id).ConfigValue));
    }

    [Fact]
    public async Task Purchase_ShowsPendingPages()
    {
        var client = await app.AdminAsync();
        Assert.Contains("Purchase master/workflow is pending", await client.GetPageAsync("/LibPurchase"));
        Assert.Contains("Purchase receipt with configurable GST", await client.GetPageAsync("/LibPurchaseReceipt"));
    }
}
