/*
 * Holds the Split API key per environment: a caller picks the nested Dev, UAT or Prod subclass and
 * hands it to SplitService, which reads ApiKey when building its factory.
 */
using Pelvario.DeviceInstaller.Core;

namespace Pelvario.DeviceInstaller.Services.Other
{
    /*************************************************
    * Settable class for easy config of split factories per environment
    **************************************************/
    public abstract class SplitConfig
    {
        /// <summary>
        /// Read in SplitService.Initialize to create the SplitFactory.
        /// </summary>
        public abstract string ApiKey { get; }

        // Constructors
        protected SplitConfig()
        {
        }

        public class Dev : SplitConfig
        {
            public override string ApiKey => "<SPLIT_API_KEY_DEV>";
        }

        public class UAT : SplitConfig
        {
            public override string ApiKey => "<SPLIT_API_KEY_UAT>";
        }

        public class Prod : SplitConfig
        {
            public override string ApiKey => "<SPLIT_API_KEY_PROD>";
        }
    }
}
