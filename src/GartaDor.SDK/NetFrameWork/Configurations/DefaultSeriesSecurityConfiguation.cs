/*
 * Default configuration whose connection strings, SaaS type, operator details and SDK information
 * are fixed at construction and returned unchanged by the getters. The constructor rejects SaaS
 * without a company, so an instance with IsSaas() above zero always has a positive CompanyID.
 */
namespace GartaDor.SDK.NetFrameWork.Configurations
{
    public class DefaultSeriesSecurityConfiguation : ISeriesSecurityConfiguation
    {
        private readonly string masterConnectionString;
        private readonly string accountConnectionString;
        private readonly int saasType;
        private readonly OperatorInfo operatorInfo;
        private readonly SDKInfo sdkInfo;

        /// <summary>
        /// The defaults describe a non-SaaS system operator: SDK version "4.0", company 0, user 2
        /// and IsSys true.
        /// </summary>
        public DefaultSeriesSecurityConfiguation(string masterConnectionString,
             string accountConnectionString,
             string productTag,
             string ProductVersion,
             string releaseTime,
             string sdkVerion = "4.0",
             long companyID = 0,
             bool isLoginOpManage = false, int isSaas = 0, int userID = 2, bool isSys = true)
        {
            this.saasType = isSaas;
            this.CompanyID = companyID;
            this.masterConnectionString = masterConnectionString;
            this.accountConnectionString = accountConnectionString;
          
            operatorInfo = new OperatorInfo
            {
                IsLoginOpManage = isLoginOpManage,
                IsSys = isSys,
                UserID = userID
            };
            sdkInfo = new SDKInfo
            {
                ProductTag = productTag,
                ProductVersion = ProductVersion,
                ReleaseTime = releaseTime,
                version = sdkVerion//注意 版本号不要随便改动 SaaS对版本有要求
            };

            //SaaS产品相关支持
            if (isSaas > 0 && companyID <= 0)
            {
                // Checked after all fields are assigned. For example, isSaas 1 with companyID 0
                // throws Saas_Not_CompanyID, while isSaas 0 accepts company 0.
                throw new DogsMessageException(DogsCode.Saas_Not_CompanyID);
            }
        }

        public long CompanyID { get; private set; }

        public string AccountConnectionString()
        {
            return accountConnectionString;
        }

        public int IsSaas()
        {
            return saasType;
        }

        public OperatorInfo LoginUserInfo()
        {
            return operatorInfo;
        }

        public string MasterConnectionString()
        {
            return masterConnectionString;
        }
        /// <summary>
        /// ActiveDogProvider stores SDKVersion().version on each activated record as ClientVersion.
        /// </summary>
        public SDKInfo SDKVersion()
        {
            return sdkInfo;
        }
    }
}
