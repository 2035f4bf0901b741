namespace Galrerix.Domain.Entities.Sellers
{
    /// <summary>
    /// A user's shop in the store; products point to it through SellerAgentId.
    /// </summary>
    public class SellerAgent
    {
        public int Id { get; set; }
        public string UserAppId { get; set; }
        public string Address { get; set; }
        public int CityId { get; set; }
        public string Phone { get; set; }
        public string ShopName { get; set; }
        public string Shaba { get; set; }
        public string BankName { get; set; }
        public string CartId { get; set; }
        public string CartUserName { get; set; }
    }
}
