/*
 * An image of an ad: the stored file name and alt text, whether it is the default image, and its
 * place in the ad's order.
 */
namespace RalroVan.Domain.Entities.Ads
{
    public class AdImage
    {
        public int Id { get; set; }
        public Ad Ad { get; set; }
        public int AdId { get; set; }
        public string ImageName { get; set; }
        public string ImageAlt { get; set; }
        public bool IsDefaultImage { get; set; }
        public int Order { get; set; }
    }
}
