/*
 * Holds one application-wide configuration object set at startup; Instance is null until
 * InitGeneralUIConfig is called, and the first object supplied wins.
 */
using FaxWorkerService;
using System;

namespace GeneralUI
{
    public class GeneralUIConfig
    {

        private static GeneralUIConfig instance;

        public const String APP_CONFIG_NAME_SNAPFAX = "SNAPFAX";
        public const String APP_CONFIG_NAME_FAX852 = "FAX852";

        public static GeneralUIConfig Instance
        {
            get
            {
                return instance;
            }
        }


        public String AppName { get; set; }
        public String AppConfigName { get; set; }

        public String SupportEmail { get; set; }

        /// <summary>
        /// Later calls ignore their argument and return the instance already stored.
        /// </summary>
        public static GeneralUIConfig InitGeneralUIConfig(GeneralUIConfig generalUIConfig)
        {
            if (GeneralUIConfig.Instance == null)
            {
                instance = generalUIConfig;
            }
            return GeneralUIConfig.Instance;
        }
    }
}
