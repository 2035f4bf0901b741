namespace Galrerix.WebSite.Models;

/// <summary>
/// The outcome that the payment callbacks pass to Home/PaymentStatus.
/// </summary>
public class PaymentStatus
{
    public bool Status { get; set; }
    public string Url { get; set; }
}
