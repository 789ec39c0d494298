/*
 * An ASP.NET Core API controller that lists, reads, creates, renames and deletes books through an
 * injected LibraryContext, and filters books by the first letter of their title. The letter routes
 * carry no logic of their own: each passes a fixed one-character string to one private helper,
 * which queries the Books set. The write actions stage a change on the context and then call
 * SaveChangesAsync, which is the step that writes it to the store. The context field is the only
 * state, and every action uses it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TestEnvironment.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using TestEnvironment.Data;

namespace TestEnvironment.Controllers
{
    /// <summary>
    /// The [controller] token takes the class name minus "Controller", so every route below is
    /// relative to api/Book; [ApiController] binds complex parameters such as Book from the request
    /// body.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class BookController : ControllerBase
    {
        /// <summary>
        /// Set once by the constructor; Add, Remove and property changes on it stay pending until
        /// SaveChangesAsync is awaited.
        /// </summary>
        private readonly LibraryContext _context;

        public BookController(LibraryContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Materializes the whole Books set with a synchronous ToList, with no paging or filter; an
        /// empty table gives an empty list with status 200.
        /// </summary>
        [HttpGet]
        public ActionResult<IEnumerable<Book>> GetBooks()
        {
            return _context.Books.ToList();
        }

        /// <summary>
        /// The int constraint means a non-numeric id such as api/Book/abc matches no route, so this
        /// method never runs for it.
        /// </summary>
        [HttpGet("{id:int}")]
        public async Task<ActionResult<Book>> GetBookById(int id)
        {
            // FindAsync looks up by primary key, checking entities the context already tracks
            // before querying the store.
            var book = await _context.Books.FindAsync(id);
            if (book != null)
            {
                // The Book converts implicitly to ActionResult<Book>, giving a 200 response with
                // the book as the body.
                return book;
            }
            return NotFound();
        }

        /// <summary>
        /// Routes ending in a doubled letter (aa, cc, ee, gg and so on) pass the marked form of
        /// that letter, such as Ā for aa; the other routes pass the plain capital.
        /// </summary>
        [HttpGet("books/title-starting-with-a")]
        public async Task<IActionResult> GetBooksByTitleA()
        {
            return await GetBooksByTitleStartingWith("A");
        }

        [HttpGet("books/title-starting-with-aa")]
        public async Task<IActionResult> GetBooksByTitleAA()
        {
            return await GetBooksByTitleStartingWith("Ā");
        }

        [HttpGet("books/title-starting-with-b")]
        public async Task<IActionResult> GetBooksByTitleB()
        {
            return await GetBooksByTitleStartingWith("B");
        }

        [HttpGet("books/title-starting-with-c")]
        public async Task<IActionResult> GetBooksByTitleC()
        {
            return await GetBooksByTitleStartingWith("C");
        }

        [HttpGet("books/title-starting-with-cc")]
        public async Task<IActionResult> GetBooksByTitleCC()
        {
            return await GetBooksByTitleStartingWith("Č");
        }

        [HttpGet("books/title-starting-with-d")]
        public async Task<IActionResult> GetBooksByTitleD()
        {
            return await GetBooksByTitleStartingWith("D");
        }

        [HttpGet("books/title-starting-with-e")]
        public async Task<IActionResult> GetBooksByTitleE()
        {
            return await GetBooksByTitleStartingWith("E");
        }

        [HttpGet("books/title-starting-with-ee")]
        public async Task<IActionResult> GetBooksByTitleEE()
        {
            return await GetBooksByTitleStartingWith("Ē");
        }

        [HttpGet("books/title-starting-with-f")]
        public async Task<IActionResult> GetBooksByTitleF()
        {
            return await GetBooksByTitleStartingWith("F");
        }

        [HttpGet("books/title-starting-with-g")]
        public async Task<IActionResult> GetBooksByTitleG()
        {
            return await GetBooksByTitleStartingWith("G");
        }

        [HttpGet("books/title-starting-with-gg")]
        public async Task<IActionResult> GetBooksByTitleGG()
        {
            return await GetBooksByTitleStartingWith("Ģ");
        }

        [HttpGet("books/title-starting-with-h")]
        public async Task<IActionResult> GetBooksByTitleH()
        {
            return await GetBooksByTitleStartingWith("H");
        }

        [HttpGet("books/title-starting-with-i")]
        public async Task<IActionResult> GetBooksByTitleI()
        {
            return await GetBooksByTitleStartingWith("I");
        }

        [HttpGet("books/title-starting-with-ii")]
        public async Task<IActionResult> GetBooksByTitleII()
        {
            return await GetBooksByTitleStartingWith("Ī");
        }

        [HttpGet("books/title-starting-with-j")]
        public async Task<IActionResult> GetBooksByTitleJ()
        {
            return await GetBooksByTitleStartingWith("J");
        }

        [HttpGet("books/title-starting-with-k")]
        public async Task<IActionResult> GetBooksByTitleK()
        {
            return await GetBooksByTitleStartingWith("K");
        }

        [HttpGet("books/title-starting-with-kk")]
        public async Task<IActionResult> GetBooksByTitleKK()
        {
            return await GetBooksByTitleStartingWith("Ķ");
        }

        [HttpGet("books/title-starting-with-l")]
        public async Task<IActionResult> GetBooksByTitleL()
        {
            return await GetBooksByTitleStartingWith("L");
        }

        [HttpGet("books/title-starting-with-ll")]
        public async Task<IActionResult> GetBooksByTitleLL()
        {
            return await GetBooksByTitleStartingWith("Ļ");
        }

        [HttpGet("books/title-starting-with-m")]
        public async Task<IActionResult> GetBooksByTitleM()
        {
            return await GetBooksByTitleStartingWith("M");
        }

        [HttpGet("books/title-starting-with-n")]
        public async Task<IActionResult> GetBooksByTitleN()
        {
            return await GetBooksByTitleStartingWith("N");
        }

        [HttpGet("books/title-starting-with-nn")]
        public async Task<IActionResult> GetBooksByTitleNN()
        {
            return await GetBooksByTitleStartingWith("Ņ");
        }

        [HttpGet("books/title-starting-with-o")]
        public async Task<IActionResult> GetBooksByTitleO()
        {
            return await GetBooksByTitleStartingWith("O");
        }

        [HttpGet("books/title-starting-with-p")]
        public async Task<IActionResult> GetBooksByTitleP()
        {
            return await GetBooksByTitleStartingWith("P");
        }

        [HttpGet("books/title-starting-with-r")]
        public async Task<IActionResult> GetBooksByTitleR()
        {
            return await GetBooksByTitleStartingWith("R");
        }

        [HttpGet("books/title-starting-with-s")]
        public async Task<IActionResult> GetBooksByTitleS()
        {
            return await GetBooksByTitleStartingWith("S");
        }

        [HttpGet("books/title-starting-with-ss")]
        public async Task<IActionResult> GetBooksByTitleSS()
        {
            return await GetBooksByTitleStartingWith("Š");
        }

        [HttpGet("books/title-starting-with-t")]
        public async Task<IActionResult> GetBooksByTitleT()
        {
            return await GetBooksByTitleStartingWith("T");
        }

        [HttpGet("books/title-starting-with-u")]
        public async Task<IActionResult> GetBooksByTitleU()
        {
            return await GetBooksByTitleStartingWith("U");
        }

        [HttpGet("books/title-starting-with-uu")]
        public async Task<IActionResult> GetBooksByTitleUU()
        {
            return await GetBooksByTitleStartingWith("Ū");
        }

        [HttpGet("books/title-starting-with-v")]
        public async Task<IActionResult> GetBooksByTitleV()
        {
            return await GetBooksByTitleStartingWith("V");
        }

        [HttpGet("books/title-starting-with-z")]
        public async Task<IActionResult> GetBooksByTitleZ()
        {
            return await GetBooksByTitleStartingWith("Z");
        }

        [HttpGet("books/title-starting-with-zz")]
        public async Task<IActionResult> GetBooksByTitleZZ()
        {
            return await GetBooksByTitleStartingWith("Ž");
        }

        /// <summary>
        /// Serves all the title-starting-with routes. SQLite folds case only for ASCII letters, so
        /// the title's start is compared with the letter's capital and small forms.
        /// </summary>
        private async Task<IActionResult> GetBooksByTitleStartingWith(string letter)
        {
            // The invariant culture keeps the case mapping the same on every server; for "Č" this
            // yields "Č" here and "č" below, and for "A" it yields "A" and "a".
            string capital = letter.ToUpperInvariant();
            string small = letter.ToLowerInvariant();
            // A title matches if it begins with either form, so with "A" both "Apple" and "apple"
            // are returned, while "Ápple" is not, because only the two forms computed above are
            // tested; no match gives an empty list with status 200.
            return Ok(await _context.Books
                .Where(b => b.Title.StartsWith(capital) || b.Title.StartsWith(small))
                .ToListAsync());
        }

        /// <summary>
        /// The book comes from the request body and is added as a new entity; the same instance
        /// that was saved is returned with status 200.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> CreateBook(Book book)
        {
            _context.Books.Add(book);
            await _context.SaveChangesAsync();
            return Ok(book);
        }

        /// <summary>
        /// The key is read from the body's Id rather than from the route, so a body whose Id is not
        /// stored gets 404.
        /// </summary>
        [HttpPut]
        public async Task<ActionResult> UpdateBook(Book book)
        {
            var stored = await _context.Books.FindAsync(book.Id);
            if (stored != null)
            {
                // Only Title is copied onto the tracked entity; every other field in the request
                // body is ignored, and SaveChangesAsync writes the changed title.
                stored.Title = book.Title;
                await _context.SaveChangesAsync();
                return Ok();
            }
            return NotFound();
        }

        /// <summary>
        /// Deletes by key: the entity is loaded first so it can be passed to Remove, and an unknown
        /// id returns 404 without touching the store.
        /// </summary>
        [HttpDelete("{id:int}")]
        public async Task<ActionResult> DeleteBook(int id)
        {
            var book = await _context.Books.FindAsync(id);
            if (book != null)
            {
                // Remove only marks the entity as deleted; the row goes away when the following
                // SaveChangesAsync completes.
                _context.Books.Remove(book);
                await _context.SaveChangesAsync();
                return Ok();
            }
            return NotFound();
        }
    }
}
