/*
 * Serves HTTP endpoints under api/review that list, fetch, create, edit and delete Review records
 * through one injected LibraryContext. Each write method changes tracked entities first and
 * persists them only when SaveChangesAsync completes.
 */
using Microsoft.AspNetCore.Mvc;
using TestEnvironment.Models;
using TestEnvironment.Data;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace TestEnvironment.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ReviewController : ControllerBase
    {
        private readonly LibraryContext _context;

        public ReviewController(LibraryContext context)
        {
            _context = context;
        }

        [HttpGet]
        public ActionResult<IEnumerable<Review>> GetReviews()
        {
            // Loads every review synchronously with no paging, so the response grows with the
            // table.
            return _context.Reviews.ToList();
        }

        [HttpGet("{id:int}")]
        public async Task<ActionResult<Review>> GetReviewById(int id)
        {
            // FindAsync looks up by primary key and checks entities this context already tracks
            // before querying.
            var review = await _context.Reviews.FindAsync(id);
            if (review == null)
            {
                return NotFound();
            }
            return review;
        }

        [HttpPost]
        public async Task<ActionResult> CreateReview(Review review)
        {
            _context.Reviews.Add(review);
            await _context.SaveChangesAsync();
            return Ok(review);
        }

        [HttpPut]
        public async Task<ActionResult> UpdateReview(Review review)
        {
            // The key comes from the body rather than the route; an Id matching no stored review
            // yields 404.
            var stored = await _context.Reviews.FindAsync(review.Id);
            if (stored == null)
            {
                return NotFound();
            }
            // Only Text is copied onto the tracked entity, so other fields sent in the body are
            // ignored.
            stored.Text = review.Text;
            await _context.SaveChangesAsync();
            return Ok();
        }

        [HttpDelete("{id:int}")]
        public async Task<ActionResult> DeleteReview(int id)
        {
            var review = await _context.Reviews.FindAsync(id);
            if (review == null)
            {
                return NotFound();
            }
            _context.Reviews.Remove(review);
            await _context.SaveChangesAsync();
            return Ok();
        }
    }
}
