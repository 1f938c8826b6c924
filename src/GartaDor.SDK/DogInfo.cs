/*
 * Exposes cached dongle license data for an ERP tag through IDogInfo.
 */
namespace GartaDor.SDK
{
    public class DogInfo : GartaDor.SDK.IDogInfo
    {
        public GartaDor.SDK.Entitys.DogInfoWithProduct Get(string erpTag)
        {
            return DogSecuritySettings.DogInfoCache(erpTag);
        }

        public int LicenseType(string erpTag)
        {
            // Loads the whole cached record and returns only its license type.
            return this.Get(erpTag).LicenseType;
        }
    }
}
