/*
 * Web host that registers the controllers and LibraryContext on the "Library" SQLite connection
 * string, creates the database schema at startup, then serves the controllers.
 */
using Microsoft.EntityFrameworkCore;
using TestEnvironment.Data;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers();
builder.Services.AddDbContext<LibraryContext>(options =>
    options.UseSqlite(builder.Configuration.GetConnectionString("Library")));

var app = builder.Build();
// The context is scoped, so a scope is needed to resolve it. EnsureCreated builds tables from the
// model and uses no migrations.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<LibraryContext>().Database.EnsureCreated();
}
app.MapControllers();
app.Run();

/// <summary>
/// Lets WebApplicationFactory&lt;Program&gt; in the tests reach this program.
/// </summary>
public partial class Program { }
