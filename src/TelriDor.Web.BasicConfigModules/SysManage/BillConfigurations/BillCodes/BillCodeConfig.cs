/*
 * Loads the bill-numbering settings for the page and writes edited ones back. Initialize reads
 * FunctionConfigHelper.Settings into BillCodeConfigOptions, round-trips the result through JSON
 * with LowerPropertyNamesContractResolver, and puts that object and the CanModify flag into
 * Context for the page. Save passes every option to the GP_SaveBillCodeConfig procedure and then
 * invalidates the UserConfigSetting and SysDataSetting caches. Each call opens its own connection
 * and disposes it.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Logger;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillCodes
{
    /// <summary>
    /// Settings shape shared by loading and saving. The initializers give a new instance IfBillCode
    /// 1, FlowLen 1, BillCodeIndex "T", BillCodeDateSeparator "0", billcodereplace "0" and
    /// AlertBillCodeRepeat 1, with the other ints at 0.
    /// </summary>
    public class BillCodeConfigOptions
    {

        public int IfBillCode { get; set; } = 1;

        /// <summary>
        /// 单据编码生成方式, 5 - 自动生成，1 - 流水号，2 - 手动输入
        /// </summary>
        public int NoBillCode { get; set; }

        /// <summary>
        /// 流水号长度
        /// </summary>
        public int FlowLen { get; set; } = 1;

        /// <summary>
        /// 单据编码生成规则
        /// </summary>
        public string BillCodeIndex { get; set; } = "T";

        /// <summary>
        /// 业务日期日否隔日自动生成新单号, 0-不允许
        /// </summary>
        public int PassOneDay { get; set; }

        /// <summary>
        /// 年月日之间分隔符, 0-无
        /// </summary>
        public string BillCodeDateSeparator { get; set; } = "0";

        /// <summary>
        /// 项目部是否允许流水号重复, 0-不允许
        /// </summary>
        public int BillCodeAllowRepeat { get; set; }

        /// <summary>
        /// 单号可用范围, 0-单据库, 1-账套库
        /// </summary>
        public int AlertBillCodeRepeat { get; set; } = 1;

        /// <summary>
        /// 单据编号修改提示, 0-禁用
        /// </summary>
        public int AlertBillCodeChange { get; set; }

        /// <summary>
        /// 单据编号位置,0- 编码+日期+标识  1-101  2-001
        /// </summary>
        public int FlowSet { get; set; }

        /// <summary>
        /// 是否要替换的字符串，需要替换了，流水号则从00000001开始即替换的值总是在00000001的前面
        /// </summary>
        public string billcodereplace { get; set; } = "0";
        /// <summary>
        /// 继续编号日期,0-30天/1个月，1-的次数
        /// </summary>
        public int BillCodeCreatetime { get; set; }

    }

    public class BillCodeItem
    {
        public string code { get; set; }

    }

    /// <summary>
    /// 自动编号自定义页
    /// </summary>
    public class CodeConfig : DbPage
    {
        /// <summary>
        /// Builds the page's Options and CanModify entries from a single connection that is
        /// disposed when the method returns.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                {
                    FunctionConfigHelper function = new FunctionConfigHelper(conn);
                    JavaScriptSerializer serilizer = JavaScriptSerializer.CreateInstance();
                    // Converts the stored Settings into the typed options, so the values pass
                    // through these properties before they reach the page.
                    BillCodeConfigOptions options = serilizer.ConvertToType<BillCodeConfigOptions>(function.Settings);
                    var s1 = JsonConvert.SerializeObject(options);
                    // Serializing with LowerPropertyNamesContractResolver decides the JSON
                    // property names the page will see; the values are the same as in options.
                    var s2 = JsonConvert.SerializeObject(options, new JsonSerializerSettings() { ContractResolver = new LowerPropertyNamesContractResolver() });
                    // Parsing s2 back gives an untyped object, so Context holds plain keyed data
                    // with the resolver's names rather than a BillCodeConfigOptions instance.
                    Context["Options"] = serilizer.DeserializeObject(s2);
                    Context["CanModify"] = function.CanModify;
                }
            }
        }

        /// <summary>
        /// Client-callable save. The caches are invalidated only after SaveBillCodeOptions returns,
        /// so an exception from the procedure call skips both invalidations.
        /// </summary>
        [WebMethod]
        public void Save(BillCodeConfigOptions options)
        {
            SaveBillCodeOptions(options);
            UserConfigSetting.InvalidateCache();
            SysDataSetting.InvalidateCache();
        }

        /// <summary>
        /// Sends each option as one named parameter of GP_SaveBillCodeConfig. A new option property
        /// must also be added here, or it is never stored.
        /// </summary>
        private void SaveBillCodeOptions(BillCodeConfigOptions options)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparam = new SqlDbParameters();
                dbparam.Add("@IfBillCode", options.IfBillCode);
                dbparam.Add("@NoBillCode", options.NoBillCode);
                dbparam.Add("@FlowLen", options.FlowLen);
                dbparam.Add("@Billcodeindex", options.BillCodeIndex);
                dbparam.Add("@PassOneDay", options.PassOneDay);
                dbparam.Add("@BillcodeDateSeparator", options.BillCodeDateSeparator);
                dbparam.Add("@billcodereplace", options.billcodereplace);
                dbparam.Add("@BillcodeAllowRepeat", options.BillCodeAllowRepeat);
                dbparam.Add("@AlertBillcodeRepeat", options.AlertBillCodeRepeat);
                dbparam.Add("@AlertBillcodeChange", options.AlertBillCodeChange);
                dbparam.Add("@FlowSet", options.FlowSet);
                dbparam.Add("@BillcodeCreateTime", options.BillCodeCreatetime);
                conn.ExecuteNonQueryProcedure("GP_SaveBillCodeConfig", dbparam);
            }
        }
    }
}
