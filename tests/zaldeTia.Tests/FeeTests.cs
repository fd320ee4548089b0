/*
 * Exercises the fee screens end to end: fee heads, fee templates, the fee structure that maps
 * heads and amounts onto a template, and applying templates as debits to student ledgers. The rows
 * the pages depend on are seeded directly through app.Db, and ExecuteUpdate changes data without
 * going through the app. Results are then checked both in page text and in the tables. Names carry
 * a per-test prefix such as "feeT" or "feeA", so filters and lookups match only that test's rows.
 */
using Microsoft.EntityFrameworkCore;
using zaldeTia.Data.Tables.School;

namespace zaldeTia.Tests;

[Collection("app")]
public class FeeTests(TestApp app)
{
    /// <summary>
    /// Inserts a template, marking it global exactly when no class is given, then one active
    /// structure per amount, each with its own new fee head named after the template and the
    /// amount. For example, "feeS Global" with 40 gives "feeS Global40". The first SaveChanges must
    /// run before the structures are added so that FeeTemplateId exists for them to refer to.
    /// </summary>
    private int Template(int yearId, int? classId, string name, bool active = true, params decimal[] amounts) => app.Db(db =>
    {
        var t = new SchFeeTemplate { AcademicYearId = yearId, ClassId = classId, IsGlobal = classId == null, TemplateName = name, IsActive = active, CreatedAt = DateTime.Now };
        db.SchFeeTemplates.Add(t);
        db.SaveChanges();
        foreach (var a in amounts)
            db.SchFeeStructures.Add(new SchFeeStructure { TemplateId = t.FeeTemplateId, Amount = a, IsActive = true, CreatedAt = DateTime.Now,
                SchFeeHead = new SchFeeHead { FeeHeadName = name + a, IsActive = true } });
        db.SaveChanges();
        return t.FeeTemplateId;
    });

    /// <summary>
    /// Reaches the class through the student's class-section; Single assumes the student has
    /// exactly one class row.
    /// </summary>
    private int ClassOf(SchStudent s) => app.Db(db => db.SchStudentClasses.Where(c => c.StudentId == s.StudentId).Select(c => c.SchClassSection.ClassId).Single());

    [Fact]
    public async Task FeeHead_ListCreateEditDelete()
    {
        var client = await app.AdminAsync();
        // A factory, so each post gets its own dictionary holding the same values.
        var fields = () => new Dictionary<string, string> { ["FeeHeadName"] = "feeHead Tuition", ["RecurringType"] = "Monthly", ["DisplayOrder"] = "3", ["IsRefundable"] = "true" };
        Assert.Equal("/SchFeeHead", (await client.PostFormAsync("/SchFeeHead/Create", "/SchFeeHead/Create", fields())).Headers.Location?.OriginalString);
        // A second identical create is refused, so fee head names must be unique.
        Assert.Contains("Fee Head already exists !", await (await client.PostFormAsync("/SchFeeHead/Create", "/SchFeeHead/Create", fields())).BodyAsync());

        Assert.Contains("feeHead Tuition", await client.GetPageAsync("/SchFeeHead?search=feeHead"));
        var id = app.Db(db => db.SchFeeHeads.Single(h => h.FeeHeadName == "feeHead Tuition").FeeHeadId);
        // The edit form offers the other recurring types, Quarterly among them.
        Assert.Contains("Quarterly", await client.GetPageAsync($"/SchFeeHead/Edit/{id}"));

        // A blank name keeps the form on screen (200, no redirect) and leaves the stored name
        // untouched.
        var blank = await client.PostFormAsync($"/SchFeeHead/Edit/{id}", "/SchFeeHead/Edit", new() { ["FeeHeadId"] = $"{id}", ["FeeHeadName"] = "", ["RecurringType"] = "Yearly" });
        Assert.Equal(System.Net.HttpStatusCode.OK, blank.StatusCode);
        Assert.Equal("feeHead Tuition", app.Db(db => db.SchFeeHeads.Single(h => h.FeeHeadId == id).FeeHeadName));
        // IsRefundable is left out of this post, as an unchecked box would be, so the stored flag
        // turns false.
        await client.PostFormAsync($"/SchFeeHead/Edit/{id}", "/SchFeeHead/Edit", new() { ["FeeHeadId"] = $"{id}", ["FeeHeadName"] = "feeHead Tuition2", ["RecurringType"] = "Yearly", ["DisplayOrder"] = "3", ["IsActive"] = "true" });
        var head = app.Db(db => db.SchFeeHeads.Single(h => h.FeeHeadId == id));
        Assert.Equal(("feeHead Tuition2", "Yearly", false), (head.FeeHeadName, head.RecurringType, head.IsRefundable));

        var deleted = await client.PostFormAsync("/SchFeeHead", $"/SchFeeHead/Delete/{id}", new());
        Assert.Equal("/SchFeeHead", deleted.Headers.Location?.OriginalString);
        // Unlike the user delete, this one removes the row outright.
        Assert.False(app.Db(db => db.SchFeeHeads.Any(h => h.FeeHeadId == id)));
    }

