/*
 * Summarises a user for the dashboard: name, phone, and counts of invites, points, requests, ads
 * and orders.
 */
namespace RalroVan.Domain.ViewModels.User
{
    public class UserDashboard
    {
        public string FullName { get; set; }
        public string PhoneNumber { get; set; }
        public int InvitedUser { get; set; }
        public int UserPoint { get; set; }
        public int UserRequest { get; set; }
        public int UserAdCount { get; set; }
        public int UserOrderCount { get; set; }
    }
}
