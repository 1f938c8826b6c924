/*
 * Builds the about page for a logged-in user: Initialize fills the page Context with display
 * strings gathered from three sources. The product name and introduction come from the first
 * FMD_Product row, with config values as fallbacks. Licence and version fields come from the
 * key/value table sys_sysdata, loaded by GetSysDataInfo, and module purchase details come from the
 * WLT row of Sys_AllowModules. Each reader opens and disposes its own database context and returns
 * an empty HashObject instead of null when nothing is found, so the helpers downstream only meet
 * default values. The remaining helpers turn raw codes and flags into the Chinese text shown.
 */
using System;
using System.Linq;
using System.IO;
using System.Data;
using System.Reflection;
using Galbenia.Web.Script;

using TelriDor.Web.Core;
using TelriDor.Web.Core.Versions;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web;

namespace TelriDor.Web
{
    [NeedLogin]
    public class AboutUs : Page
    {
        /// <summary>
        /// Calls base.Initialize first, then reads the product row and the sys_sysdata map once and
        /// derives every Context entry from them. Each value is stored under a fixed key, so
        /// renaming a key changes what any reader of that key finds.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var productInfo = this.getProductInfo();
            var sysData = GetSysDataInfo();

            string productname = productInfo.GetValue("productname", "");
            // A blank productname falls back to the configured product name. This includes the
            // case where FMD_Product has no row and getProductInfo returned an empty object.
            if (string.IsNullOrWhiteSpace(productname))
            {
                productname = Config.SysProductConfig.Current.ProductName;
            }
            this.Context["productinfo"] = Config.SysProductConfig.Current.ProductIntroduce;
            this.Context["producthotwire"] = Config.SysProductConfig.Current.ProductHotwire;
            this.Context["companyName"] = Config.SysProductConfig.Current.CompanyName;
            this.Context["companyAddr"] = Config.SysProductConfig.Current.CompanyAddr;
            this.Context["companyPost"] = Config.SysProductConfig.Current.CompanyPost;
            this.Context["companyNet"] = Config.SysProductConfig.Current.CompanyNet;
            this.Context["productRemark"] = Config.SysProductConfig.Current.ProductRemark;
            var productVersion = Config.SysProductConfig.Current.ProductVersion;
            // The configured version is wrapped in 【】 only when present. For example, productname
            // X and ProductVersion A give "X V{GetVersion}【A】", while an empty ProductVersion
            // leaves nothing after the assembly-level version.
            if (!string.IsNullOrEmpty(productVersion))
            {
                productVersion = "【" + productVersion + "】";
            }
            this.Context["productName"] = string.Format("{0} V{1}{2}", productname, VersionInfo.GetVersion, productVersion);

            // madeno is read without a default; getMadeNoInfo turns a blank or null value into an
            // empty string.
            this.Context["MadeNoInfo"] = this.getMadeNoInfo(sysData.GetValue<string>("madeno"));
            var version = sysData.GetValue("version", "");
            this.Context["dbVersion"] = string.Format("V{0}", version);
            this.Context["LastScript"] = sysData.GetValue("lastscript", "");
            this.Context["mversion"] = sysData.GetValue("mversion", "");
            // The check compares the raw version text, before the V prefix is added for dbVersion,
            // so it sees exactly what sys_sysdata stores.
            this.Context["verionMatchText"] = VersionIsMatch(version);
            this.Context["companyname"] = sysData.GetValue("company", "");
            this.Context["aName"] = getAreaCode(sysData.GetValue("areaname", ""));
            this.Context["dogno"] = sysData.GetValue("dogno", "");
            // zcflag 1 shows the registered text with zcdate. Any other value, or a missing flag
            // defaulting to 0, shows "未注册" only when dogno is non-empty, and nothing otherwise.
            if (sysData.GetValue("zcflag", 0) == 1)
            {
                this.Context["zcstatus"] = string.Format("已注册（{0}）", sysData.GetValue("zcdate", ""));
            }
            else
            {
                this.Context["zcstatus"] = sysData.GetValue("dogno", "") == "" ? "" : "未注册";
            }
            this.Context["usedate"] = sysData.GetValue("usedate", "");
            // enddate and serverexpiringtime pass through FormatDateCN, while usedate is shown as
            // stored.
            this.Context["enddate"] = sysData.GetValue("enddate", "").FormatDateCN();
            this.Context["ServerEndDate"] = sysData.GetValue("serverexpiringtime", "").FormatDateCN();
            this.Context["issaas"] = TelriDor.Web.Config.MasterConfigSettings.IsSaas;
            this.Context["isSaasText"] = TelriDor.Web.Config.MasterConfigSettings.IsSaas ? "是" : "否";
            // The program version and build time come from the assembly holding this page, not
            // from the database; the build time is that file's last write time.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            this.Context["version"] = GetVersion(executingAssembly.GetName().Version);
            this.Context["date"] = GetDate(executingAssembly);

