// Stand-in of the NextPay payment gateway (not the real gateway), for runs without outside network.
// /token issues a fresh trans_id per call and keeps its order and amount; /verify answers unpaid
// (code -1) unless the test that runs this stand-in in its own process called MarkPaid.
using System.Collections.Concurrent;

namespace Galrerix.Stubs;

public static class NextPay
{
    public record Payment(string OrderId, long Amount, string CallbackUri, string CustomerPhone)
    {
        public bool Paid { get; set; }
    }

    public static readonly ConcurrentDictionary<string, Payment> Payments = new();

    /// <summary>
    /// Only a test's own call makes a payment answer paid; no request to the stand-in can.
    /// </summary>
    public static void MarkPaid(string transId) => Payments[transId].Paid = true;

    public static void MapNextPay(this IEndpointRouteBuilder app)
    {
        var gateway = app.MapGroup("/nextpay");
        gateway.MapPost("/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var transId = Guid.NewGuid().ToString();
            Payments[transId] = new Payment(form["order_id"], long.Parse(form["amount"]), form["callback_uri"], form["customer_phone"]);
            return Results.Json(new { code = -1, trans_id = transId });
        });
        gateway.MapPost("/verify", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var paid = Payments.TryGetValue(form["trans_id"].ToString(), out var payment) && payment.Paid
                       && payment.Amount == long.Parse(form["amount"]);
            return Results.Json(new { code = paid ? 0 : -1, trans_id = form["trans_id"].ToString() });
        });
    }
}
