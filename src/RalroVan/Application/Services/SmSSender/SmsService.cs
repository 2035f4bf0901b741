/*
 * Each method fills its fixed Persian text with the name or code and hands it to Send. Send posts
 * one form to the gateway and throws on a non-success status, so the caller sees the failure.
 */
using Microsoft.Extensions.Configuration;

namespace RalroVan.Application.Services.SmSSender
{
    /// <summary>
    /// Posts each message as a form (key, receptor, message) to the gateway at Sms:Url, with the key
    /// Sms:Key from settings.
    /// </summary>
    public class SmsService : ISmsService
    {
        private readonly HttpClient _http;
        private readonly string _url;
        private readonly string _key;

        public SmsService(HttpClient http, IConfiguration configuration)
        {
            _http = http;
            // Both settings are read once, when the typed client is created.
            _url = configuration["Sms:Url"];
            _key = configuration["Sms:Key"];
        }

        public Task SendOrderSms(string phoneNumber, string fullName)
        {
            return Send(phoneNumber, $"{fullName} عزیز، سفارش شما با موفقیت ثبت شد و به زودی ارسال می شود.");
        }

        public Task SendInfoSellerAgent(string phoneNumber, string fullName)
        {
            return Send(phoneNumber, $"{fullName} عزیز، درخواست ثبت فروشگاه شما دریافت شد. برای ورود، رمز عبور خود را با شماره همراه بازیابی کنید.");
        }

        public Task SendResetPasswordCode(string phoneNumber, string code)
        {
            return Send(phoneNumber, $"کد بازیابی رمز عبور شما: {code}");
        }

        private async Task Send(string phoneNumber, string message)
        {
            var response = await _http.PostAsync(_url, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["key"] = _key,
                ["receptor"] = phoneNumber,
                ["message"] = message
            }));
            // A message the gateway rejects while replying with a success status passes silently,
            // because the body is never read.
            response.EnsureSuccessStatusCode();
        }
    }
}
