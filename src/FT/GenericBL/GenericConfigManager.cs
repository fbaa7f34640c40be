using System.Web.Configuration;

namespace FT.GenericBL
{
    public static class GenericConfigManager
    {
        /// <summary>Connection string of the database that holds the interface configuration.</summary>
        public static readonly string WEBADMIN_CONN_STRING = WebConfigurationManager.AppSettings["WEBADMIN_CONN_STRING"];
    }
}
