/*
 * Drives the user-administration and company-profile pages end to end through HTTP clients from
 * the shared TestApp, then confirms each effect in the database and through the login flow. Users
 * are created under a random tag so tests sharing the database never clash, and rows are read back
 * through app.Db. A saved form is judged by the redirect target in the Location header, and a
 * successful login by LoginAsync returning a target rather than null.
 */
using System.Net;
using zaldeTia.Data.Tables.Core;

namespace zaldeTia.Tests;

[Collection("app")]
public class CoreTests(TestApp app)
{
    /// <summary>
    /// A "u" followed by eight hex characters of a new GUID, giving a fresh user name on every
    /// call.
    /// </summary>
    private static string Tag() => "u" + Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Inserts a user directly into the table with a BCrypt hash of the password, so the app's
    /// login can check it without going through the create page.
    /// </summary>
    private CoreUser User(string name, string password) => app.Db(db =>
    {
        var user = new CoreUser { UserName = name, DisplayName = "Name " + name, PasswordHash = BCrypt.Net.BCrypt.HashPassword(password), CreatedAt = DateTime.Now };
        db.CoreUsers.Add(user);
        db.SaveChanges();
        return user;
    });

    private CoreUser Read(int id) => app.Db(db => db.CoreUsers.Single(u => u.UserId == id));

    /// <summary>
    /// Posts the login form from a fresh anonymous client and returns where the app redirects. Null
    /// means there was no redirect, which these tests treat as a refused login.
    /// </summary>
    private async Task<string?> LoginAsync(string name, string password)
    {
        var response = await app.NewClient().PostFormAsync("/Auth/Login", "/Auth/Login", new() { ["Username"] = name, ["Password"] = password });
        return response.Headers.Location?.OriginalString;
    }

    [Fact]
    public async Task CreateEdit_AddsUserWhoCanLogIn_RefusesTakenName_EditsFields()
    {
        var client = await app.AdminAsync();
        var name = Tag();
        // The create post carries no UserId; a redirect back to the list means the user was saved
        // with a password that works.
        var added = await client.PostFormAsync("/CoreUser/CreateEdit", "/CoreUser/CreateEdit",
            new() { ["UserName"] = name, ["DisplayName"] = "New " + name, ["Password"] = "pw-" + name });
        Assert.Equal("/CoreUser", added.Headers.Location?.OriginalString);
        Assert.Equal("/Dashboard", await LoginAsync(name, "pw-" + name));

        var noPassword = Tag();
        // A user created without a password keeps a null hash, so no password, not even a guessed
        // one, logs in.
        await client.PostFormAsync("/CoreUser/CreateEdit", "/CoreUser/CreateEdit", new() { ["UserName"] = noPassword });
        Assert.Null(await LoginAsync(noPassword, "123"));
        Assert.Null(app.Db(db => db.CoreUsers.Single(u => u.UserName == noPassword).PasswordHash));

        // Reusing the first name is refused, and the form comes back with the message instead of a
        // redirect.
        var taken = await client.PostFormAsync("/CoreUser/CreateEdit", "/CoreUser/CreateEdit", new() { ["UserName"] = name, ["Password"] = "x" });
        Assert.Contains("UserName already exists.", await taken.BodyAsync());

        var id = app.Db(db => db.CoreUsers.Single(u => u.UserName == name).UserId);
        var form = await client.GetPageAsync($"/CoreUser/CreateEdit/{id}");
        Assert.Contains("New " + name, form);
        // The id travels both in the route and in the form; every field is replaced, and the new
        // password must then log in.
        var edited = await client.PostFormAsync($"/CoreUser/CreateEdit/{id}", "/CoreUser/CreateEdit", new()
        {
            ["UserId"] = id.ToString(), ["UserName"] = name, ["DisplayName"] = "Edited", ["EmailId"] = "e@x.in",
            ["MobileNo"] = "9000", ["IsAdmin"] = "true", ["Password"] = "new-" + name
        });
        Assert.Equal(HttpStatusCode.Redirect, edited.StatusCode);
        var user = Read(id);
        Assert.Equal(("Edited", "e@x.in", "9000", true), (user.DisplayName, user.EmailId, user.MobileNo, user.IsAdmin));
        Assert.Equal("/Dashboard", await LoginAsync(name, "new-" + name));
    }

