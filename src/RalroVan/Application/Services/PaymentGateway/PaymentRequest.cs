/*
 * Carries the inputs used to request a payment.
 */
namespace RalroVan.Application.Services.PaymentGateway
{
    public class PaymentRequest
    {
        /// <summary>
        /// Integer amount, so no fractional part is stored.
        /// </summary>
        public long Price { get; set; }
        public string CallBackUrl { get; set; }
        public int OrderId { get; set; }
        public string PhoneNumber { get; set; }
    }

}