            //微联通信息
            var wltInfo = getWltInfo();
            // A missing WLT row yields an empty object, so isstop defaults to 0 and this branch
            // shows an empty buy text and end date. A non-zero isstop keeps the buy text but
            // replaces the end date with "已停用".
            if (wltInfo.GetValue("isstop", 0) == 0)
            {
                this.Context["wlt_buytext"] = getBuyText(wltInfo);
                this.Context["wlt_enddate"] = wltInfo.GetValue("expiringtime", "");
            }
            else
            {
                this.Context["wlt_buytext"] = getBuyText(wltInfo);
                this.Context["wlt_enddate"] = "已停用";
            }

            // The same WLT row supplies the mobile user count appended to the general user number
            // text.
            this.Context["userNumInfo"] = this.bindUserNumInfo(wltInfo);

        }


        /// <summary>
        /// 获取产品信息
        /// </summary>
        /// <returns></returns>
        private IHashObject getProductInfo()
        {
            // Reads through the context from CreateFxMaster, unlike the other readers here, which
            // use Create. A missing row becomes an empty HashObject, so the caller never gets
            // null.
            using (IDbContext Context = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                var sql = "SELECT TOP 1 productname, comment FROM FMD_Product";
                var dataRow = Context.SelectFirstRow(sql);
                if (dataRow == null)
                {
                    dataRow = new HashObject();
                }
                return dataRow;
            }
        }

        /// <summary>
        /// 购买年限
        /// </summary>
        /// <param name="rowData"></param>
        /// <returns></returns>
        private string getBuyText(IHashObject rowData)
        {
            // A missing buyall reads as -1. For example, 1 gives "买断", 0 gives "年费", and -1 or any
            // other number gives an empty string.
            int buyAll = rowData.GetValue("buyall", -1);       //-1没有值  0-年费 1-买断
            if (buyAll == 1)
            {
                return "买断";
            }
            else if (buyAll == 0)
            {
                return "年费";
            }
            return "";
        }

        /// <summary>
        /// 绑定用户数信息
        /// </summary>
        /// <param name="wltData"></param>
        /// <returns></returns>
        private string bindUserNumInfo(IHashObject wltData)
        {
            // A null input is replaced by an empty object, which makes usercount read as empty.
            if (wltData == null)
            {
                wltData = new HashObject();
            }
            var colVal = wltData.GetValue("usercount", "");
            var wltInfo = "";
            // Example: usercount "50" adds " 移动应用：50用户" after the text from
            // VersionUtils.GetUserNumInfo; a blank count adds nothing.
            if (!string.IsNullOrWhiteSpace(colVal))
            {
                wltInfo = string.Format(" 移动应用：{0}用户", colVal);
            }
            return string.Format("{0}{1}", Core.Versions.VersionUtils.GetUserNumInfo(), wltInfo);
        }

        /// <summary>
        /// Returns the first Sys_AllowModules row whose GoodsType is 'WLT', reading only the four
        /// columns that Initialize and getBuyText use. Without such a row it returns an empty
        /// HashObject.
        /// </summary>
        private IHashObject getWltInfo()
        {
            IHashObject rowData;
            using (IDbContext Context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = "SELECT TOP 1 expiringtime,usercount,buyall,isstop FROM Sys_AllowModules where GoodsType='WLT'";
                rowData = Context.SelectFirstRow(sql);
                if (rowData == null)
                {
                    rowData = new HashObject();
                }
            }
            return rowData;
        }

