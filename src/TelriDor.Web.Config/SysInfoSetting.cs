/*
 * Exposes a fixed set of setting values as static read-only properties, each of which reads one
 * lowercased key through GetValue on the Setting property. Setting constructs a new HashObject
 * every time it is read, and the class keeps no field of its own. The static constructor and the
 * cache-invalidation methods have empty bodies, so no call order or setup is needed before reading
 * a property.
 */
using System;
using System.Data;
using System.Web;
using System.Xml.Serialization;

using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// Obsolete with only a message raises a compiler warning, not an error, at each use, so
    /// existing callers still build.
    /// </summary>
    [Obsolete("此类已作废，待删除")]
    public static class SysInfoSetting
    {
        static SysInfoSetting()
        {
        }

        public static Galbenia.Web.Script.IHashObject Setting
        {
            // No field holds the result, so each property read below works on a separately
            // constructed HashObject.
            get { return new Galbenia.Web.Script.HashObject(); }
        }

        /// <summary>
        /// Empty body, like both methods after it, so calling any of them changes nothing; the
        /// class has no cached state of its own to clear.
        /// </summary>
        public static void InvalidateCache()
        {
        }

        /// <summary>
        /// The dataBase argument is accepted but not read.
        /// </summary>
        public static void InvalidateCache(string dataBase)
        {
        }

        public static void InvalidateAllCache()
        {
        }

        //系统信息


        public static string OffLine
        {
            // Each getter looks up its own name in lower case; for example "OffLine" becomes
            // "offline", and "OPCounter" becomes "opcounter".
            get { return Setting.GetValue<string>("OffLine".ToLower()); }
        }


        public static string Validate
        {
            get { return Setting.GetValue<string>("Validate".ToLower()); }
        }

        public static string OPCounter
        {
            get { return Setting.GetValue<string>("OPCounter".ToLower()); }
        }

        public static string LanSign
        {
            get { return Setting.GetValue<string>("LanSign".ToLower()); }
        }

        public static string AccountNum
        {
            get { return Setting.GetValue<string>("AccountNum".ToLower()); }
        }

        public static string ZCFlag
        {
            get { return Setting.GetValue<string>("ZCFlag".ToLower()); }
        }

        public static string UseDate
        {


            get { return Setting.GetValue<string>("UseDate".ToLower()); }
        }

        public static string IfNewDog
        {
            get { return Setting.GetValue<string>("IfNewDog".ToLower()); }
        }

        public static string Company
        {
            get { return Setting.GetValue<string>("Company".ToLower()); }
        }

        public static string DogNo
        {
            get { return Setting.GetValue<string>("DogNo".ToLower()); }
        }

        public static string AreaName
        {
            get { return Setting.GetValue<string>("AreaName".ToLower()); }
        }

        public static string SeriaNo
        {
            get { return Setting.GetValue<string>("SeriaNo".ToLower()); }
        }

        public static string ZCDate
        {
            get { return Setting.GetValue<string>("ZCDate".ToLower()); }
        }

        public static string QPEdition
        {
            get { return Setting.GetValue<string>("QPEdition".ToLower()); }
        }

        public static string newOffLine
        {
            get { return Setting.GetValue<string>("newOffLine".ToLower()); }
        }

        public static string CentificateNo
        {
            get { return Setting.GetValue<string>("CentificateNo".ToLower()); }
        }

        public static string CentificateNum
        {
            get { return Setting.GetValue<string>("CentificateNum".ToLower()); }
        }
        public static string isTopDog
        {
            // This is the one getter that passes a second argument, "0", to GetValue; every other
            // getter passes only the key.
            get { return Setting.GetValue<string>("isTopDog".ToLower(), "0"); }
        }


        public static string curinfo
        {
            get { return Setting.GetValue<string>("curinfo".ToLower()); }
        }

        //使用企业信息
        public static string CorpTel
        {
            get { return Setting.GetValue<string>("CorpTel".ToLower()); }
        }
        public static string Mobil
        {
            get { return Setting.GetValue<string>("Mobil".ToLower()); }
        }
        public static string EMail
        {
            get { return Setting.GetValue<string>("EMail".ToLower()); }
        }
        public static string OmValid
        {
            get { return Setting.GetValue<string>("OmValid".ToLower()); }
        }
        public static string PosValid
        {
            get { return Setting.GetValue<string>("PosValid".ToLower()); }
        }
        //是否分期付款
        public static bool isSstages
        {
            // This is the one getter that reads through GetValue<bool> instead of
            // GetValue<string>, so its result is a bool, not text.
            get { return Setting.GetValue<bool>("isSstages".ToLower()); }
        }
        //分期付款结束日期
        public static string isSstagesEndDate
        {
            get { return Setting.GetValue<string>("isSstagesEndDate".ToLower()); }
        }
        //最后一次连接时间
        public static string lastCountTime
        {
            get { return Setting.GetValue<string>("lastCountTime".ToLower()); }
        }
        //pos授权用户数
        public static string PosUserCount
        {
            // The key literal's casing differs from the property name, but after ToLower both give
            // "posusercount".
            get { return Setting.GetValue<string>("posuserCount".ToLower()); }
        }


    }
}
