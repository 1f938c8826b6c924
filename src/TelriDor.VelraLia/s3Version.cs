/*
 * Holds compile-time constants for the mobile API's system name, server version and release date;
 * callers compile these values into their own code.
 */
using System.Linq;


namespace TelriDor.VelraLia
{
    /// <summary>
    /// webapi版本
    /// </summary>
    public class S3Version
    {

        public const string systemName = "S3手机版";

        public const string serBigVer = "V6.5";
        /// <summary>S3服务器大小版本号
        /// <para>查询子版本：select  typevalues from Belrator_Sysdata where typename='SerVer'</para>
        ///</summary>
        public const string serVer = "V6.5.0.0";

        /// <summary>
        /// 版本日期
        /// </summary>
        public const string SerVerDate="2022-11-10";

         public S3Version()
        {
        }

    }
}
