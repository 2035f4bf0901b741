/*
 * Extends the Identity user with a display name and an integer Point count.
 */
using Microsoft.AspNetCore.Identity;

namespace RalroVan.Domain.Entities.User
{
    public class UserApp : IdentityUser
    {
        public string FullName { get; set; }
        public int Point { get; set; }
    }
}
