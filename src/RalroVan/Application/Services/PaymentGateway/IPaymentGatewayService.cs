/*
 * Payment gateway contract: get a token to start paying, then verify the transaction. Both calls
 * return the gateway's reply.
 */
using Galrerix.Application.Services.PaymentGateway.Models;

namespace RalroVan.Application.Services.PaymentGateway
{
    public interface IPaymentGatewayService
    {
        Task<PaymentGatewayResponse> GetPaymentToken(PaymentRequest request);
        Task<PaymentGatewayResponse> VerifyPayment(PaymentVerifyRequest request);
    }
}
