using Microsoft.AspNetCore.Http;

namespace Galrerix.WebSite.Areas.AdminCP
{
    /// <summary>
    /// The admin's product edit form: OldImages are the stored file names, Images new uploads that
    /// replace them.
    /// </summary>
    public class EditProductViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public DateTime CreateDate { get; set; }
        public long Price { get; set; }
        public int ProductCategoryId { get; set; }
        public int ProductCarCategoryId { get; set; }
        public List<string> OldImages { get; set; }
        public List<IFormFile> Images { get; set; }
    }
}
