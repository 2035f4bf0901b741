/*
 * Car model under one manufacturer, owning its years of construction; Name, EnglishName and
 * NickName are required strings, so null, empty or whitespace-only input fails validation.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.CarFilter
{
    public class Model
    {
        public int Id { get; set; }

        [DisplayName("نام مدل")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string Name { get; set; }

        [DisplayName("نام انگلیسی مدل")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string EnglishName { get; set; }

        [DisplayName("اسم مستعار")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string NickName { get; set; }

        [DisplayName("سازنده")]
        public virtual Manufacturer Manufacturer { get; set; }

        /// <summary>
        /// Required does not reject an int, so an unset ManufacturerId of 0 still passes
        /// validation.
        /// </summary>
        [DisplayName("سازنده")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public int ManufacturerId { get; set; }

        public virtual List<YearOfConstruction> YearsOfConstruction { get; set; }
    }
}