    [Fact]
    public async Task FeeTemplate_CreateRefusesEditsTogglesAndLists()
    {
        var client = await app.AdminAsync();
        var yearId = TestData.Year(app);
        var classId = ClassOf(TestData.Student(app, "feeT"));
        var other = ClassOf(TestData.Student(app, "feeT2"));
        // Builds a create form for the given class. A null class posts an empty ClassId while
        // IsGlobal stays false.
        Dictionary<string, string> Form(string name, int? cls) => new() { ["AcademicYearId"] = $"{yearId}", ["ClassId"] = $"{cls}", ["TemplateName"] = name, ["IsDefault"] = "true", ["IsGlobal"] = "false" };

        Assert.Equal("/SchFeeTemplate", (await client.PostFormAsync("/SchFeeTemplate/Create", "/SchFeeTemplate/Create", Form("feeT One", classId))).Headers.Location?.OriginalString);
        // The duplicate check ignores case and surrounding spaces, so " FEET one" clashes with
        // "feeT One" in the same year.
        Assert.Contains("Template name already exists for this academic year.", await (await client.PostFormAsync("/SchFeeTemplate/Create", "/SchFeeTemplate/Create", Form(" FEET one", classId))).BodyAsync());
        // A non-global template without a class is refused, so only three of the four attempts
        // create rows.
        Assert.Contains("Class is required", await (await client.PostFormAsync("/SchFeeTemplate/Create", "/SchFeeTemplate/Create", Form("feeT None", null))).BodyAsync());
        await client.PostFormAsync("/SchFeeTemplate/Create", "/SchFeeTemplate/Create", Form("feeT Two", classId));
        await client.PostFormAsync("/SchFeeTemplate/Create", "/SchFeeTemplate/Create", Form("feeT Other", other));

        var rows = app.Db(db => db.SchFeeTemplates.Where(t => t.TemplateName.StartsWith("feeT")).ToDictionary(t => t.TemplateName));
        Assert.Equal(3, rows.Count);
        // Only one default per class and year survives. Creating "feeT Two" as default cleared
        // "feeT One", while "feeT Other", in another class, kept its own flag.
        Assert.False(rows["feeT One"].IsDefault);
        Assert.True(rows["feeT Two"].IsDefault && rows["feeT Other"].IsDefault);

        // The class filter leaves out the other class's template.
        var list = await client.GetPageAsync($"/SchFeeTemplate?classId={classId}&search=feeT");
        Assert.Contains("feeT One", list);
        Assert.DoesNotContain("feeT Other", list);

        // A template in a separate, older year is made default directly in the table, to show
        // later that defaults in other years are left alone.
        var oldYear = app.Db(db =>
        {
            var year = db.SchAcademicYears.Add(new SchAcademicYear { AcademicYearName = "feeT 1999", StartDate = new DateTime(1999, 4, 1), EndDate = new DateTime(2000, 3, 31) }).Entity;
            db.SaveChanges();
            return year.AcademicYearId;
        });
        var old = Template(oldYear, classId, "feeT Old");
        app.Db(db => db.SchFeeTemplates.Where(t => t.FeeTemplateId == old).ExecuteUpdate(u => u.SetProperty(t => t.IsDefault, true)));
        var id = rows["feeT One"].FeeTemplateId;
        // Edits "feeT One" into the given class as a default and renames it "feeT First".
        Task Edit(int cls) => client.PostFormAsync($"/SchFeeTemplate/Edit/{id}", $"/SchFeeTemplate/Edit/{id}", new() { ["FeeTemplateId"] = $"{id}", ["ClassId"] = $"{cls}", ["TemplateName"] = "feeT First", ["IsDefault"] = "true" });
        await Edit(classId);
        // ToggleStatus flips IsActive, taking the template, active since creation, to inactive.
        await client.PostFormAsync("/SchFeeTemplate", $"/SchFeeTemplate/ToggleStatus/{id}", new());
        var edited = app.Db(db => db.SchFeeTemplates.AsNoTracking().Single(t => t.FeeTemplateId == id));
        Assert.Equal(("feeT First", true, false), (edited.TemplateName, edited.IsDefault, edited.IsActive));
        // Making "feeT First" the default cleared "feeT Two" in the same class and year, but not
        // the older year's default.
        Assert.False(app.Db(db => db.SchFeeTemplates.Single(t => t.TemplateName == "feeT Two").IsDefault));
        Assert.True(app.Db(db => db.SchFeeTemplates.Single(t => t.FeeTemplateId == old).IsDefault));

        // Moving the template to the other class as a default clears that class's previous default
        // in turn.
        await Edit(other);
        Assert.False(app.Db(db => db.SchFeeTemplates.Single(t => t.TemplateName == "feeT Other").IsDefault));
    }

