/*
 * Image row linked to its owner loosely through RelatedId and RelatedType rather than a foreign
 * key, with Order for sorting and a feature-image flag.
 */
namespace RalroVan.Domain.Entities.Media
{
    public class Image
    {
        public int Id { get; set; }
        public string ImageSrc { get; set; }
        public string Alt { get; set; }
        public virtual int RelatedId { get; set; }
        public virtual string RelatedType { get; set; }
        public int Order { get; set; }
        public bool IsFeatureImage { get; set; }
    }
}
