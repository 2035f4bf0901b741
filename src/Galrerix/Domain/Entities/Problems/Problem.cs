/*
 * A reported problem entry with an id and a text description.
 */
namespace Galrerix.Domain.Entities.Problems
{
    public class Problem
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
