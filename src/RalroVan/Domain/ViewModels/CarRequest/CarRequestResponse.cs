/*
 * Returns a URL together with a price for a car request.
 */
namespace RalroVan.Domain.ViewModels.CarRequest
{
    public class CarRequestResponse
    {
        public string GetWayUrl { get; set; }
        public long Price { get; set; }
    }
}
