/*
 * Exercises the school stock screens: inward receipts, item templates per class, distributions to
 * a class, and the summary and per-item statement built from them. Items, classes and templates
 * are inserted directly through app.Db, while inwards and distributions go through the HTTP forms
 * so the server's checks run. A distribution takes two posts: Create with class and template
 * returns the item lines, then Save posts the lines and lowers each item's OpStock. Every name
 * carries an "i8" prefix and a word unique to its test, so searches and Single lookups in the
 * shared database find only that test's rows.
 */
using System.Net;
using zaldeTia.Data.Tables.School;

namespace zaldeTia.Tests;

[Collection("app")]
public class StockTests(TestApp app)
{
    /// <summary>
    /// Returns the generated ItemId. OpStock is the stock that distributions later draw from.
    /// </summary>
    private long Item(string name, decimal stock) => app.Db(db =>
    {
        var item = new SchItem { ItemName = name, OpStock = stock, IsActive = true };
        db.SchItems.Add(item);
        db.SaveChanges();
        return item.ItemId;
    });

    private int Class(string tag) => app.Db(db =>
    {
        var c = new SchClass { ClassName = "C-" + tag, IsActive = true };
        db.SchClasses.Add(c);
        db.SaveChanges();
        return c.ClassId;
    });

    /// <summary>
    /// Takes two SaveChanges calls: the header is saved first so StockTemplateId exists before the
    /// item line that refers to it.
    /// </summary>
    private long Template(string tag, int classId, long itemId, decimal qty) => app.Db(db =>
    {
        var t = new SchStockTemplate { TemplateName = "T-" + tag, AcademicYearId = TestData.Year(app), ClassId = classId, IsActive = true, CreatedOn = DateTime.Now };
        db.SchStockTemplates.Add(t);
        db.SaveChanges();
        db.SchStockTemplateItems.Add(new SchStockTemplateItem { StockTemplateId = t.StockTemplateId, ItemId = itemId, Quantity = qty });
        db.SaveChanges();
        return t.StockTemplateId;
    });

    /// <summary>
    /// Fields are named Items[i].ItemId, Items[i].Qty and so on, the indexed form the ASP.NET Core
    /// model binder reads into a list. Every line gets a rate of 5.
    /// </summary>
    private static Task<HttpResponseMessage> Inward(HttpClient client, string invNo, DateTime date, params (long item, decimal qty)[] lines)
    {
        var form = new Dictionary<string, string> { ["InwardDate"] = date.ToString("yyyy-MM-dd"), ["InvNo"] = invNo, ["SupplierName"] = "Supplier " + invNo };
        for (var i = 0; i < lines.Length; i++)
        {
            form[$"Items[{i}].ItemId"] = lines[i].item.ToString();
            form[$"Items[{i}].Qty"] = lines[i].qty.ToString();
            form[$"Items[{i}].Rate"] = "5";
        }
        return client.PostFormAsync("/SchStkInward/Create", "/SchStkInward/Create", form);
    }

