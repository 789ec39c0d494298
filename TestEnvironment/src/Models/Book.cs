/*
 * Book entity: an Id key and a Title that model validation requires non-empty.
 */
using System.ComponentModel.DataAnnotations;

namespace TestEnvironment.Models
{
    public class Book
    {
        public int Id { get; set; }

        [Required]
        public string Title { get; set; } = string.Empty;
    }
}
