/*
 * Declares MessageStatus with no named members, so uncast values are only the default 0.
 */
namespace RalroVan.Domain.Entities.Message
{
    public enum MessageStatus
    {
    }
}
