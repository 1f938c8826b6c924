using Galbenia.Web.Script;
using GartaDor.SDK.Domain;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Validation;

namespace GartaDor.SDK.DogModules
{
    /// <summary>
    /// The licensed modules of an account: the WLT module's row in the account's Sys_AllowModules, and the
    /// account's licence brought up to date through the licence server's verification.
    /// </summary>
    public class DogModulsSecurity
    {
        private readonly ISeriesSecurityConfiguation configuation;

        public DogModulsSecurity(ISeriesSecurityConfiguation config)
        {
            configuation = config;
        }

        /// <summary>
        /// The WLT module's licence row (dogno, encrylicensecode, goodstype, moduletype, enddate, buyall,
        /// usercount, isstop, token), or null when the account has none.
        /// </summary>
        public IHashObject WLT_DogInfo()
        {
            using (var db = new DbHelper(configuation.AccountConnectionString()))
            {
                return Modules_DBOper.GetWlt_DogInfo(db, "WLT");
            }
        }

        /// <summary>
        /// Verifies the company's licence with the licence server and writes its answer into the account.
        /// </summary>
        public SeriesSecurityResult UpdateAccountLicense(string productTag, long companyID)
        {
            return new SeriesSecurityV20(configuation).VerificaDogInfo(new VerificaDogInfoDto { ProductTag = productTag, CompanyID = companyID });
        }
    }
}
