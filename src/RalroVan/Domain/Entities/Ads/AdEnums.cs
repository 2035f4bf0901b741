using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.Ads
{
    /// <summary>
    /// The API lists Accepted ads.
    /// </summary>
    public enum AdStatus
    {
        Pending,
        Accepted = 1,
        Edited,
        Confirmed
    }

    public enum AdType
    {
        Normal,
        Divar,
        OfficeAd
    }

    /// <summary>
    /// Members are lower case to match the names in Car.BodyTypeEnglish.
    /// </summary>
    public enum BodyType
    {
        [Display(Name = "کروک")] convertible = 0,
        [Display(Name = "شاسی بلند")] suv = 1,
        [Display(Name = "کوپه")] coupe = 2,
        [Display(Name = "سدان")] sedan = 3,
        [Display(Name = "هاچبک")] hatchback = 4,
        [Display(Name = "وانت")] pickup = 5
    }

    public enum BodyStatus
    {
        Headlight,
        SecondColorAppearance
    }

    public enum DocStatus
    {
        Free,
        Mortgaged
    }
}
