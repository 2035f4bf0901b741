/*
 * One production year of a Model and parent of its ModelDiversity variants; CarYear holds the
 * year, IsGeorgianYear flags its kind, and GeorgianYear stores a second year figure with no
 * validation.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.CarFilter
{
    public class YearOfConstruction
    {
        public int Id { get; set; }

        [DisplayName("سال ساخت")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public int CarYear { get; set; }

        /// <summary>
        /// Required on a bool always passes, since false is a value.
        /// </summary>
        [DisplayName("نوع سال ساخت")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public bool IsGeorgianYear { get; set; }

        [DisplayName("مدل")]
        public virtual Model Model { get; set; }

        [DisplayName("مدل")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public int ModelId { get; set; }
        public int GeorgianYear { get; set; }
        public virtual List<ModelDiversity> ModelDiversities { get; set; }
    }
}
