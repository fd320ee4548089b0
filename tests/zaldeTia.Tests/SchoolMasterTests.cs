/*
 * Drives the school master-data screens through an admin HTTP client and checks each outcome
 * twice: in the returned pages and directly in the database via app.Db. Each test builds its names
 * from Tag, so rows left by other tests or earlier runs against the shared database cannot trip
 * its duplicate checks, searches or Single lookups. Rows a screen needs but does not create itself
 * are inserted straight through Add or Pair. Refusals come back in two ways: some posts redirect
 * to Create and the message is read from the next GET, while others answer with the form body that
 * holds the message.
 */
using zaldeTia.Data.Tables.School;

namespace zaldeTia.Tests;

/// <summary>
/// xUnit runs test classes in the same named collection one after another rather than in parallel,
/// and this class takes the TestApp handed to that collection.
/// </summary>
[Collection("app")]
public class SchoolMasterTests(TestApp app)
{
    /// <summary>
    /// Takes the first six hex digits of a GUID in "N" format, which has no hyphens. That is short
    /// enough for name fields and random enough to keep tests and runs apart.
    /// </summary>
    private static string Tag() => Guid.NewGuid().ToString("N")[..6];

    /// <summary>
    /// Saves a class, a section and their mapping in one SaveChanges through navigation properties,
    /// so EF inserts the class and section first and gives the mapping their keys. The mapping list
    /// later shows these names as "K-tag - Q-tag" (see the class-teacher test).
    /// </summary>
    private SchClassSection Pair(string tag) =>
        Add(new SchClassSection { SchClass = new SchClass { ClassName = "K-" + tag, IsActive = true }, SchSection = new SchSection { SectionName = "Q-" + tag, IsActive = true } });

    /// <summary>
    /// Removes the mapping row outright, unlike the class test, which only flags its mapping
    /// IsDeleted.
    /// </summary>
    private void Unpair(SchClassSection cs) => app.Db(db => { db.Remove(cs); return db.SaveChanges(); });

    /// <summary>
    /// When form is omitted, the post url doubles as the form page. Deletes pass the index page
    /// instead, because that is where their form lives.
    /// </summary>
    private static Task<HttpResponseMessage> Post(HttpClient c, string url, Dictionary<string, string> f, string? form = null) => c.PostFormAsync(form ?? url, url, f);

    /// <summary>
    /// OriginalString keeps the relative path exactly as the redirect sent it, so it compares
    /// directly with paths like "/SchClass".
    /// </summary>
    private static string? Loc(HttpResponseMessage r) => r.Headers.Location?.OriginalString;

    /// <summary>
    /// Returns the same instance it saved. After SaveChanges, EF has written the store-generated
    /// key onto it, so callers can read ClassId, SectionId and so on.
    /// </summary>
    private T Add<T>(T row) where T : class => app.Db(db => { db.Add(row); db.SaveChanges(); return row; });

    [Fact]
    public async Task AcademicYear_CreateRefusesDuplicateEditDelete()
    {
        var client = await app.AdminAsync();
        // Makes sure the year from TestData exists, because the list order checked below needs it
        // to be present.
        TestData.Year(app);
        var name = "AY-" + Tag();
        // A local function builds a fresh dictionary on each call, so the duplicate post below
        // sends exactly the same fields.
        Dictionary<string, string> Form() => new() { ["AcademicYearName"] = name, ["StartDate"] = "2019-04-01", ["EndDate"] = "2020-03-31", ["IsActive"] = "true" };
        Assert.Equal("/SchAcademicYear", Loc(await Post(client, "/SchAcademicYear/Create", Form())));
        var list = await client.GetPageAsync("/SchAcademicYear");
        // The existing year is expected to appear earlier in the index than the newly created one.
        Assert.True(list.IndexOf("2026-27") < list.IndexOf(name));

        // The second create with the same name redirects back to Create instead of the index. The
        // message only shows on the following GET, so it must survive the redirect.
        Assert.Equal("/SchAcademicYear/Create", Loc(await Post(client, "/SchAcademicYear/Create", Form())));
        Assert.Contains("Academic Year already exists.", await client.GetPageAsync("/SchAcademicYear/Create"));

        var id = app.Db(db => db.SchAcademicYears.Single(y => y.AcademicYearName == name).AcademicYearId);
        // The edit changes the start and end dates and sets IsActive to false, keeping the name.
        await Post(client, $"/SchAcademicYear/Edit/{id}", new() { ["AcademicYearId"] = $"{id}", ["AcademicYearName"] = name, ["StartDate"] = "2019-06-01", ["EndDate"] = "2020-05-31", ["IsActive"] = "false" });
        var year = app.Db(db => db.SchAcademicYears.Find(id)!);
        // Comparing tuples lets one assert check both the new start date and that IsActive bound
        // to false.
        Assert.Equal((new DateTime(2019, 6, 1), false), (year.StartDate, year.IsActive));

        // Academic-year delete is a hard delete: Find returns null afterwards.
        await Post(client, $"/SchAcademicYear/Delete/{id}", new(), "/SchAcademicYear");
        Assert.Null(app.Db(db => db.SchAcademicYears.Find(id)));
    }

