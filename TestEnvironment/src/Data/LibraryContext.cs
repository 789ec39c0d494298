/*
 * Entity Framework Core context that maps the Book and Review models to the Books and Reviews
 * tables. Program binds it to SQLite and the API tests use it through HTTP.
 */
using Microsoft.EntityFrameworkCore;
using TestEnvironment.Models;

namespace TestEnvironment.Data
{
    /// <summary>
    /// The SQLite store behind both controllers.
    /// </summary>
    public class LibraryContext : DbContext
    {
        public LibraryContext(DbContextOptions<LibraryContext> options) : base(options)
        {
        }

        public DbSet<Book> Books => Set<Book>();

        public DbSet<Review> Reviews => Set<Review>();
    }
}