    /// <summary>
    /// Posts to Create to get the item lines for the class. A null template is sent as an empty
    /// StockTemplateId, meaning items are chosen by hand.
    /// </summary>
    private Task<HttpResponseMessage> Distribute(HttpClient client, int classId, long? templateId) =>
        client.PostFormAsync("/SchStockDistribution/Create", "/SchStockDistribution/Create", new()
        {
            ["DistributionDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["AcademicYearId"] = TestData.Year(app).ToString(),
            ["ClassId"] = classId.ToString(), ["StockTemplateId"] = templateId?.ToString() ?? "", ["Remarks"] = "Books"
        });

    /// <summary>
    /// Posts a single line straight to Save, naming Create as the page the form comes from.
    /// </summary>
    private Task<HttpResponseMessage> Save(HttpClient client, int classId, long templateId, long itemId, decimal qty) =>
        client.PostFormAsync("/SchStockDistribution/Create", "/SchStockDistribution/Save", new()
        {
            ["DistributionDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["AcademicYearId"] = TestData.Year(app).ToString(),
            ["ClassId"] = classId.ToString(), ["StockTemplateId"] = templateId.ToString(), ["Remarks"] = "Books",
            ["Items[0].ItemId"] = itemId.ToString(), ["Items[0].ItemName"] = "item", ["Items[0].Quantity"] = qty.ToString()
        });

    /// <summary>
    /// Joins each stored line as "itemId:qty"; for example, item 12 with quantity 10 is expected as
    /// "12:10.00".
    /// </summary>
    private string Lines(long id) => string.Join(",", app.Db(db => db.SchStkInwardIts.Where(x => x.InwardId == id).Select(x => x.ItemId + ":" + x.Qty).ToList()));

    [Fact]
    public async Task Inward_CreatesListsPagesAndEditsReplacingLines()
    {
        var client = await app.AdminAsync();
        var pen = Item("i8 Pen", 0);
        var ink = Item("i8 Ink", 0);

        var form = await client.GetPageAsync("/SchStkInward/Create");
        // The blank create form starts with a first line whose quantity is 0.
        Assert.Contains("name=\"Items[0].Qty\" value=\"0\"", form);

        // The same item twice in one inward is rejected with a 200 and the message, not a
        // redirect.
        var dup = await Inward(client, "i8-dup", DateTime.Today, (pen, 1), (pen, 2));
        Assert.Equal(HttpStatusCode.OK, dup.StatusCode);
        Assert.Contains("Duplicate items are not allowed in Stock Inward.", await dup.BodyAsync());

        // The second line (0, 0) is blank, and only the pen line is stored, as the Lines check
        // shows.
        var created = await Inward(client, "i8-inv", new DateTime(2026, 5, 10), (pen, 10), (0, 0));
        Assert.Equal("/SchStkInward", created.Headers.Location?.OriginalString);
        var id = app.Db(db => db.SchStkInwards.Single(x => x.InvNo == "i8-inv").InwardId);
        Assert.Equal($"{pen}:10.00", Lines(id));

        // A date range around the inward date lists it, while a fromDate after that date hides it.
        var list = await client.GetPageAsync("/SchStkInward?search=i8-inv&fromDate=2026-05-01&toDate=2026-05-31");
        Assert.Contains("Supplier i8-inv", list);
        Assert.DoesNotContain("Supplier i8-inv", await client.GetPageAsync("/SchStkInward?search=i8-inv&fromDate=2026-06-01"));

        app.Db(db =>
        {
            // Adds 21 inwards directly. The "i8-pg" search matches all 21, which the list must
            // split over two pages, with a link to page 2 that keeps the search.
            for (var i = 0; i < 21; i++) db.SchStkInwards.Add(new SchStkInward { InwardDate = DateTime.Today, InvNo = $"i8-pg{i}" });
            return db.SaveChanges();
        });
        var first = WebUtility.HtmlDecode(await client.GetPageAsync("/SchStkInward?search=i8-pg"));
        Assert.Contains("Page 1 of 2", first);
        Assert.Contains("/SchStkInward?page=2&search=i8-pg", first);

        var edit = await client.GetPageAsync($"/SchStkInward/Edit/{id}");
        Assert.Contains("value=\"i8-inv\"", edit);
        // The edit posts only an ink line. Afterwards only ink:7.00 remains, so the stored lines
        // are replaced rather than merged, and the invoice number is updated.
        var edited = await client.PostFormAsync($"/SchStkInward/Edit/{id}", "/SchStkInward/Edit", new()
        {
            ["InwardId"] = id.ToString(), ["InwardDate"] = "2026-05-11", ["InvNo"] = "i8-inv2",
            ["Items[0].ItemId"] = ink.ToString(), ["Items[0].Qty"] = "7", ["Items[0].Rate"] = "0"
        });
        Assert.Equal("/SchStkInward", edited.Headers.Location?.OriginalString);
        Assert.Equal($"{ink}:7.00", Lines(id));
        Assert.Equal("i8-inv2", app.Db(db => db.SchStkInwards.Single(x => x.InwardId == id).InvNo));
    }

    [Fact]
    public async Task Template_SavesHeaderMapsItemsAndDeletesSoftly()
    {
        var client = await app.AdminAsync();
        var classId = Class("i8-tpl");
        var year = TestData.Year(app).ToString();
        var bag = Item("i8 Bag", 0);

        // An empty template name re-renders the form with a 200 and the required-field message.
        var missing = await client.PostFormAsync("/SchStockTemplate/Edit", "/SchStockTemplate/Edit",
            new() { ["TemplateName"] = "", ["AcademicYearId"] = year, ["ClassId"] = classId.ToString() });
        Assert.Equal(HttpStatusCode.OK, missing.StatusCode);
        Assert.Contains("field is required", await missing.BodyAsync());

        var saved = await client.PostFormAsync("/SchStockTemplate/Edit", "/SchStockTemplate/Edit",
            new() { ["TemplateName"] = "i8 Kit", ["AcademicYearId"] = year, ["ClassId"] = classId.ToString(), ["Remarks"] = "r" });
        Assert.Equal("/SchStockTemplate", saved.Headers.Location?.OriginalString);
        var id = app.Db(db => db.SchStockTemplates.Single(x => x.TemplateName == "i8 Kit").StockTemplateId);
        Assert.Contains("i8 Kit", await client.GetPageAsync("/SchStockTemplate"));
        Assert.Contains("value=\"r\"", await client.GetPageAsync($"/SchStockTemplate/Edit/{id}"));

        var map = $"/SchStockTemplate/MapItems?templateId={id}";
        // Builds the fields AddItem binds: templateId, itemId and quantity.
        Dictionary<string, string> Add(string qty) => new() { ["templateId"] = id.ToString(), ["itemId"] = bag.ToString(), ["quantity"] = qty };
        // A quantity of 0 is refused, and the message shows on the map page after the redirect.
        await client.PostFormAsync(map, "/SchStockTemplate/AddItem", Add("0"));
        Assert.Contains("Quantity must be greater than zero.", await client.GetPageAsync(map));
        await client.PostFormAsync(map, "/SchStockTemplate/AddItem", Add("2"));
        // Adding the same item again with 3 is refused, and GetItems still reports the first
        // quantity of 2.
        await client.PostFormAsync(map, "/SchStockTemplate/AddItem", Add("3"));
        Assert.Contains("Item already mapped to this template.", await client.GetPageAsync(map));
        Assert.Contains("\"itemName\":\"i8 Bag\",\"quantity\":2", await client.GetPageAsync($"/SchStockTemplate/GetItems?templateId={id}"));

        var rowId = app.Db(db => db.SchStockTemplateItems.Single(x => x.StockTemplateId == id).StockTemplateItemId);
        // DeleteItem removes the template line row itself, not just a flag.
        await client.PostFormAsync(map, "/SchStockTemplate/DeleteItem", new() { ["id"] = rowId.ToString(), ["templateId"] = id.ToString() });
        Assert.False(app.Db(db => db.SchStockTemplateItems.Any(x => x.StockTemplateId == id)));

        // Template delete is soft: IsActive turns false, the list hides it, and MapItems answers
        // 404 for it.
        await client.PostFormAsync("/SchStockTemplate", $"/SchStockTemplate/Delete/{id}", new());
        Assert.False(app.Db(db => db.SchStockTemplates.Single(x => x.StockTemplateId == id).IsActive));
        Assert.DoesNotContain("i8 Kit", await client.GetPageAsync("/SchStockTemplate"));
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(map)).StatusCode);
    }

