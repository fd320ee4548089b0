/*
 * Checks startup, seeding and sign-in against three separately built TestApp hosts. The shared
 * "app" one covers migration, seed data and the module dashboards. A LoginApp fixture gets its
 * admin password changed, so that change stays away from the admin login the other classes use. A
 * NoPasswordApp starts with an empty DefaultPassword setting.
 */
using System.Net;
using Microsoft.EntityFrameworkCore;

namespace zaldeTia.Tests;

[Collection("app")]
public class StartTests(TestApp app)
{
    [Fact]
    public async Task Start_MigratesSeedsAndServesLogin()
    {
        // A new client has no sign-in, so this request proves the login page is served and
        // contains its password field.
        var page = await app.NewClient().GetPageAsync("/Auth/Login");
        Assert.Contains("name=\"Password\"", page);

        // A single Db call reads the module codes, the menu count, the user names and the config
        // keys together.
        var (modules, menus, users, configs) = app.Db(db => (
            db.SysModules.Select(m => m.ModuleCode).OrderBy(c => c).ToList(),
            db.SysMenus.Count(),
            db.CoreUsers.Select(u => u.UserName).ToList(),
            db.LibConfigs.Select(c => c.ConfigKey).ToList()));
        // Module codes are sorted before the comparison, so the list must match these two exactly.
        Assert.Equal(["LIBRARY", "SCHOOL"], modules);
        Assert.True(menus > 40);
        Assert.Contains("admin", users);
        Assert.Contains("Issue.DefaultLoanDays", configs);
    }

    [Fact]
    public async Task Dashboard_OpensSchoolAndLibraryWithTheirMenus()
    {
        var client = await app.AdminAsync();

        // The redirect is read from Location rather than followed, and each module home page is
        // then fetched separately.
        var school = await client.GetAsync("/Dashboard/Select?module=School");
        Assert.Equal("/SchoolHome", school.Headers.Location?.OriginalString);
        var schoolPage = await client.GetPageAsync("/SchoolHome");
        Assert.Contains("Academic Year", schoolPage);
        Assert.Contains("Fee Collection", schoolPage);

        var library = await client.GetAsync("/Dashboard/Select?module=Library");
        Assert.Equal("/LibraryHome", library.Headers.Location?.OriginalString);
        var libraryPage = await client.GetPageAsync("/LibraryHome");
        Assert.Contains("Recent Activity", libraryPage);
        Assert.Contains("Book Titles", libraryPage);
    }
}

public class LoginApp() : TestApp("zaldetia_test_login");

/// <summary>
/// IClassFixture gives this class its own LoginApp. The Single call on CoreUsers relies on admin
/// being the only user there.
/// </summary>
public class LoginTests(LoginApp app) : IClassFixture<LoginApp>
{
    private static Dictionary<string, string> Login(string password) => new() { ["Username"] = "admin", ["Password"] = password };

    [Fact]
    public async Task Login_ChangesPasswordAtFirstLoginThenGoesToDashboard()
    {
        var client = app.NewClient();
        // A wrong password re-renders the login page with the message.
        var wrong = await client.PostFormAsync("/Auth/Login", "/Auth/Login", Login("nope"));
        Assert.Contains("Invalid username or password", await wrong.BodyAsync());

        // The first login with the seeded default password is sent to the password change page
        // instead of the dashboard.
        var first = await client.PostFormAsync("/Auth/Login", "/Auth/Login", Login("admin@123"));
        Assert.Equal("/CoreUser/MyPassword", first.Headers.Location?.OriginalString);

        // A confirmation that differs from the new password is refused.
        var mismatch = await client.PostFormAsync("/CoreUser/MyPassword", "/CoreUser/MyPassword",
            new() { ["OldPassword"] = "admin@123", ["NewPassword"] = "secret1", ["ConfirmPassword"] = "secret2" });
        Assert.Contains("Passwords do not match.", await mismatch.BodyAsync());

        // A matching change leads to the dashboard and clears MustChangePassword in the database.
        var changed = await client.PostFormAsync("/CoreUser/MyPassword", "/CoreUser/MyPassword",
            new() { ["OldPassword"] = "admin@123", ["NewPassword"] = "secret1", ["ConfirmPassword"] = "secret1" });
        Assert.Equal("/Dashboard", changed.Headers.Location?.OriginalString);
        Assert.False(app.Db(db => db.CoreUsers.Single().MustChangePassword));

        // A new client with no earlier sign-in proves the new password works and no longer forces
        // a change.
        var next = app.NewClient();
        var second = await next.PostFormAsync("/Auth/Login", "/Auth/Login", Login("secret1"));
        Assert.Equal("/Dashboard", second.Headers.Location?.OriginalString);
        Assert.Equal(HttpStatusCode.OK, (await next.GetAsync("/Dashboard")).StatusCode);

        // After logout, the dashboard redirects back to the login page.
        await next.GetAsync("/Auth/Logout");
        var after = await next.GetAsync("/Dashboard");
        Assert.Equal("/Auth/Login", after.Headers.Location?.OriginalString);
    }
}

public class NoPasswordApp() : TestApp("zaldetia_test_nopassword")
{
    /// <summary>
    /// Calls base first, so the empty DefaultPassword is applied after whatever the base
    /// configuration sets.
    /// </summary>
    protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        builder.UseSetting("DefaultPassword", "");
    }
}

public class NoPasswordTests(NoPasswordApp app) : IClassFixture<NoPasswordApp>
{
    /// <summary>
    /// With no default password, creating a client, and with it starting the host, is expected to
    /// throw InvalidOperationException.
    /// </summary>
    [Fact]
    public void Start_WithoutDefaultPasswordSeedsNoUser() =>
        Assert.Throws<InvalidOperationException>(() => app.NewClient());
}
