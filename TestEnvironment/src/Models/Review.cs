/*
 * Review entity: an Id key and a Text that model validation requires non-empty.
 */
using System.ComponentModel.DataAnnotations;

namespace TestEnvironment.Models
{
    public class Review
    {
        public int Id { get; set; }

        [Required]
        public string Text { get; set; } = string.Empty;
    }
}
