using System.Collections.Generic;
using System.Threading.Tasks;
using TestEnvironment.Models;
using Microsoft.AspNetCore.Mvc;

namespace TestEnvironment.Controllers
{
    /// <summary>
    /// [controller] takes the class name minus "Controller", so every route here starts with
    /// api/Book. [ApiController] requires attribute routing and returns 400 on an invalid model
    /// before any action runs.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class BookController : ControllerBase
    {
        /// <summary>
        /// This action is synchronous, unlike the others. Its
        /// ActionResult&lt;IEnumerable&lt;Book&gt;&gt; lets the action return either a list or a
        /// status result.
        /// </summary>
        [HttpGet]
        public ActionResult<IEnumerable<Book>> GetBooks()
        {
            return NotFound();
        }

        /// <summary>
        /// The int constraint means a segment like api/Book/abc never reaches this action. Routing
        /// answers 404 itself, so a caller cannot tell that 404 from this action's own NotFound.
        /// </summary>
        [HttpGet("{id:int}")]
        public async Task<ActionResult<Book>> GetBookById(int id)
        {
            return NotFound();
        }

        /// <summary>
        /// The fixed lookups sit under api/Book/books/, so they cannot collide with the {id:int}
        /// routes. Only the listed prefixes exist. A path for any other letter, such as q, gets a
        /// routing 404.
        /// </summary>
        [HttpGet("books/title-starting-with-a")]
        public async Task<IActionResult> GetBooksByTitleA()
        {
            return NotFound();
        }

        /// <summary>
        /// This is a separate literal route, not a case-insensitive or repeated-letter variant of
        /// the single-letter route. The "aa" and "a" paths match independently.
        /// </summary>
        [HttpGet("books/title-starting-with-aa")]
        public async Task<IActionResult> GetBooksByTitleAA()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-b")]
        public async Task<IActionResult> GetBooksByTitleB()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-c")]
        public async Task<IActionResult> GetBooksByTitleC()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-cc")]
        public async Task<IActionResult> GetBooksByTitleCC()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-d")]
        public async Task<IActionResult> GetBooksByTitleD()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-e")]
        public async Task<IActionResult> GetBooksByTitleE()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-ee")]
        public async Task<IActionResult> GetBooksByTitleEE()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-f")]
        public async Task<IActionResult> GetBooksByTitleF()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-g")]
        public async Task<IActionResult> GetBooksByTitleG()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-gg")]
        public async Task<IActionResult> GetBooksByTitleGG()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-h")]
        public async Task<IActionResult> GetBooksByTitleH()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-i")]
        public async Task<IActionResult> GetBooksByTitleI()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-ii")]
        public async Task<IActionResult> GetBooksByTitleII()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-j")]
        public async Task<IActionResult> GetBooksByTitleJ()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-k")]
        public async Task<IActionResult> GetBooksByTitleK()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-kk")]
        public async Task<IActionResult> GetBooksByTitleKK()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-l")]
        public async Task<IActionResult> GetBooksByTitleL()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-ll")]
        public async Task<IActionResult> GetBooksByTitleLL()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-m")]
        public async Task<IActionResult> GetBooksByTitleM()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-n")]
        public async Task<IActionResult> GetBooksByTitleN()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-nn")]
        public async Task<IActionResult> GetBooksByTitleNN()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-o")]
        public async Task<IActionResult> GetBooksByTitleO()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-p")]
        public async Task<IActionResult> GetBooksByTitleP()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-r")]
        public async Task<IActionResult> GetBooksByTitleR()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-s")]
        public async Task<IActionResult> GetBooksByTitleS()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-ss")]
        public async Task<IActionResult> GetBooksByTitleSS()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-t")]
        public async Task<IActionResult> GetBooksByTitleT()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-u")]
        public async Task<IActionResult> GetBooksByTitleU()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-uu")]
        public async Task<IActionResult> GetBooksByTitleUU()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-v")]
        public async Task<IActionResult> GetBooksByTitleV()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-z")]
        public async Task<IActionResult> GetBooksByTitleZ()
        {
            return NotFound();
        }

        [HttpGet("books/title-starting-with-zz")]
        public async Task<IActionResult> GetBooksByTitleZZ()
        {
            return NotFound();
        }

        /// <summary>
        /// With [ApiController], the Book parameter is bound from the JSON body. A malformed body
        /// or failed validation yields 400 before this body executes.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> CreateBook(Book book)
        {
            return NotFound();
        }

        /// <summary>
        /// The route has no id segment, so the book to change can only be identified from the body.
        /// A PUT to api/Book/5 does not match this action.
        /// </summary>
        [HttpPut]
        public async Task<ActionResult> UpdateBook(Book book)
        {
            return NotFound();
        }

        /// <summary>
        /// This shares its template with GetBookById. The HTTP verb alone picks between them, so
        /// changing either template affects only that verb.
        /// </summary>
        [HttpDelete("{id:int}")]
        public async Task<ActionResult> DeleteBook(int id)
        {
            return NotFound();
        }
    }
}
