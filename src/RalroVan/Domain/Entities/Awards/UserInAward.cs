/*
 * Joins a user to an award, pairing each navigation with its key; new rows start active because
 * IsActive defaults to true.
 */
using RalroVan.Domain.Entities.User;

namespace RalroVan.Domain.Entities.Awards
{
    public class UserInAward
    {
        public int Id { get; set; }

        public UserApp UserApp { get; set; }
        public string UserAppId { get; set; }

        public Award Award { get; set; }
        public int AwradId { get; set; }

        public bool IsActive { get; set; } = true;
    }
}
