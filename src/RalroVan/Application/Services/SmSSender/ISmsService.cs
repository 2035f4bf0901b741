/*
 * Sends the site's text messages: order confirmation, seller request notice and password reset
 * code.
 */
namespace RalroVan.Application.Services.SmSSender
{
    public interface ISmsService
    {
        Task SendOrderSms(string phoneNumber, string fullName);
        Task SendInfoSellerAgent(string phoneNumber, string fullName);
        Task SendResetPasswordCode(string phoneNumber, string code);
    }
}
