// Stand-in of the SMS gateway (not a real one): it keeps every message it is sent, prints it, and
// lists them all on GET /sms/messages, so a person can read a code that the site sent.
using System.Collections.Concurrent;

namespace Galrerix.Stubs;

public static class Sms
{
    public record Message(string Receptor, string Text, DateTime Time);

    public static readonly ConcurrentQueue<Message> Messages = new();

    public static void MapSms(this IEndpointRouteBuilder app)
    {
        var sms = app.MapGroup("/sms");
        sms.MapPost("/send", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var message = new Message(form["receptor"], form["message"], DateTime.Now);
            Messages.Enqueue(message);
            Console.WriteLine($"SMS to {message.Receptor}: {message.Text}");
            return Results.Json(new { ok = true });
        });
        sms.MapGet("/messages", () => Results.Json(Messages.ToArray()));
    }
}
