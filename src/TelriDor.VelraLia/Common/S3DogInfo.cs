/*
 * Fetches dog data through the GartaDor SDK for a login, an account database and a company.
 * GetS3WLTGogInfo builds a SeriesSecurityConfiguation_WLT from the caller's IDs and the account
 * connection string and passes it to DogModulsSecurity. It then copies the returned hash's fields
 * into a flat S3WLTDogInfo. The configuration class answers the SDK's queries. User, company and
 * account connection are fixed at construction, while global settings, session and version data
 * are read live on each call. GetS3GogInfo instead reads DogSecuritySettings' cache by company.
 */
using System;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using GartaDor.SDK;
using GartaDor.SDK.DogModules;
using GartaDor.SDK.Entitys;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Config;


namespace TelriDor.VelraLia.Common
{
    public class S3DogInfo
    {
        public class SeriesSecurityConfiguation_WLT : ISeriesSecurityConfiguation
        {
            private readonly int loginUserID;
            private readonly long companyID;
            /// <summary>
            /// 账套库连接字符串
            /// </summary>
            private string connectionString = string.Empty;

            public SeriesSecurityConfiguation_WLT(string accountConnectionString, int userID, string zCompanyID)
            {
                loginUserID = userID;
                connectionString = accountConnectionString;
                // Blank or whitespace-only input gives 0, which the CompanyID doc treats as the
                // whole account set. "12" gives 12. Non-numeric text throws FormatException, and
                // null throws at Trim.
                companyID = zCompanyID.Trim().Length == 0 ? 0 : long.Parse(zCompanyID);
            }

            /// <summary>
            /// 当前公司ID,0代表整个账套
            /// </summary>
            public long CompanyID
            {
                get { return companyID; }
            }

            /// <summary>
            /// 账套库连接字符串
            /// </summary>
            /// <returns></returns>
            public string AccountConnectionString()
            {
                return connectionString;
            }

            /// <summary>
            /// 当前操作员
            /// </summary>
            /// <returns></returns>
            public int LoginUserID()
            {
                return loginUserID;
            }

            /// <summary>
            ///  主库连接字符串
            /// </summary>
            /// <returns></returns>
            public string MasterConnectionString()
            {
                return ConnectionUtils.GetFxMasterDBConnection();
            }

            /// <summary>
            /// 主库名称
            /// </summary>
            /// <returns></returns>
            public string MasterDbName()
            {
                return ConnectionUtils.GetFxMasterDBName;
            }

            /// <summary>
            /// 是否saas
            /// </summary>           
            public bool IsSaas()
            {
                return MasterConfigSettings.IsSaas;
            }

            /// <summary>
            /// 操作员是否管理员
            /// </summary>
            /// <returns></returns>
            public GartaDor.SDK.OperatorInfo LoginUserInfo()
            {
                // UserID comes from the constructor, while both flags come from the current
                // session. IsSys is true only when the session's numeric value is exactly 1.
                return new GartaDor.SDK.OperatorInfo
                {
                    IsLoginOpManage = SessionManager.GetLoginUserInfo().IsLoginOpManage,
                    IsSys = SessionManager.GetLoginUserInfo().IsSys == 1,
                    UserID = loginUserID
                };
            }
            /// <summary>
            /// 获取当前版本号
            /// </summary>
            /// <returns></returns>
            public GartaDor.SDK.SDKInfo SDKVersion()
            {
                return new GartaDor.SDK.SDKInfo
                {
                    ProductTag = VersionInfo.ProductTag.ToString(),
                    ProductVersion = VersionInfo.GetVersion,
                    ReleaseTime = VersionInfo.GetReleaseTime,
                    version = VersionInfo.GetVersion
                };
            }



            /// <summary>
            /// C# cannot overload by return type alone, so this int version of IsSaas is an
            /// explicit interface implementation. It is reachable only through an
            /// ISeriesSecurityConfiguation reference and returns SaasType, while the public bool
            /// IsSaas returns the IsSaas setting.
            /// </summary>
            int ISeriesSecurityConfiguation.IsSaas()
            {
                return MasterConfigSettings.SaasType;
            }
        }

        public class S3WLTDogInfo
        {
            public string dogno { get; set; }
            public string encrylicensecode { get; set; }
            public string goodstype { get; set; }
            public string moduletype { get; set; }
            public string enddate { get; set; }
            public int buyall { get; set; }
            public int usercount { get; set; }
            public int isstop { get; set; }
            public string token { get; set; }


        }

        /// <summary>
        /// The manger.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;

        /// <summary>
        /// 获取加密狗信息
        /// </summary>
        /// <param name="LoginID"></param>
        /// <param name="ZTDBName"></param>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public S3WLTDogInfo GetS3WLTGogInfo(string LoginID, string ZTDBName, string CompanyID)
        {
            // This object is always returned. If the SDK gives null, the strings stay null and the
            // ints stay 0.
            S3WLTDogInfo dogInfo = new S3WLTDogInfo();


            using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                // int.Parse throws on a non-numeric LoginID before the SDK is called. The key
                // strings below must match the field names in the SDK's hash.
                IHashObject hashDogInfo = new DogModulsSecurity(new SeriesSecurityConfiguation_WLT(ConnectionUtils.GetConnectionString(ZTDBName), int.Parse(LoginID), CompanyID)).WLT_DogInfo();
                if (hashDogInfo != null)
                {
                    dogInfo.dogno = hashDogInfo.GetValue<string>("dogno");
                    dogInfo.encrylicensecode = hashDogInfo.GetValue<string>("encrylicensecode");
                    dogInfo.goodstype = hashDogInfo.GetValue<string>("goodstype");
                    dogInfo.moduletype = hashDogInfo.GetValue<string>("moduletype");
                    dogInfo.enddate = hashDogInfo.GetValue<string>("enddate");
                    dogInfo.buyall = hashDogInfo.GetValue<int>("buyall");
                    dogInfo.usercount = hashDogInfo.GetValue<int>("usercount");
                    dogInfo.isstop = hashDogInfo.GetValue<int>("isstop");
                    dogInfo.token = hashDogInfo.GetValue<string>("token");
                }
            }
            return dogInfo;
        }

        /// <summary>
        /// Returns the cached entry for the company without opening a database context or using a
        /// login.
        /// </summary>
        public DogInfoWithProduct GetS3GogInfo(long companyID)
        {
            return DogSecuritySettings.DogInfoCache(companyID);
        }
    }
}
