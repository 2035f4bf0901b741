namespace RalroVan.Domain.Entities.User
{
    /// <summary>
    /// The initializers only fill a new object. A row read from storage keeps its stored amounts.
    /// </summary>
    public class AmountOfPrizes
    {
        public int Id { get; set; }
        //دعوت دوست
        public int InvitedUser { get; set; } = 10;
        //فروش خودرو
        public int SellCar { get; set; } = 200;
        //خرید خودرو
        public int BuyCar { get; set; } = 500;
        //ثبت آگهی خودرو
        public int CreateAd { get; set; } = 10;
        //دنبال کردن در رسانه 
        public int FollowOnSocialMedia { get; set; } = 20;
    }
}