        /// <summary>
        /// 获取MadeNo
        /// </summary>
        /// <param name="madeNo"></param>
        /// <returns></returns>
        private string getMadeNoInfo(string madeNo)
        {
            // Whitespace or null gives an empty string; any other value comes back as the same
            // text.
            if (string.IsNullOrWhiteSpace(madeNo))
            {
                return string.Empty;
            }
            return string.Format("{0}", madeNo);
        }

        /// <summary>
        /// 验证版本是不是一致
        /// </summary>
        /// <param name="dbVersion"></param>
        /// <returns></returns>
        private string VersionIsMatch(string dbVersion)
        {
            if ("7.0.0.0" != dbVersion)
            {
                return "应用程序、账套的版本信息不匹配！";
            }
            return "";
        }

        /// <summary>
        /// Maps the exact codes "01" to "36" onto region names; for example, "07" gives "湖北".
        /// Because the match is exact, "7", " 07" or any unknown code returns an empty string.
        /// </summary>
        private static string getAreaCode(string areaname)
        {
            string aname = "";
            switch (areaname)
            {
                case "01":
                    aname = "四川";
                    break;
                case "02":
                    aname = "重庆";
                    break;
                case "03":
                    aname = "广东";
                    break;
                case "04":
                    aname = "广西";
                    break;
                case "05":
                    aname = "海南";
                    break;
                case "06":
                    aname = "福建";
                    break;
                case "07":
                    aname = "湖北";
                    break;
                case "08":
                    aname = "哈尔滨";
                    break;
                case "09":
                    aname = "辽宁";
                    break;
                case "10":
                    aname = "吉林";
                    break;
                case "11":
                    aname = "黑龙江";
                    break;
                case "12":
                    aname = "北京";
                    break;
                case "13":
                    aname = "天津";
                    break;
                case "14":
                    aname = "河北";
                    break;
                case "15":
                    aname = "内蒙古";
                    break;
                case "16":
                    aname = "山东";
                    break;
                case "17":
                    aname = "江苏";
                    break;
                case "18":
                    aname = "浙江";
                    break;
                case "19":
                    aname = "上海";
                    break;
                case "20":
                    aname = "安徽";
                    break;
                case "21":
                    aname = "江西";
                    break;
                case "22":
                    aname = "河南";
                    break;
                case "23":
                    aname = "湖南";
                    break;
                case "24":
                    aname = "云南";
                    break;
                case "25":
                    aname = "贵州";
                    break;
                case "26":
                    aname = "青海";
                    break;
                case "27":
                    aname = "西藏";
                    break;
                case "28":
                    aname = "新疆";
                    break;
                case "29":
                    aname = "陕西";
                    break;
                case "30":
                    aname = "甘肃";
                    break;
                case "31":
                    aname = "宁夏";
                    break;
                case "32":
                    aname = "山西";
                    break;
                case "33":
                    aname = "香港";
                    break;
                case "34":
                    aname = "澳门";
                    break;
                case "35":
                    aname = "台湾";
                    break;
                case "36":
                    aname = "其它地区";
                    break;
                default:
                    aname = "";
                    break;
            }
            return aname;
        }

        private string GetVersion(Version version)
        {
            return "V" + version.ToString();
        }

        private string GetDate(Assembly assembly)
        {
            // Any exception from reading the file time is swallowed, and the page then shows an
            // empty build date.
            try
            {
                DateTime lastWriteTime = File.GetLastWriteTime(assembly.Location);
                return lastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch
            {
                return "";
            }
        }

        private static DateTime minVersionDateTime = new DateTime(2000, 1, 1, 0, 0, 0);

        /// <summary>
        /// Public and static, so it needs no page instance. It loads every sys_sysdata row into one
        /// HashObject keyed by subname, trimmed and lower-cased, so " MadeNo " and "madeno" hit the
        /// same key. A later row with a duplicate name overwrites an earlier one, and subvalue is
        /// stored as returned, without conversion.
        /// </summary>
        public static IHashObject GetSysDataInfo()
        {
            using (IDbContext mainContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                HashObject sysData = new HashObject();
                var dataSet = mainContext.Select(string.Format(@"select subno,subname,subvalue,subcomment from sys_sysdata"));
                foreach (var dataRow in dataSet)
                {
                    sysData[dataRow["subname"].ToString().Trim().ToLower()] = dataRow["subvalue"];
                }
                return sysData;
            }
        }
    }
}
