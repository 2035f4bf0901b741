/*
 * Describes one image upload for an ad, mirroring ExhibitionAdImage but carrying the file itself
 * instead of a stored name.
 */
using Microsoft.AspNetCore.Http;

namespace RalroVan.Domain.ViewModels.Ad
{
    public class CreateAdImageRequest
    {
        public IFormFile? ImageName { get; set; }
        public string? ImageAlt { get; set; }
        public bool IsDefaultImage { get; set; }
        public int Order { get; set; }
    }
}
