/*
 * Static entry point to the client's configuration. The first use of the type tags its traces with
 * a category and initializes the configuration helper, with any failure passed to the exception
 * handler rather than thrown. The remaining methods load configuration from XML, serialize it
 * back, and run the client-side checks and icon fixups, all on the shared ConfigurationHelper
 * instance.
 */
using System;

namespace VDXClient
{
    using DesktopExtender.Configuration;
    using GalvoMex;

    class ClientConfiguration
    {
        static ClientConfiguration()
        {
            try
            {
                Tracer.AddCategoryAssociation(typeof(ClientConfiguration), "VMA");
                ConfigurationHelper.Initialize(false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Loads the helper's empty configuration, replacing whatever was loaded before.
        /// </summary>
        public static void Initialize()
        {
            Initialize(ConfigurationHelper.EmptyConfig);
        }

        public static void Initialize(string configXml)
        {
            ConfigurationHelper.Instance.SetConfigurationFromXmlString(configXml);
        }

        public static string GetConfigurationAsString(ConnectionInfo connectionInfo)
        {
            //Track the server file version number
            ConfigurationHelper.ServerFileVersion = connectionInfo.ServerFileVersion;
            return ConfigurationHelper.Instance.ConfigurationAsXmlString;
        }

        public static void ValidateConfigurationShortcuts()
        { ConfigurationHelper.Instance.ValidateConfiguredServerToClientShortcuts_ClientsideChecks(); }

        public static void ValidateConfigurationRedirections()
        { ConfigurationHelper.Instance.ValidateConfiguredServerToClientRedirections_ClientsideChecks(); }

        public static void FixupIcons()
        { ConfigurationHelper.Instance.FixupServersideIcons(); }
    }
}
