/*
 * A slide with a web Link, an AppRoute for the app, and its Image, whose key EF keeps as a shadow
 * property.
 */
using RalroVan.Domain.Entities.Media;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.Slider
{
    public class Slider
    {
        public int Id { get; set; }
        public string Link { get; set; }
        //app
        public string AppRoute { get; set; }

        public Image Image { get; set; }
    }
}
