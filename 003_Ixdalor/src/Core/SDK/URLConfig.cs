/*
 * Resolves a set of service domains and URLs for a chosen server environment into static
 * properties that other code reads. initialize chooses a region, and for region 1 SetURLJP fills
 * all six properties from one environment's hosts. Any other region matches no case and changes
 * nothing. The properties stay null until a handled initialize call, so they should be read only
 * after one. Two of them have private getters and can only be read inside this class.
 */
using System;

namespace Ixdalor.Core.SDK
{
    internal class URLConfig
    {
        public static string SP_WEB_BASE_DOMAIN { get; private set; }
        public static string SP_WEB_BASE_URL { get; private set; }
        private static string SP_WEB_BASE_SSL_URL { set; get; }
        public static string PF_API_DOMAIN { get; private set; }
        public static string PF_API_DOMAIN_SSL_URL_v203 { get; private set; }
        private static string ANALYTICS_URL { set; get; }

        /// <summary>
        /// region defaults to 1, so a caller that passes only serverType gets the region-1 set; any
        /// other value leaves earlier values, or null, in place.
        /// </summary>
        public static void initialize(ServerConfig.ServerType serverType, int region = 1)
        {
            switch (region)
            {
                case 1: // RHQA_JPREGION
                    SetURLJP(serverType);
                    break;
            }
        }

        /// <summary>
        /// Every case assigns all six properties, so calling again with another type replaces every
        /// value. An unhandled type throws before any assignment and leaves the earlier values
        /// intact.
        /// </summary>
        static void SetURLJP(ServerConfig.ServerType type)
        {
            switch (type)
            {
                case ServerConfig.ServerType.production:
                    SP_WEB_BASE_DOMAIN = "sp.portal.example";
                    SP_WEB_BASE_URL = "http://" + SP_WEB_BASE_DOMAIN + "/";
                    SP_WEB_BASE_SSL_URL = "https://ssl." + SP_WEB_BASE_DOMAIN + "/";
                    PF_API_DOMAIN = "sp.portal-platform.example";
                    // The versioned JSON-RPC path is appended to PF_API_DOMAIN. In production and
                    // sandbox that URL uses https with an "ssl." prefix.
                    PF_API_DOMAIN_SSL_URL_v203 = "https://ssl." + PF_API_DOMAIN + "/social/api/jsonrpc/v2.03";
                    ANALYTICS_URL = "https://event-api.analytics.portal.example";
                    break;
                case ServerConfig.ServerType.sandbox:
                    SP_WEB_BASE_DOMAIN = "sb-sp.portal.example";
                    SP_WEB_BASE_URL = "http://" + SP_WEB_BASE_DOMAIN + "/";
                    SP_WEB_BASE_SSL_URL = "http://" + SP_WEB_BASE_DOMAIN + "/";
                    PF_API_DOMAIN = "sb.sp.portal-platform.example";
                    PF_API_DOMAIN_SSL_URL_v203 = "https://ssl." + PF_API_DOMAIN + "/social/api/jsonrpc/v2.03";
                    ANALYTICS_URL = "https://sb-event-api.analytics.portal.example";
                    break;
                case ServerConfig.ServerType.test_service:
                    SP_WEB_BASE_DOMAIN = "sp.test-pf.vendor.example";
                    SP_WEB_BASE_URL = "http://" + SP_WEB_BASE_DOMAIN + "/";
                    SP_WEB_BASE_SSL_URL = "http://ssl." + SP_WEB_BASE_DOMAIN + "/";
                    PF_API_DOMAIN = "mstg.sp.portal-platform.example";
                    // In test_service, dev_service and dev_sandbox the API URL uses plain http and
                    // has no "ssl." prefix.
                    PF_API_DOMAIN_SSL_URL_v203 = "http://" + PF_API_DOMAIN + "/social/api/jsonrpc/v2.03";
                    ANALYTICS_URL = "https://dev-sb-event-api-dev6316.test.portal.example";
                    break;
                case ServerConfig.ServerType.dev_service:
                    SP_WEB_BASE_DOMAIN = "sp.test.portal.example";
                    SP_WEB_BASE_URL = "http://" + SP_WEB_BASE_DOMAIN + "/";
                    SP_WEB_BASE_SSL_URL = "https://ssl." + SP_WEB_BASE_DOMAIN + "/";
                    PF_API_DOMAIN = "mstg.sp.portal-platform.example";
                    PF_API_DOMAIN_SSL_URL_v203 = "http://" + PF_API_DOMAIN + "/social/api/jsonrpc/v2.03";
                    ANALYTICS_URL = "https://dev-event-api-dev6316.sp.test.portal.example";
                    break;
                case ServerConfig.ServerType.dev_sandbox:
                    SP_WEB_BASE_DOMAIN = "dev-sb-sp.test.portal.example";
                    SP_WEB_BASE_URL = "http://" + SP_WEB_BASE_DOMAIN + "/";
                    SP_WEB_BASE_SSL_URL = "https://" + SP_WEB_BASE_DOMAIN + "/";
                    PF_API_DOMAIN = "sbdev.sp.portal-platform.example";
                    PF_API_DOMAIN_SSL_URL_v203 = "http://" + PF_API_DOMAIN + "/social/api/jsonrpc/v2.03";
                    ANALYTICS_URL = "https://dev-sb-event-api-dev6316.sp.test.portal.example";
                    break;
                default:
                    // The message names the unhandled server type.
                    throw new Exception(type + " is not implemented yet.");
            }
        }
    }
}