    [Fact]
    public async Task Class_CreateRefusesDuplicateEditSoftDeleteOnlyWithoutSections()
    {
        var client = await app.AdminAsync();
        var name = "K-" + Tag();
        Assert.Equal("/SchClass", Loc(await Post(client, "/SchClass/Create", new() { ["ClassName"] = name, ["DisplayOrder"] = "1", ["IsActive"] = "true" })));
        // A lower-case copy of the existing name is refused, so the class duplicate check ignores
        // case.
        Assert.Equal("/SchClass/Create", Loc(await Post(client, "/SchClass/Create", new() { ["ClassName"] = name.ToLower(), ["DisplayOrder"] = "2" })));
        Assert.Contains("Class already exists.", await client.GetPageAsync("/SchClass/Create"));

        var id = app.Db(db => db.SchClasses.Single(c => c.ClassName == name).ClassId);
        await Post(client, $"/SchClass/Edit/{id}", new() { ["ClassId"] = $"{id}", ["ClassName"] = name + "x", ["DisplayOrder"] = "3", ["IsActive"] = "true" });
        Assert.Contains(name + "x", await client.GetPageAsync("/SchClass"));

        // Links the class to a new section, so the class has one live section and its delete must
        // be refused.
        var pair = Add(new SchClassSection { ClassId = id, SchSection = new SchSection { SectionName = "Q-" + name, IsActive = true } });
        await Post(client, $"/SchClass/Delete/{id}", new(), "/SchClass");
        Assert.Contains("Cannot delete class with sections assigned.", await client.GetPageAsync("/SchClass"));
        // The mapping is flagged IsDeleted rather than removed. The second delete then succeeds,
        // so flagged mappings do not count as assigned sections.
        app.Db(db => { db.SchClassSections.Find(pair.ClassSectionId)!.IsDeleted = true; return db.SaveChanges(); });
        await Post(client, $"/SchClass/Delete/{id}", new(), "/SchClass");
        // Class delete is soft: the row stays with IsDeleted set, and the index no longer lists
        // it.
        Assert.True(app.Db(db => db.SchClasses.Find(id)!.IsDeleted));
        Assert.DoesNotContain(name + "x", await client.GetPageAsync("/SchClass"));
    }

    [Fact]
    public async Task Section_CreateEditDeleteRefusedWhileUsed()
    {
        var client = await app.AdminAsync();
        var name = "Q-" + Tag();
        Assert.Equal("/SchSection", Loc(await Post(client, "/SchSection/Create", new() { ["SectionName"] = name, ["DisplayOrder"] = "1", ["IsActive"] = "true" })));
        var id = app.Db(db => db.SchSections.Single(s => s.SectionName == name).SectionId);
        // No SectionId field is posted, so only the id in the path can pick the row to update.
        await Post(client, $"/SchSection/Edit/{id}", new() { ["SectionName"] = name + "x", ["DisplayOrder"] = "2", ["IsActive"] = "true" });
        Assert.Contains(name + "x", await client.GetPageAsync("/SchSection"));

        // Ties the section to a new class, which marks it as used and must block its delete.
        var pair = Add(new SchClassSection { SectionId = id, SchClass = new SchClass { ClassName = "K-" + name, IsActive = true } });
        await Post(client, $"/SchSection/Delete/{id}", new(), "/SchSection");
        Assert.Contains("This section is already used and cannot be deleted.", await client.GetPageAsync("/SchSection"));
        // Removing the mapping outright frees the section, after which delete drops the row
        // entirely.
        Unpair(pair);
        await Post(client, $"/SchSection/Delete/{id}", new(), "/SchSection");
        Assert.Null(app.Db(db => db.SchSections.Find(id)));
    }

    [Fact]
    public async Task Subject_CreateAndEditThroughCreateEdit()
    {
        var client = await app.AdminAsync();
        var name = "Sub-" + Tag();
        Assert.Equal("/SchSubject", Loc(await Post(client, "/SchSubject/Create", new() { ["SubjectName"] = name, ["SubjectCode"] = "SC", ["DisplayOrder"] = "1" })));
        var id = app.Db(db => db.SchSubjects.Single(s => s.SubjectName == name).SubjectId);
        // Only the subject code changes, from SC to SD, which the index must then show.
        await Post(client, $"/SchSubject/Edit/{id}", new() { ["SubjectId"] = $"{id}", ["SubjectName"] = name, ["SubjectCode"] = "SD", ["DisplayOrder"] = "2" });
        Assert.Contains("SD", await client.GetPageAsync("/SchSubject"));
    }

