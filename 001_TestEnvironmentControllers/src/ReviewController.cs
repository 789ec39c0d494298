using Microsoft.AspNetCore.Mvc;
using TestEnvironment.Models;
using TestEnvironment.Data;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace TestEnvironment.Controllers
{
    /// <summary>
    /// ApiController binds Review parameters from the JSON body and answers 400 on model-validation
    /// failure before any action runs.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class ReviewController : ControllerBase
    {
        [HttpGet]
        public ActionResult<IEnumerable<Review>> GetReviews()
        {
            return new List<Review>();
        }

        /// <summary>
        /// The int constraint means a non-numeric segment matches no route and yields 404, not a
        /// binding error.
        /// </summary>
        [HttpGet("{id:int}")]
        public async Task<ActionResult<Review>> GetReviewById(int id)
        {
            return new Review();
        }

        [HttpPost]
        public async Task<ActionResult> CreateReview(Review review)
        {
            return Ok();
        }

        /// <summary>
        /// No route id; the target review is identified only by the body.
        /// </summary>
        [HttpPut]
        public async Task<ActionResult> UpdateReview(Review review)
        {
            return Ok();
        }

        [HttpDelete("{id:int}")]
        public async Task<ActionResult> DeleteReview(int id)
        {
            return Ok();
        }
    }
}
