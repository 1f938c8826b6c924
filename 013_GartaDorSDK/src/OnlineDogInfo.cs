using TelriDor.Common.Security;
using TelriDor.Common;
using TelriDor.Common.Utils;
using GartaDor.SDK.Entitys;
using Resty.Net;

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
