using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using zaldeTia.Data;

namespace zaldeTia.Tests;

/// <summary>The real app on a PostgreSQL database of its own, dropped and migrated afresh.</summary>
public class TestApp : WebApplicationFactory<Program>
{
    private const string Server = "Host=localhost;Port=5432;Username=postgres;Password=postgres";
    private readonly string _database;

    public TestApp() : this("zaldetia_test") { }

    protected TestApp(string database)
    {
        // One database per test run, so that runs side by side do not meet.
        _database = $"{database}_{Environment.ProcessId}";
        // Npgsql reads this switch once, and this connection comes before the app's start sets it.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        DropDatabase();
    }

    private void DropDatabase()
    {
        using var conn = new NpgsqlConnection(Server + ";Database=postgres");
        conn.Open();
        using var cmd = new NpgsqlCommand($"DROP DATABASE IF EXISTS {_database} WITH (FORCE)", conn);
        cmd.ExecuteNonQuery();
    }

    public override async ValueTask DisposeAsync()
    {
        await base.DisposeAsync();
        DropDatabase();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:DefaultConnection", $"{Server};Database={_database}");
    }

    /// <summary>A browser-like client: keeps cookies, does not follow redirects.</summary>
    public HttpClient NewClient() =>
        CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false, HandleCookies = true });

    /// <summary>A client signed in as the seeded admin (still due to change the password).</summary>
    public async Task<HttpClient> AdminAsync()
    {
        var client = NewClient();
        var response = await client.PostFormAsync("/Auth/Login", "/Auth/Login",
            new() { ["Username"] = "admin", ["Password"] = "admin@123" });
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        return client;
    }

    public T Db<T>(Func<ErpDbContext, T> read)
    {
        using var scope = Services.CreateScope();
        return read(scope.ServiceProvider.GetRequiredService<ErpDbContext>());
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<TestApp> { }

public static class HttpExtensions
{
    public static async Task<string> GetPageAsync(this HttpClient client, string url)
    {
        var response = await client.GetAsync(url);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>GETs the form page for its antiforgery token, then POSTs the fields to the action.</summary>
    public static async Task<HttpResponseMessage> PostFormAsync(this HttpClient client, string formUrl, string action,
        Dictionary<string, string> fields)
    {
        var page = await client.GetPageAsync(formUrl);
        var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        fields["__RequestVerificationToken"] = token;
        return await client.PostAsync(action, new FormUrlEncodedContent(fields));
    }

    public static async Task<string> BodyAsync(this HttpResponseMessage response) =>
        WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
}