    [Fact]
    public async Task Index_ListsUsersWithLinks_DeleteTakesUserOffIt()
    {
        var client = await app.AdminAsync();
        var user = User(Tag(), "pw");
        var list = await client.GetPageAsync("/CoreUser");
        Assert.Contains(user.UserName!, list);
        foreach (var action in new[] { "CreateEdit", "ChangePassword", "ResetPassword", "Delete" })
            Assert.Contains($"/CoreUser/{action}/{user.UserId}\"", list);

        // Delete answers 405 to a GET, so only a POST removes a user, and the row is still intact
        // afterwards.
        Assert.Equal(HttpStatusCode.MethodNotAllowed, (await client.GetAsync($"/CoreUser/Delete/{user.UserId}")).StatusCode);
        Assert.False(Read(user.UserId).IsDeleted);
        var deleted = await client.PostFormAsync("/CoreUser", $"/CoreUser/Delete/{user.UserId}", new());
        Assert.Equal("/CoreUser", deleted.Headers.Location?.OriginalString);
        // Deletion is soft: the row stays with IsDeleted set, yet it drops off the list and can no
        // longer log in.
        Assert.True(Read(user.UserId).IsDeleted);
        Assert.DoesNotContain(user.UserName!, await client.GetPageAsync("/CoreUser"));
        Assert.Null(await LoginAsync(user.UserName!, "pw"));
    }

    [Fact]
    public async Task ResetPassword_AdminOnly_SetsShownPasswordToBeChangedAtLogin()
    {
        var client = await app.AdminAsync();
        var user = User(Tag(), "pw");
        var url = $"/CoreUser/ResetPassword/{user.UserId}";
        Assert.Equal(HttpStatusCode.MethodNotAllowed, (await client.GetAsync(url)).StatusCode);
        // A POST from an anonymous client gets 403, and the login that follows proves the password
        // was left as it was.
        Assert.Equal(HttpStatusCode.Forbidden, (await app.NewClient().PostFormAsync("/CoreUser", url, new())).StatusCode);
        Assert.Equal("/Dashboard", await LoginAsync(user.UserName!, "pw"));

        var reset = await client.PostFormAsync("/CoreUser", url, new());
        Assert.Equal("/CoreUser", reset.Headers.Location?.OriginalString);
        Assert.True(Read(user.UserId).MustChangePassword);
        // The new password appears only in the list page's message. The page is HTML-decoded first
        // because the quotes around the password may arrive encoded.
        var shown = System.Text.RegularExpressions.Regex.Match(WebUtility.HtmlDecode(await client.GetPageAsync("/CoreUser")), "Password reset to '([^']+)'").Groups[1].Value;
        Assert.Null(await LoginAsync(user.UserName!, "123"));
        // The reset password logs in, but the login lands on MyPassword rather than Dashboard
        // because MustChangePassword is set.
        Assert.Equal("/CoreUser/MyPassword", await LoginAsync(user.UserName!, shown));
    }

    [Fact]
    public async Task ChangePassword_RefusesWrongOldOrMismatch_ThenChanges()
    {
        var client = await app.AdminAsync();
        var user = User(Tag(), "old-pw");
        var url = $"/CoreUser/ChangePassword/{user.UserId}";
        // Only the old and confirm fields vary; NewPassword is always "new-pw".
        Dictionary<string, string> Form(string old, string confirm) =>
            new() { ["UserId"] = user.UserId.ToString(), ["OldPassword"] = old, ["NewPassword"] = "new-pw", ["ConfirmPassword"] = confirm };

        var mismatch = await client.PostFormAsync(url, "/CoreUser/ChangePassword", Form("old-pw", "other"));
        Assert.Contains("Passwords do not match.", await mismatch.BodyAsync());
        var wrong = await client.PostFormAsync(url, "/CoreUser/ChangePassword", Form("bad", "new-pw"));
        Assert.Contains("Old password incorrect.", await wrong.BodyAsync());
        // Neither refused attempt may change the stored password.
        Assert.Equal("/Dashboard", await LoginAsync(user.UserName!, "old-pw"));

        var changed = await client.PostFormAsync(url, "/CoreUser/ChangePassword", Form("old-pw", "new-pw"));
        Assert.Equal("/CoreUser", changed.Headers.Location?.OriginalString);
        Assert.Equal("/Dashboard", await LoginAsync(user.UserName!, "new-pw"));
    }

    [Fact]
    public async Task Company_SavesProfileThenEditsIt()
    {
        var client = await app.AdminAsync();
        var tag = Tag();
        // The same form is posted twice, first to create the profile and then with a new name.
        // Single then proves that the second post edited the one company row instead of adding
        // another.
        foreach (var name in new[] { "School " + tag, "Edited " + tag })
        {
            var saved = await client.PostFormAsync("/CoreCompany", "/CoreCompany", new() { ["CompanyName"] = name, ["City"] = "Pune", ["GSTNo"] = "GST" + tag });
            Assert.Equal("/CoreCompany", saved.Headers.Location?.OriginalString);
        }
        var company = app.Db(db => db.CoreCompanies.Single());
        Assert.Equal(("Edited " + tag, "Pune", "GST" + tag), (company.CompanyName, company.City, company.GSTNo));
        Assert.Contains("Edited " + tag, await client.GetPageAsync("/CoreCompany"));
    }
}
