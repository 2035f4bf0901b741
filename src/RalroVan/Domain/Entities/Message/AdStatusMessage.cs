/*
 * A status message attached to one Ad, with a MessageStatus and an IsRead flag that starts false.
 */
using RalroVan.Domain.Entities.Ads;

namespace RalroVan.Domain.Entities.Message
{
    public class AdStatusMessage
    {
        public int Id { get; set; }
        public string Message { get; set; }
        public Ad Ad { get; set; }
        public int AdId { get; set; }
        public bool IsRead { get; set; }
        public MessageStatus Status { get; set; }
    }
}