    [Fact]
    public async Task ClassSection_CreateRefusesDuplicateListsWithSearchAndPages()
    {
        var client = await app.AdminAsync();
        var tag = Tag();
        var k = Add(new SchClass { ClassName = "K-" + tag, IsActive = true });
        var a = Add(new SchSection { SectionName = "A-" + tag, IsActive = true });
        var b = Add(new SchSection { SectionName = "B-" + tag, IsActive = true });
        // Every call uses the same class, and only the section and display order vary.
        Dictionary<string, string> Form(SchSection s, int order) => new() { ["ClassId"] = $"{k.ClassId}", ["SectionId"] = $"{s.SectionId}", ["DisplayOrder"] = $"{order}" };
        // The create form must already offer a section that was inserted straight into the
        // database.
        Assert.Contains("A-" + tag, await client.GetPageAsync("/SchClassSection/Create"));
        Assert.Equal("/SchClassSection", Loc(await Post(client, "/SchClassSection/Create", Form(a, 1))));
        await Post(client, "/SchClassSection/Create", Form(b, 2));
        // The same class and section with a different display order is still refused, and the
        // message comes in the response body rather than after a redirect.
        var dup = await Post(client, "/SchClassSection/Create", Form(a, 3));
        Assert.Contains("This Class–Section mapping already exists.", await dup.BodyAsync());

        // Searching by the class name matches both mappings. With one row per page, page 2 is
        // expected to hold B (display order 2) and not A (display order 1).
        var page2 = await client.GetPageAsync($"/SchClassSection?search=K-{tag}&pageSize=1&page=2");
        Assert.Contains("B-" + tag, page2);
        Assert.DoesNotContain("A-" + tag, page2);
        // The link back to page 1 keeps the search term, and the ampersand appears HTML-encoded
        // inside the page.
        Assert.Contains($"page=1&amp;search=K-{tag}", page2);
    }

    [Fact]
    public async Task Teacher_CreateEditAndSearch()
    {
        var client = await app.AdminAsync();
        var name = "T-" + Tag();
        Assert.Equal("/SchTeacher", Loc(await Post(client, "/SchTeacher/Create", new() { ["TeacherName"] = name, ["Qualification"] = "BEd", ["ContactNo"] = "99", ["JoinDate"] = "2024-06-01", ["IsActive"] = "true" })));
        var id = app.Db(db => db.SchTeachers.Single(t => t.TeacherName == name).TeacherId);
        await Post(client, $"/SchTeacher/Edit/{id}", new() { ["TeacherId"] = $"{id}", ["TeacherName"] = name, ["Qualification"] = "MSc", ["IsActive"] = "true" });
        Assert.Contains("MSc", await client.GetPageAsync($"/SchTeacher?search={name}"));
        // Only one teacher carries this unique name, so page 2 of the search must not contain a
        // row for them.
        Assert.DoesNotContain($"<td>{name}</td>", await client.GetPageAsync($"/SchTeacher?search={name}&page=2"));
    }

    [Fact]
    public async Task ClassTeacherMapping_CreateRefusesSecondForYearEditDelete()
    {
        var client = await app.AdminAsync();
        var tag = Tag();
        var year = TestData.Year(app);
        var pair = Pair(tag);
        var t1 = Add(new SchTeacher { TeacherName = "T1-" + tag, IsActive = true });
        var t2 = Add(new SchTeacher { TeacherName = "T2-" + tag, IsActive = true });
        // Every call uses the same class-section and year, and only the teacher changes.
        Dictionary<string, string> Form(SchTeacher t) => new() { ["TeacherId"] = $"{t.TeacherId}", ["ClassSectionId"] = $"{pair.ClassSectionId}", ["AcademicYearId"] = $"{year}" };
        Assert.Equal("/SchClassTeacherMapping", Loc(await Post(client, "/SchClassTeacherMapping/CreateEdit", Form(t1))));
        var list = await client.GetPageAsync("/SchClassTeacherMapping");
        Assert.Contains($"K-{tag} - Q-{tag}", list);
        Assert.Contains("T1-" + tag, list);

        // A second teacher for the same class-section and year is refused.
        var dup = await Post(client, "/SchClassTeacherMapping/CreateEdit", Form(t2));
        Assert.Contains("Class teacher already assigned.", await dup.BodyAsync());

        var id = app.Db(db => db.SchClassTeachers.Single(x => x.ClassSectionId == pair.ClassSectionId).ClassTeacherId);
        var form = Form(t2);
        form["ClassTeacherId"] = $"{id}";
        // Moving the existing row to t2, with the same class-section and year, succeeds. So the
        // one-teacher check does not count the row being edited.
        await Post(client, $"/SchClassTeacherMapping/CreateEdit/{id}", form);
        Assert.Equal(t2.TeacherId, app.Db(db => db.SchClassTeachers.Find(id)!.TeacherId));

        // A GET to Delete answers 405 and leaves the row in place. Only the POST below removes it.
        Assert.Equal(System.Net.HttpStatusCode.MethodNotAllowed, (await client.GetAsync($"/SchClassTeacherMapping/Delete/{id}")).StatusCode);
        Assert.NotNull(app.Db(db => db.SchClassTeachers.Find(id)));
        await Post(client, $"/SchClassTeacherMapping/Delete/{id}", new(), "/SchClassTeacherMapping");
        Assert.Null(app.Db(db => db.SchClassTeachers.Find(id)));
    }

