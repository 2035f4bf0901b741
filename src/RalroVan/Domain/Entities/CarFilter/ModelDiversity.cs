/*
 * Variant of a car for one YearOfConstruction, listing the cars of that variant; CarYearId follows
 * EF's navigation-name-plus-Id convention, so it is the key behind CarYear.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.CarFilter
{
    public class ModelDiversity
    {
        public int Id { get; set; }

        [DisplayName("تنوع مدل")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string CarTypeName { get; set; }
        public YearOfConstruction CarYear { get; set; }

        public int CarYearId { get; set; }
        public virtual List<Cars.Car> Cars { get; set; }
    }
}
