using Microsoft.Extensions.Configuration;

namespace RalroVan.Common
{
    /// <summary>
    /// Base addresses (no trailing slash) of the sites the scrapers and cron jobs read, from the
    /// WebSites section of the settings.
    /// </summary>
    public static class WebSites
    {
        public static string Bama { get; private set; }
        public static string Divar { get; private set; }
        public static string DonyayeKhodro { get; private set; }
        public static string HamrahMechanic { get; private set; }
        public static string MotoYadak { get; private set; }
        public static string OilBest { get; private set; }
        public static string RavanMotor { get; private set; }

        public static void Load(IConfiguration section)
        {
            Bama = section["Bama"];
            Divar = section["Divar"];
            DonyayeKhodro = section["DonyayeKhodro"];
            HamrahMechanic = section["HamrahMechanic"];
            MotoYadak = section["MotoYadak"];
            OilBest = section["OilBest"];
            RavanMotor = section["RavanMotor"];
        }
    }
}
