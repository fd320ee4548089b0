/*
 * Registers the PostgreSQL-backed ErpDbContext, the school services, a PDF converter and session
 * support. At startup it applies pending migrations and runs the seeders in a fixed order, then
 * serves MVC requests through the default route.
 */
using DinkToPdf;
using DinkToPdf.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using zaldeTia.Data;
using zaldeTia.Data.Seed;
using zaldeTia.Services.Core;
using zaldeTia.Services.School;

// The code mixes local and UTC DateTime values, which Npgsql accepts only in its legacy mode.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

var builder = WebApplication.CreateBuilder(args);

// Pending-model-changes warnings are ignored so the startup Migrate call is not stopped by them.
builder.Services.AddDbContext<ErpDbContext>(options => options
    .UseNpgsql(builder.Configuration.GetConnectionString("DefaultConnection"))
    .ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning)));

builder.Services.AddScoped<IStudentService, StudentService>();
builder.Services.AddScoped<IStudentLedgerService, StudentLedgerService>();
builder.Services.AddScoped<IFeeTemplateService, FeeTemplateService>();
builder.Services.AddScoped<MenuService>();
builder.Services.AddSingleton<IConverter, WkHtmlToPdfConverter>();

// Session state uses this in-memory distributed cache as its store.
builder.Services.AddDistributedMemoryCache();
builder.Services.AddSession();
builder.Services.AddControllersWithViews();

var app = builder.Build();

// A scope is needed because the context is registered as scoped.
using (var scope = app.Services.CreateScope())
{
    var db = scope.ServiceProvider.GetRequiredService<ErpDbContext>();
    // Migrations run first so the seeders find the tables they write to.
    db.Database.Migrate();
    CoreSeed.Seed(db);
    LibrarySeed.Seed(db);
    DefaultUserSeeder.Seed(db, app.Configuration);
}

app.UseStaticFiles();
app.UseRouting();
app.UseSession();

app.MapControllerRoute(
    name: "default",
    pattern: "{controller=Home}/{action=Index}/{id?}");

app.Run();

public partial class Program { }
