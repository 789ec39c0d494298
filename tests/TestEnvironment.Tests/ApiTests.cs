/*
 * End-to-end tests of the book and review API. Each test starts the real Program in memory through
 * WebApplicationFactory and points its Library connection string at a SQLite file in a fresh temp
 * folder. The tests then talk to the app over HttpClient. xUnit builds a new class instance per
 * test, so the constructor and Dispose give every test its own empty database. Create posts an
 * item and returns the server's copy, whose Id the later GET, PUT and DELETE calls reuse.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using TestEnvironment.Models;
using Xunit;

namespace TestEnvironment.Tests
{
    /// <summary>
    /// Drives the web API through its HTTP pipeline; each test gets a throwaway SQLite file.
    /// </summary>
    public class ApiTests : IDisposable
    {
        /// <summary>
        /// This is a field initializer, so it runs before the constructor and the connection string
        /// below can already point into the folder. CreateTempSubdirectory appends a random name to
        /// "books-", so concurrent tests never share a folder.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("books-").FullName;
        private readonly WebApplicationFactory<Program> _factory;
        private readonly HttpClient _client;

        public ApiTests()
        {
            // The Library connection string is overridden with a books.db file inside this test's
            // folder, so each test works on its own database.
            _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
                builder.UseSetting("ConnectionStrings:Library", $"Data Source={Path.Combine(_folder, "books.db")}"));
            // CreateClient starts the host, which runs Program including EnsureCreated. The
            // client's base address reaches the in-memory server, which is why the tests use
            // relative URLs.
            _client = _factory.CreateClient();
        }

        /// <summary>
        /// The order matters. Disposing the factory stops the host first. Then ClearAllPools closes
        /// the pooled SQLite connections that would keep books.db open. Only then can the folder be
        /// deleted recursively.
        /// </summary>
        public void Dispose()
        {
            _factory.Dispose();
            SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Posts item as JSON, requires 200 OK and deserializes the response body back to T, so
        /// callers get the Id the server assigned.
        /// </summary>
        private async Task<T> Create<T>(string url, T item)
        {
            var response = await _client.PostAsJsonAsync(url, item);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return (await response.Content.ReadFromJsonAsync<T>())!;
        }

        [Fact]
        public async Task Books_ListGetCreateUpdateDelete()
        {
            var book = await Create("api/Book", new Book { Title = "Avots" });
            // The posted Book had Id 0, so a positive Id shows the server assigned the key.
            Assert.True(book.Id > 0);
            Assert.Equal("Avots", book.Title);
            // Assert.Single also requires exactly one book in the list, which holds only because
            // every test starts on an empty database.
            Assert.Equal("Avots", Assert.Single((await _client.GetFromJsonAsync<Book[]>("api/Book"))!).Title);

            book.Title = "Avoti";
            // The PUT carries the Id in the body, not in the URL. The GET by Id that follows
            // checks that the new title was stored.
            Assert.Equal(HttpStatusCode.OK, (await _client.PutAsJsonAsync("api/Book", book)).StatusCode);
            Assert.Equal("Avoti", (await _client.GetFromJsonAsync<Book>($"api/Book/{book.Id}"))!.Title);

            Assert.Equal(HttpStatusCode.OK, (await _client.DeleteAsync($"api/Book/{book.Id}")).StatusCode);
            Assert.Empty((await _client.GetFromJsonAsync<Book[]>("api/Book"))!);
        }

        [Fact]
        public async Task Reviews_ListGetCreateUpdateDelete()
        {
            var review = await Create("api/Review", new Review { Text = "Laba" });
            Assert.True(review.Id > 0);
            Assert.Equal("Laba", review.Text);
            Assert.Equal("Laba", Assert.Single((await _client.GetFromJsonAsync<Review[]>("api/Review"))!).Text);

            // The non-ASCII letter checks that text survives the JSON and SQLite round trip
            // unchanged.
            review.Text = "Ļoti laba";
            Assert.Equal(HttpStatusCode.OK, (await _client.PutAsJsonAsync("api/Review", review)).StatusCode);
            Assert.Equal("Ļoti laba", (await _client.GetFromJsonAsync<Review>($"api/Review/{review.Id}"))!.Text);

            Assert.Equal(HttpStatusCode.OK, (await _client.DeleteAsync($"api/Review/{review.Id}")).StatusCode);
            Assert.Empty((await _client.GetFromJsonAsync<Review[]>("api/Review"))!);
        }

        [Theory]
        [InlineData("api/Book")]
        [InlineData("api/Review")]
        public async Task AbsentId_Answers404(string url)
        {
            // 99 is an Id that no test creates in its empty database, so all three calls must find
            // nothing.
            Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"{url}/99")).StatusCode);
            // The anonymous body carries both title and text, so it is a valid Book and a valid
            // Review. Expecting 404 rather than 400 means validation passes and only the missing
            // row fails.
            Assert.Equal(HttpStatusCode.NotFound,
                (await _client.PutAsJsonAsync(url, new { id = 99, title = "x", text = "x" })).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await _client.DeleteAsync($"{url}/99")).StatusCode);
        }

        [Theory]
        [InlineData("api/Book")]
        [InlineData("api/Review")]
        public async Task EmptyRequiredField_Answers400(string url)
        {
            // Both fields are empty, so the Required field of whichever model the route binds
            // fails, and the test expects 400.
            var response = await _client.PostAsJsonAsync(url, new { title = "", text = "" });
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }

        [Fact]
        public async Task TitleStartingWith_AAndAA_AnswerDifferentBooks()
        {
            // The titles start with Ā, ā, A, a and B in mixed case. The two routes must tell the
            // macron letter from the plain one while ignoring case, and Bite must appear in
            // neither.
            foreach (var title in new[] { "Ābols", "ābele", "Avots", "avene", "Bite" })
            {
                await Create("api/Book", new Book { Title = title });
            }

            var withAA = await _client.GetFromJsonAsync<Book[]>("api/Book/books/title-starting-with-aa");
            var withA = await _client.GetFromJsonAsync<Book[]>("api/Book/books/title-starting-with-a");
            // Assert.Equal compares sequences in order, so each route must return its books in the
            // order they were created.
            Assert.Equal(new[] { "Ābols", "ābele" }, withAA!.Select(b => b.Title));
            Assert.Equal(new[] { "Avots", "avene" }, withA!.Select(b => b.Title));
        }
    }
}
