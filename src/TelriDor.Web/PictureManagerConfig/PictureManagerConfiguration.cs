/*
 * Supplies picture-manager settings from UserConfigSetting: the cloud account credentials, an
 * empty service path, and the storage type converted from a configured number.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.PictureManager;

namespace TelriDor.Web.PictureManagerConfig
{
    public class PictureManagerConfiguration : IPictureManagerConfiguration
    {
        public BravaDorAccount BravaDor()
        {
            return new BravaDorAccount()
            {
                CloudAccount = UserConfigSetting.GjpcloudAccount,
                CloudAccountPwd = UserConfigSetting.GjpcloudPassword
            };
        }

        public string ServicePath()
        {
            return string.Empty;
        }

        public StorageType StorageType()
        {
            // The stored number maps directly onto the StorageType enum by its integer value.
            return (StorageType)UserConfigSetting.StoreType;
        }
    }
}