    [Fact]
    public async Task FeeStructure_MapsEditsTogglesAndDeletesFeeHeads()
    {
        var client = await app.AdminAsync();
        var yearId = TestData.Year(app);
        var classId = ClassOf(TestData.Student(app, "feeS"));
        var templateId = Template(yearId, classId, "feeS Term");
        // Two fee heads to map, created directly so their ids are known.
        var (h1, h2) = app.Db(db =>
        {
            var a = new SchFeeHead { FeeHeadName = "feeS Books", IsActive = true };
            var b = new SchFeeHead { FeeHeadName = "feeS Bus", IsActive = true };
            db.SchFeeHeads.AddRange(a, b);
            db.SaveChanges();
            return (a.FeeHeadId, b.FeeHeadId);
        });
        var index = $"/SchFeeStructure?academicYearId={yearId}&classId={classId}&templateId={templateId}";
        // Without a templateId, the index still lists the class's templates to choose from.
        Assert.Contains("feeS Term", await client.GetPageAsync($"/SchFeeStructure?academicYearId={yearId}&classId={classId}"));

        var dialog = $"/SchFeeStructure/MapFeeHead?academicYearId={yearId}&classId={classId}&templateId={templateId}";
        Dictionary<string, string> Save(int head, string amount) => new() { ["academicYearId"] = $"{yearId}", ["classId"] = $"{classId}", ["templateId"] = $"{templateId}", ["feeHeadId"] = $"{head}", ["amount"] = amount, ["isMandatory"] = "true", ["displayOrder"] = "1" };
        Assert.Contains("feeS Bus", await client.GetPageAsync(dialog));
        // A negative amount still redirects to the index with the template selected, and the
        // refusal appears on the next load of that page.
        Assert.Equal(index, (await client.PostFormAsync(dialog, "/SchFeeStructure/Save", Save(h1, "-5"))).Headers.Location?.OriginalString);
        Assert.Contains("Amount cannot be negative.", await client.GetPageAsync(index));
        await client.PostFormAsync(dialog, "/SchFeeStructure/Save", Save(h1, "1000"));
        await client.PostFormAsync(dialog, "/SchFeeStructure/Save", Save(h2, "250"));
        // The ordering relies on h1 getting the lower id, so ids[0] is the Books row and ids[1]
        // the Bus row.
        var ids = app.Db(db => db.SchFeeStructures.Where(s => s.TemplateId == templateId).OrderBy(s => s.FeeHeadId).Select(s => s.FeeStructureId).ToList());
        Assert.Equal(2, ids.Count);

        Assert.Contains("value=\"1000", await client.GetPageAsync($"/SchFeeStructure/EditFeeHead?feeStructureId={ids[0]}"));
        // Saving an already-mapped head updates its row instead of adding one, so the page total
        // becomes 1100 + 250 = 1350, formatted with the current culture's N2.
        await client.PostFormAsync($"/SchFeeStructure/EditFeeHead?feeStructureId={ids[0]}", "/SchFeeStructure/Save", Save(h1, "1100"));
        var page = await client.GetPageAsync(index);
        Assert.Contains("feeS Books", page);
        Assert.Contains(1350m.ToString("N2"), page);

        // Toggling the active first row and deleting the second both leave their rows in place,
        // inactive, with their amounts unchanged.
        await client.PostFormAsync(index, "/SchFeeStructure/ToggleStatus", new() { ["id"] = $"{ids[0]}" });
        await client.PostFormAsync(index, "/SchFeeStructure/DeleteFeeHead", new() { ["id"] = $"{ids[1]}" });
        var rows = app.Db(db => db.SchFeeStructures.Where(s => s.TemplateId == templateId).OrderBy(s => s.FeeHeadId).AsEnumerable().Select(s => (s.Amount, s.IsActive)).ToList());
        Assert.Equal([(1100m, false), (250m, false)], rows);
        // Saving a head whose row was deleted reactivates that same row, ids[1], instead of
        // inserting a new one.
        await client.PostFormAsync(dialog, "/SchFeeStructure/Save", Save(h2, "250"));
        Assert.True(app.Db(db => db.SchFeeStructures.Single(s => s.FeeStructureId == ids[1]).IsActive));

        // The row of an inactive global template can still be opened for editing, and the form
        // shows its fee head name.
        var global = Template(yearId, null, "feeS Global", false, 40m);
        var globalRow = app.Db(db => db.SchFeeStructures.Single(s => s.TemplateId == global).FeeStructureId);
        Assert.Contains("feeS Global40", await client.GetPageAsync($"/SchFeeStructure/EditFeeHead?feeStructureId={globalRow}"));
    }

