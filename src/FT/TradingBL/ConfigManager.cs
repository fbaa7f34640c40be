using System.Web.Configuration;

namespace FT.TradingBL
{
    public static class ConfigManager
    {
        /// <summary>Key of the type=2 (TripleDES) query strings.</summary>
        public static readonly string WAVE_API_KEY = WebConfigurationManager.AppSettings["WAVE_API_KEY"];
    }
}
