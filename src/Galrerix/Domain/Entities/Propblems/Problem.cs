namespace Galrerix.Domain.Entities.Propblems
{
    public class Problem
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
