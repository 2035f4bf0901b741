/*
 * Transaction id and amount that are sent to the gateway to verify a payment.
 */
namespace Galrerix.Application.Services.PaymentGateway.Models
{
    public class PaymentVerifyRequest
    {
        public long Amount { get; set; }
        public string Trans_id { get; set; }
    }
}
