/*
 * Input shapes for creating and editing car ads: CreateAdRequest carries validation attributes for
 * the create form, EditAdRequest repeats the fields with an Id and no validation, and images split
 * into existing ones (EditAdImageRequest) and new ones (CreateAdImageRequest). Required only
 * rejects null and blank strings, so on the many non-nullable int, long and enum fields here it
 * never fails, and an absent value arrives as 0.
 */
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Cars;
using Microsoft.AspNetCore.Http;

using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.Ad
{
    public class CreateAdRequest
    {
        [DisplayName("عنوان")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string Title { set; get; }

        [DisplayName("دسته بندی")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public int AdCategoryId { set; get; }

        [DisplayName("شهر")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public int CityId { set; get; }


        [DisplayName("مدل")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public int ModelId { set; get; }

        /// <summary>
        /// Being nullable, this is the one numeric field where Required has effect: a null variant
        /// fails validation even though the type allows it.
        /// </summary>
        [DisplayName("تایپ")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public int? ModelDiversityId { set; get; }

        [DisplayName("سال ساخت")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public int YearOfConstruction { set; get; }

        [DisplayName("کارکرد خودرو")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public int operation { set; get; }

        [DisplayName("رنگ")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string Color { set; get; }

        [DisplayName("بیمه")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string Insurance { set; get; }

        [DisplayName("نوع گیربوکس")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public DefType DefType { set; get; }

        [DisplayName("قیمت")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public long Price { set; get; }

        /// <summary>
        /// BodyStatus has no attributes, so any value, including the enum default, passes.
        /// </summary>
        public BodyStatus BodyStatus { set; get; }

        [DisplayName("توضیحات")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string Description { set; get; }

        /// <summary>
        /// Required fails only on a null list; an empty list still passes.
        /// </summary>
        [DisplayName("تصاویر")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public List<CreateAdImageRequest> Images { set; get; }
        /// <summary>
        /// AdStatus through ExpertUserId have no attributes, so validation accepts any value or
        /// null for them.
        /// </summary>
        public AdStatus AdStatus { set; get; }
        public AdType AdType { set; get; }
        public string UserAppId { set; get; }
        public string ExpertUserId { set; get; }


        [DisplayName("نوع سند")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public DocStatus DocStatus { set; get; }

        /// <summary>
        /// DocType is optional, unlike the required DocStatus above.
        /// </summary>
        public string DocType { set; get; }

    }
    

  
    public class EditAdRequest
    {
        /// <summary>
        /// Id selects the ad to change; none of the edit fields carry validation attributes.
        /// </summary>
        public int Id { get; set; }

        public string Title { set; get; }

        public int AdCategoryId { get; set; }

        public int CityId { get; set; }

        public int ModelId { set; get; }

        public int? ModelDiversityId { set; get; }

        /// <summary>
        /// Named yearOfConstructionId here while the create request uses YearOfConstruction, so
        /// binding and mapping code must use each name as it stands.
        /// </summary>
        public int yearOfConstructionId { get; set; }

        public int operation { set; get; }

        public string Color { set; get; }

        public string Insurance { set; get; }

        public DefType DefType { set; get; }

        public long Price { set; get; }

        public string Description { set; get; }

        /// <summary>
        /// Images describes images the ad already has, keyed by Id, while NewImages reuses the
        /// create-time image shape for additions.
        /// </summary>
        public List<EditAdImageRequest> Images { set; get; }

        public List<CreateAdImageRequest> NewImages { set; get; }

        public AdStatus AdStatus { set; get; }

        public BodyStatus BodyStatus { set; get; }
        public AdType AdType { set; get; }
        public string UserAppId { set; get; }

        public string ExpertUserId { set; get; }

        public DocStatus DocStatus { set; get; }

        public string DocType { set; get; }
    }

    public class EditAdImageRequest
    {
        public int Id { set; get; }
        public string ImageAlt { set; get; }
        public string ImageName { get; set; }
        public bool IsDefaultImage { get; set; }
    }
}