    [Fact]
    public async Task SubjectTeacherMapping_CreateRefusesDuplicateSearchDelete()
    {
        var client = await app.AdminAsync();
        var tag = Tag();
        var pair = Pair(tag);
        var teacher = Add(new SchTeacher { TeacherName = "T-" + tag, IsActive = true });
        var subject = Add(new SchSubject { SubjectName = "Sub-" + tag });
        Dictionary<string, string> Form() => new() { ["TeacherId"] = $"{teacher.TeacherId}", ["SubjectId"] = $"{subject.SubjectId}", ["ClassSectionId"] = $"{pair.ClassSectionId}" };
        Assert.Equal("/SchSubjectTeacherMapping", Loc(await Post(client, "/SchSubjectTeacherMapping/Create", Form())));
        // Posting the same teacher, subject and class-section again is refused.
        var dup = await Post(client, "/SchSubjectTeacherMapping/Create", Form());
        Assert.Contains("Mapping already exists", await dup.BodyAsync());

        // A search by subject name finds the mapping and shows its class name. After the delete,
        // the same search no longer shows it.
        Assert.Contains("K-" + tag, await client.GetPageAsync($"/SchSubjectTeacherMapping?search=Sub-{tag}"));
        var id = app.Db(db => db.SchSubjectTeachers.Single(x => x.TeacherId == teacher.TeacherId).SubjectTeacherId);
        await Post(client, $"/SchSubjectTeacherMapping/Delete/{id}", new(), "/SchSubjectTeacherMapping");
        Assert.DoesNotContain("K-" + tag, await client.GetPageAsync($"/SchSubjectTeacherMapping?search=Sub-{tag}"));
    }

    [Fact]
    public async Task Item_CreateEditPagesSoftDelete()
    {
        var client = await app.AdminAsync();
        var tag = "I-" + Tag();
        // Two items share the tag prefix, so a search for the tag matches both.
        foreach (var suffix in new[] { "a", "b" })
        {
            Assert.Equal("/SchItem", Loc(await Post(client, "/SchItem/Create", new() { ["ItemName"] = tag + suffix, ["Category"] = "Books", ["UnitName"] = "Nos", ["OpStock"] = "5", ["IsActive"] = "true" })));
        }
        var id = app.Db(db => db.SchItems.Single(i => i.ItemName == tag + "b").ItemId);
        // The edit changes the category and unit and sets a fractional OpStock, which has to bind
        // as a decimal.
        await Post(client, $"/SchItem/Edit/{id}", new() { ["ItemId"] = $"{id}", ["ItemName"] = tag + "b", ["Category"] = "Uniform", ["UnitName"] = "Set", ["OpStock"] = "7.5", ["IsActive"] = "true" });
        // With one item per page, page 2 of the search holds the edited b and not a, and its link
        // to page 1 keeps the search.
        var page2 = await client.GetPageAsync($"/SchItem?search={tag}&pageSize=1&page=2");
        Assert.Contains("Uniform", page2);
        Assert.DoesNotContain(tag + "a", page2);
        Assert.Contains($"page=1&amp;search={tag}", page2);

        // Item delete is soft: IsActive turns false and the item drops out of the search results.
        await Post(client, $"/SchItem/Delete/{id}", new(), "/SchItem");
        Assert.False(app.Db(db => db.SchItems.Find(id)!.IsActive));
        Assert.DoesNotContain(tag + "b", await client.GetPageAsync($"/SchItem?search={tag}"));
    }
}