    [Fact]
    public async Task FeeTemplateApply_DebitsEachStudentOnceOrOverwrites()
    {
        var client = await app.AdminAsync();
        var a = TestData.Student(app, "feeA1");
        var b = TestData.Student(app, "feeA2");
        // Creates a fresh year and moves both students' class rows into it, so that year's
        // enrolments are exactly these two students.
        var yearId = app.Db(db =>
        {
            var year = new SchAcademicYear { AcademicYearName = "feeA 2001", StartDate = new DateTime(2001, 4, 1), EndDate = new DateTime(2002, 3, 31) };
            db.SchAcademicYears.Add(year);
            db.SaveChanges();
            db.SchStudentClasses.Where(c => c.StudentId == a.StudentId || c.StudentId == b.StudentId).ExecuteUpdate(u => u.SetProperty(c => c.AcademicYearId, year.AcademicYearId));
            return year.AcademicYearId;
        });
        // The class used is a's. The class-only apply below debits a alone, which shows that b
        // sits in a different class.
        var classId = ClassOf(a);
        var templateId = Template(yearId, classId, "feeA Annual", true, 1200m, 300m);
        var empty = Template(yearId, classId, "feeA Empty");
        Template(yearId, null, "feeA Global");

        // The template list for a class and year comes back as JSON and also offers the year's
        // global templates.
        var offered = await client.GetPageAsync($"/SchFeeTemplateApply/GetTemplates?academicYearId={yearId}&classId={classId}");
        Assert.Contains("\"templateName\":\"feeA Annual\"", offered);
        Assert.Contains("\"templateName\":\"feeA Global\"", offered);
        Task<HttpResponseMessage> Apply(int template, bool all = false, bool overwrite = false) => client.PostFormAsync("/SchFeeTemplateApply", "/SchFeeTemplateApply/Apply",
            new() { ["AcademicYearId"] = $"{yearId}", ["ClassId"] = $"{classId}", ["TemplateId"] = $"{template}", ["ApplyAllClasses"] = $"{all}", ["OverwriteExisting"] = $"{overwrite}" });
        // Ledger rows for the main template only, as (student, debit) pairs ordered by student.
        List<(int, decimal)> Ledger() => app.Db(db => db.SchStudentLedgers.Where(l => l.TemplateId == templateId).OrderBy(l => l.StudentId)
            .AsEnumerable().Select(l => (l.StudentId, l.DebitAmount)).ToList());

        // A template with no structures is refused, and the message shows on the next load of the
        // apply page.
        await Apply(empty);
        Assert.Contains("Fee structure not defined for this template.", await client.GetPageAsync("/SchFeeTemplateApply"));

        // Applying twice without overwrite still debits a only once, for 1200 + 300 = 1500.
        await Apply(templateId);
        await Apply(templateId);
        Assert.Equal([(a.StudentId, 1500m)], Ledger());

        app.Db(db => db.SchFeeStructures.Where(s => s.TemplateId == templateId && s.Amount == 300m).ExecuteUpdate(u => u.SetProperty(s => s.Amount, 500m)));
        // After the 300 head is raised to 500, overwriting across all classes replaces a's debit
        // and adds b's. Each is 1200 + 500 = 1700, still one row per student.
        await Apply(templateId, all: true, overwrite: true);
        Assert.Equal([(a.StudentId, 1700m), (b.StudentId, 1700m)], Ledger());
        Assert.Contains("Fee template applied to ALL classes successfully.", await client.GetPageAsync("/SchFeeTemplateApply"));
    }

