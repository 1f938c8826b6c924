/*
 * Holds fixed constants for the system edition, layout and grid sizes, paging, idle time, command
 * timeout, forum points and desktop list length. It also holds a set of fixed identifiers and host
 * strings, plus FULL_VERSION built from the edition and the publish date. Every member is a
 * constant or is computed only from constants.
 */
using System;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 系统参数定义配置对象
    /// </summary>
    public sealed class SystemDefineSetting
    {
        // 系统版本版权信息
        public const string SYSTEM_EDITION = "1.0";
        public const string SYSTEM_PUBDATE = "2019-01-15";
        public const string SYSTEM_MEDITION = "";
        public const string SYSTEM_VALIDNUMBER = "";

        // cookie缓存的名称
        public const string cstWidth = "1000";

        // 外部参数
        public const int gridWidth = 1010;
        public const int MaxDetailCount = 500;
        public const int gridHeigh = 768; // 网格显示的高度,针对IE默认的高度
        public const int pagerNumericCount = 5; // 分页器的显示的页码数
        public const int MAXIDLESECOND = 180;   // 最大的空闲时间
        public const int dbHelperCommandTimeOut = 2000;
        public const int sysInputCount = 30;
        public const int reportGridHeight = 460;

        // 论坛配置参数
        public const int BBS_ADD_EXP = 3;    // 积分增加
        public const int BBS_REPLY_EXP = 1;  // 积分增加
        public const string BBS_DIFF_TAG = "------------------!"; // 签名区分

        // 桌面的列表桌面的条数
        public const int DESKTOP_LIST_COUNT = 6;

        public const string graspNxUrl = "www.vendor.example";
        public const string vsNx = "NxsBrsBPRj4OPwTQk2jKn2gwbwexeTxneu";
        public const string wshNx = "115.239.210.27";
        public const string ufNx = "upCustomerInfo";

        // 零售机指定前台数据库读取门店信息
        public const string PosGuid = "e1899e3e-5cb3-4001-9478-84282a812d0b";
        public const string baiduUrl = "www.baidu.com";

        /// <summary>
        /// Joins the edition and the publish date with a hyphen, turning the date's own hyphens
        /// into dots, and appends an empty string. With SYSTEM_EDITION "1.0", the result starts
        /// "1.0-" and is followed by the dotted date.
        /// </summary>
        public static string FULL_VERSION
        {
            get
            {
                return string.Format("{0}{1}",
                    string.Format("{0}-{1}", SYSTEM_EDITION, SYSTEM_PUBDATE.Replace('-', '.')),
                    string.Format(""));
            }
        }
    }

}