    [Fact]
    public async Task Distribution_ShowsTemplateItemsChecksStockAndLowersIt()
    {
        var client = await app.AdminAsync();
        var classId = Class("i8-dst");
        var cap = Item("i8 Cap", 10);
        // The item starts with a stock of 10, and the template asks for 4 of it.
        var tpl = Template("i8-dst", classId, cap, 4);

        // Create lists the template's item along with its current stock of 10.00.
        var items = await (await Distribute(client, classId, tpl)).BodyAsync();
        Assert.Contains("i8 Cap", items);
        Assert.Contains("<td class=\"num\">10.00</td>", items);

        // Asking for 11 when 10 are in stock is refused, with a redirect back to Create and a
        // message giving the available amount.
        var over = await Save(client, classId, tpl, cap, 11);
        Assert.Equal("/SchStockDistribution/Create", over.Headers.Location?.OriginalString);
        Assert.Contains("Insufficient stock for item. Available: 10", await client.GetPageAsync("/SchStockDistribution/Create"));

        // 4 of 10 is allowed, and OpStock drops to 10 − 4 = 6.
        var saved = await Save(client, classId, tpl, cap, 4);
        Assert.Equal("/SchStockDistribution", saved.Headers.Location?.OriginalString);
        Assert.Equal(6m, app.Db(db => db.SchItems.Single(x => x.ItemId == cap).OpStock));
        var id = app.Db(db => db.SchStockDistributions.Single(x => x.ClassId == classId).StockDistributionId);
        Assert.Contains("C-i8-dst", await client.GetPageAsync("/SchStockDistribution"));
        var view = await client.GetPageAsync($"/SchStockDistribution/View/{id}");
        Assert.Contains("T-i8-dst", view);
        Assert.Contains("<td>i8 Cap</td><td class=\"num\">4.00</td>", view);

        // A second distribution for the same class is refused as early as Create, with a redirect
        // to the index and the message there.
        var again = await Distribute(client, classId, tpl);
        Assert.Equal("/SchStockDistribution", again.Headers.Location?.OriginalString);
        Assert.Contains("Stock already distributed for this class.", await client.GetPageAsync("/SchStockDistribution"));
    }