    [Fact]
    public async Task StudentDebit_SearchesListsAndDebitsStudent()
    {
        var client = await app.AdminAsync();
        var student = TestData.Student(app, "feeD");
        // Three heads of 500, 250 and 40; deactivating the 40 leaves 750 as the amount to charge.
        var templateId = Template(TestData.Year(app), ClassOf(student), "feeD Term", true, 500m, 250m, 40m);
        app.Db(db => db.SchFeeStructures.Where(s => s.TemplateId == templateId && s.Amount == 40m).ExecuteUpdate(u => u.SetProperty(s => s.IsActive, false)));

        // An anonymous search is redirected to the login page instead of being answered.
        Assert.Equal("/Auth/Login", (await app.NewClient().GetAsync("/StudentDebit/SearchStudent?term=R-feeD")).Headers.Location?.OriginalString);
        Assert.Contains($"\"studentId\":{student.StudentId},", await client.GetPageAsync("/StudentDebit/SearchStudent?term=R-feeD"));
        Assert.Contains("feeD Term", await client.GetPageAsync($"/StudentDebit/GetTemplatesForStudent?studentId={student.StudentId}"));
        // The amount comes back as plain text and is parsed with the invariant culture, giving 750
        // from the active heads only.
        Assert.Equal(750m, decimal.Parse(await client.GetPageAsync($"/StudentDebit/GetTemplateAmount?templateId={templateId}"), System.Globalization.CultureInfo.InvariantCulture));

        var applied = await client.PostFormAsync("/StudentDebit", "/StudentDebit/Apply", new() { ["StudentId"] = $"{student.StudentId}", ["TemplateId"] = $"{templateId}" });
        Assert.Equal("/StudentDebit", applied.Headers.Location?.OriginalString);
        // Applying writes a single ledger debit of 750, and the new student's Debits total becomes
        // 750.
        Assert.Equal([750m], app.Db(db => db.SchStudentLedgers.Where(l => l.StudentId == student.StudentId).Select(l => l.DebitAmount).ToList()));
        Assert.Equal(750m, app.Db(db => db.SchStudents.Single(s => s.StudentId == student.StudentId).Debits));
    }
}
