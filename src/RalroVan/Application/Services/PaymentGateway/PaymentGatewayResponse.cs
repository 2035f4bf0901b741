/*
 * Plain data holder for a gateway reply: result code and transaction identifier.
 */
namespace RalroVan.Application.Services.PaymentGateway
{
    public class PaymentGatewayResponse
    {
        public int code { get; set; }
        public string trans_id { get; set; }
    }

}