    [Fact]
    public async Task Distribution_ManualLinesAreChosenSavedAndLowerStock()
    {
        var client = await app.AdminAsync();
        var classId = Class("i8-man");
        var book = Item("i8 Notebook", 10);
        var pencil = Item("i8 Pencil", 20);

        var items = await (await Distribute(client, classId, null)).BodyAsync();
        // Without a template, every item is offered as an option carrying its current stock in
        // data-stock.
        Assert.Contains($"<option value=\"{pencil}\" data-stock=\"20.00\">i8 Pencil</option>", items);
        // Two lines of 6 for the same notebook ask for 12 against a stock of 10. The save is
        // refused and OpStock stays 10, so nothing is taken for the first line alone.
        var twice = await client.PostFormAsync("/SchStockDistribution/Create", "/SchStockDistribution/Save", new()
        {
            ["DistributionDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["AcademicYearId"] = TestData.Year(app).ToString(), ["ClassId"] = classId.ToString(),
            ["Items[0].ItemId"] = $"{book}", ["Items[0].Quantity"] = "6", ["Items[1].ItemId"] = $"{book}", ["Items[1].Quantity"] = "6"
        });
        Assert.Equal("/SchStockDistribution/Create", twice.Headers.Location?.OriginalString);
        Assert.Equal(10m, app.Db(db => db.SchItems.Single(x => x.ItemId == book).OpStock));
        // 10 notebooks and 20 pencils take each item's whole stock, which is allowed and leaves
        // both at exactly 0.
        var saved = await client.PostFormAsync("/SchStockDistribution/Create", "/SchStockDistribution/Save", new()
        {
            ["DistributionDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["AcademicYearId"] = TestData.Year(app).ToString(), ["ClassId"] = classId.ToString(),
            ["Items[0].ItemId"] = $"{book}", ["Items[0].ItemName"] = "i8 Notebook", ["Items[0].Quantity"] = "10",
            ["Items[1].ItemId"] = $"{pencil}", ["Items[1].ItemName"] = "i8 Pencil", ["Items[1].Quantity"] = "20"
        });
        Assert.Equal("/SchStockDistribution", saved.Headers.Location?.OriginalString);
        Assert.Equal([0m, 0m], app.Db(db => db.SchItems.Where(x => x.ItemId == book || x.ItemId == pencil).Select(x => x.OpStock).ToList()));
        var id = app.Db(db => db.SchStockDistributions.Single(x => x.ClassId == classId).StockDistributionId);
        var view = await client.GetPageAsync($"/SchStockDistribution/View/{id}");
        Assert.Contains("<td>i8 Notebook</td><td class=\"num\">10.00</td>", view);
        Assert.Contains("<td>i8 Pencil</td><td class=\"num\">20.00</td>", view);
    }

    /// <summary>
    /// Shared setup: an item with a stock of 10, an inward of 10 dated yesterday, and a saved
    /// distribution of 4 today through a template.
    /// </summary>
    private async Task<(HttpClient, long)> InwardAndDistribute(string tag)
    {
        var client = await app.AdminAsync();
        var classId = Class(tag);
        var item = Item(tag + " Slate", 10);
        // The inward is dated yesterday, so a fromDate of today separates it from today's
        // distribution.
        await Inward(client, tag + "-inv", DateTime.Today.AddDays(-1), (item, 10));
        var tpl = Template(tag, classId, item, 4);
        await Distribute(client, classId, tpl);
        await Save(client, classId, tpl, item, 4);
        return (client, item);
    }

    [Fact]
    public async Task Summary_ShowsInwardDistributedAndBalancePerItem()
    {
        var (client, _) = await InwardAndDistribute("i8-sum");
        var page = await client.GetPageAsync("/SchStkSummary?search=i8-sum");
        // The summary row shows inward 10, distributed 4 and balance 6, which is 10 − 4.
        Assert.Contains("<td>i8-sum Slate</td><td class=\"num\">10.00</td><td class=\"num\">4.00</td><td class=\"num\">6.00</td>", page);

        // A second item matching the search makes two pages at a page size of 1, and the page 2
        // link carries page, pageSize and search in that order.
        Item("i8-sum Extra", 0);
        var first = WebUtility.HtmlDecode(await client.GetPageAsync("/SchStkSummary?search=i8-sum&pageSize=1"));
        Assert.Contains("Page 1 of 2", first);
        Assert.Contains("page=2&pageSize=1&search=i8-sum", first);
    }

    [Fact]
    public async Task Statement_ListsRowsWithRunningBalanceOrUnknownIs404()
    {
        var (client, item) = await InwardAndDistribute("i8-st");
        var page = await client.GetPageAsync($"/SchStkStatement?itemId={item}");
        // The inward row shows in 10, out 0, balance 10. The distribution row, shown by its
        // "Books" remarks, shows in 0, out 4, balance 6. (?s) lets .* span the lines between the
        // two rows.
        Assert.Matches("i8-st-inv</td><td></td><td class=\"num\">10.00</td><td class=\"num\">0.00</td><td class=\"num\">10.00</td>(?s).*Books</td><td class=\"num\">0.00</td><td class=\"num\">4.00</td><td class=\"num\">6.00</td>", page);

        // From today, the inward row is gone, yet the distribution row still ends at 6. So the
        // earlier inward of 10 is carried into the opening balance: 10 − 4 = 6.
        var later = await client.GetPageAsync($"/SchStkStatement?itemId={item}&fromDate={DateTime.Today:yyyy-MM-dd}");
        Assert.DoesNotContain("i8-st-inv", later);
        Assert.Contains("<td class=\"num\">0.00</td><td class=\"num\">4.00</td><td class=\"num\">6.00</td>", later);

        // An item id with no row answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/SchStkStatement?itemId=999999")).StatusCode);
    }
}
