/*
 * Supplies the company ID, connection strings, SDK version, logged-in operator and SaaS flag that
 * security calls receive as configuration.
 */
namespace GartaDor.SDK
{
    public interface ISeriesSecurityConfiguation
    {
        long CompanyID { get; }
        string MasterConnectionString();
        SDKInfo SDKVersion();
        string AccountConnectionString();
        OperatorInfo LoginUserInfo();
        /// <summary>
        /// 判断当前是单机版还是SaaS版
        /// </summary>
        /// <returns></returns>
        int IsSaas();

    }
}
