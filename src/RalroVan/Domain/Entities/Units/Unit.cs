/*
 * Holds integer amounts named after user actions such as invites, requests, registration and ads,
 * plus LadderPrice and InstantPrice as longs.
 */
namespace RalroVan.Domain.Entities.Units
{
    public class Unit
    {
        public int Id { get; set; }
        public int InvitedUser { get; set; }
        public int BuyRequest { get; set; }
        public int SellRequest { get; set; }
        public int Register { get; set; }
        public int AdPrice { get; set; }
        public long LadderPrice { get; set; }
        public long InstantPrice { get; set; }
    }
}
