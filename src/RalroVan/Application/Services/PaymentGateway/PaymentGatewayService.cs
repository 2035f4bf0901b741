/*
 * Talks to the payment gateway over HTTP. GetPaymentToken asks for a token for an order's amount
 * and callback address, and VerifyPayment later confirms a transaction for the same amount. Both
 * build a form with the API key and pass it to Post. Post sends the form to the base URL plus a
 * path and reads the JSON reply into a PaymentGatewayResponse.
 */
using System.Net.Http.Json;
using Galrerix.Application.Services.PaymentGateway.Models;
using Microsoft.Extensions.Configuration;

namespace RalroVan.Application.Services.PaymentGateway
{
    /// <summary>
    /// The NextPay gateway: a payment token for an order, and the check that it was paid (code 0).
    /// PaymentGateway:BaseUrl and PaymentGateway:ApiKey come from settings.
    /// </summary>
    public class PaymentGatewayService : IPaymentGatewayService
    {
        private readonly HttpClient _http;
        private readonly string _baseUrl;
        private readonly string _apiKey;

        public PaymentGatewayService(HttpClient http, IConfiguration configuration)
        {
            _http = http;
            // Without a configured base URL, the built-in gateway address is used. Paths are
            // appended with no separator (base + "/token"), so a configured value must not end in
            // a slash.
            _baseUrl = configuration["PaymentGateway:BaseUrl"] ?? "https://nextpay.org/nx/gateway";
            _apiKey = configuration["PaymentGateway:ApiKey"];
        }

        public Task<PaymentGatewayResponse> GetPaymentToken(PaymentRequest request)
        {
            var form = new Dictionary<string, string>
            {
                ["api_key"] = _apiKey,
                ["amount"] = request.Price.ToString(),
                ["order_id"] = request.OrderId.ToString(),
                ["callback_uri"] = request.CallBackUrl
            };
            // The phone field is sent only when there is a number; an empty or null one leaves it
            // out of the form.
            if (!string.IsNullOrEmpty(request.PhoneNumber))
                form["customer_phone"] = request.PhoneNumber;
            return Post("/token", form);
        }

        public Task<PaymentGatewayResponse> VerifyPayment(PaymentVerifyRequest request)
        {
            return Post("/verify", new Dictionary<string, string>
            {
                ["api_key"] = _apiKey,
                ["trans_id"] = request.Trans_id,
                ["amount"] = request.Amount.ToString()
            });
        }

        private async Task<PaymentGatewayResponse> Post(string path, Dictionary<string, string> form)
        {
            var response = await _http.PostAsync(_baseUrl + path, new FormUrlEncodedContent(form));
            // Any non-2xx status throws HttpRequestException, so callers get a result only for
            // replies sent with a success status. A failed payment reported inside such a reply
            // still comes back as a normal result.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<PaymentGatewayResponse>();
        }
    }
}
