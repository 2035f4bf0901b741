/*
 * Car maker at the root of the filter chain manufacturer, model, year of construction, model
 * diversity; DisplayName and Required supply the form labels and the required-field message.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.CarFilter
{
    public class Manufacturer
    {
        public int Id { get; set; }

        [DisplayName("نام سازنده")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string Name { get; set; }
        
        [DisplayName("نام انگلیسی سازنده")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string EnglishName { get; set; }

        [DisplayName("لوگو سازنده")]
        public string ImageSrc { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Virtual so lazy-loading proxies can fill it; each Model links back here through its
        /// ManufacturerId.
        /// </summary>
        public virtual List<Model> Models { get; set; }
    }
}
