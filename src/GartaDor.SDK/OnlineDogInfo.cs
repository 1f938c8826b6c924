/*
 * Answers IDogInfo from DogSecuritySettings.DogInfoCache. LicenseType reads that field off the
 * returned record, so a null record throws.
 */
using TelriDor.Common;
using GartaDor.SDK.Entitys;

#nullable disable
namespace GartaDor.SDK
{
    public class OnlineDogInfo : IDogInfo
    {
        public DogInfoWithProduct Get(long companyID)
        {
            return DogSecuritySettings.DogInfoCache(companyID);
        }

        public int LicenseType(long companyID)
        {
            return Get(companyID).LicenseType;
        }
    }
}
