/*
 * Serves the page where stock upper and lower alarm limits are viewed and set. Initialize
 * publishes the search defaults, the import, print and export permissions, and a
 * StockAlermSetDataProvider built from the page parameters. DealAlerm saves limits for a single
 * item through Gp_DealStockAlermSetData. DealAlertPlSet runs GP_StockAlarmAutoSet to compute
 * limits from formulas, and reports the two name outputs as a status code. Each web method opens
 * its own database context from the IoC factory and disposes it before returning.
 */
using Galbenia;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Versions;
using System;
using System.IO;
using System.Data;
using Galbenia.Web.Ajax;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning {
    [NeedLogin]
    public class StockAlermSet : ReportBaseController<StockAlermSetPageParam> {

        public override void Initialize() {
            base.Initialize();
            Context["musercode"] = pageParams.UserCode;
            Context["mfullname"] = pageParams.FullName;
            // mptypeid is first set to an empty string and then overwritten from
            // UserInfoSetting.PublicManPty below, so the later value is the one the view sees.
            Context["mptypeid"] = "";
            Context["mkid"] = 1;
            Context["data"] = new StockAlermSetDataProvider(pageParams);

            Context["btnImport"] = LimitSetting.LIMIT_STOCKALERM_BATCHIMPORT;

            Context["displaystop"] = "";
            // Warehouse and branch filters both start at "00000".
            Context["ktypeid"] = "00000";
            Context["stypeid"] = "00000";
            Context["mptypeid"] = UserInfoSetting.PublicManPty;

            Context["isImport"] = LimitSetting.LIMIT_STOCKALERM_SET_IMPORT;
            Context["allowPrint"] = LimitSetting.LIMIT_STOCKALERM_SET_PRINT;
            Context["allowExport"] = LimitSetting.LIMIT_STOCKALERM_SET_EXPORT;
        }
        public override ReportPageInfo GetPageInfo() {
            return new ReportPageInfo { PageID = "LIMIT_STOCKALERM_SET_SEARCH", PageTitle = "库存上下限报警设置" };
        }

        #region 私有方法
        /// <summary>
        /// Each array entry is a comma-separated record: table key, range prompt, code label and
        /// name label. The key is compared case-insensitively. For example, "STOCK" matches the
        /// "stock" entry and yields its three strings. The loop does not stop at a match, so a
        /// later duplicate key would win. If nothing matches, all three results are empty strings.
        /// </summary>
        private IHashObject GetBaseTypeInfo(string dbName) {
            string reportName = "";
            string usercode = "";
            string fullname = "";
            IHashObject htResult = new HashObject();

            string[] sourcesArr = new string[] { 
                "atype,请输入科目的筛选范围,科目编号：,科目名称：",
                "bas_ptype,请输入商品的筛选范围,商品编号：,商品名称：", 
                "ptypebyparname,请输入商品的筛选范围,商品编号：,商品名称：",
                "btype,请输入单位的筛选范围,单位编号：,单位名称：", 
                "jtype,请输入客户的筛选范围,客户编号：,客户名称：",
                "gtype,请输入供货商的筛选范围,供货商编号：,供货商名称：",
                "stock,请输入仓库的筛选范围,仓库编号：,仓库名称：",
                "bas_employee,请输入职员的筛选范围,职员编号：,职员名称：",
                "checke,请输入制单人的筛选范围,制单人编号：,制单人名称：", 
                "bas_department,请输入部门的筛选范围,部门编号：,部门名称：",
                "Bas_AreaType,请输入地区的筛选范围,地区编号：,地区名称：",
                "loginuser,请输入操作员的筛选范围,操作员编号：,操作员名称：",
                "allloginuser,请输入操作员的筛选范围,操作员编号：,操作员名称：",
                "RepairAutoType,请输入维修车型的筛选范围,维修车型编号：,维修车型名称：",
                "RepairItems,请输入维修项目的筛选范围,维修项目编号：,维修项目名称：",
                "CombList,请输入套餐的筛选范围,套餐编号：,套餐名称：", 
                "bas_stype,请输入分支机构的筛选范围,分支机构编号：,分支机构名称：", 
                "acbank,请输入银行账户的筛选范围,银行账号：,账户名称：",
                "goodsdepository,请输入货位的筛选范围,货位编号：,货位名称：",
                "Ac_FixedAssets,请输入固定资产的筛选范围,固定资产编号：,固定资产名称：",
                "AcOtherGains,请输入其他收入的筛选范围,其他收入编号：,其他收入名称：",
                "AcCurrency,请输入币种的筛选范围,币种编号：,币种名称：", 
                "cargotype,请输入货位的筛选范围,货位编号：,货位名称：",
                "branchinfo,请输入门店档案的筛选范围,门店编号,门店名称",
                "posinfo,请输入POS的筛选范围,POS编号,POS名称",
                "taxinfo,请输入税务资料的筛选范围,税种编码,税种名称",
                "salesman,请输入业务员的筛选范围,业务员编号：,业务员名称：", 
                "bas_btype,请输入结算单位的筛选范围,结算单位编号：,结算单位名称：",
                "Ac_Items,请输入项目的筛选范围,项目编号：,项目名称：",
                "Bas_CarriageUnit,请输入常用承运单位的筛选范围,承运单位编号：,承运单位名称："};


            foreach (object str in sourcesArr) {
                string[] strArr = str.ToString().Split(',');
                if (dbName.ToLower() == strArr[0].ToString().ToLower()) {
                    reportName = strArr[1];
                    usercode = strArr[2];
                    fullname = strArr[3];
                }
            }
            htResult["strReportName"] = reportName;
            htResult["strUserCode"] = usercode;
            htResult["strFullName"] = fullname;

            return htResult;
        }
        #endregion


        #region 库存上下限批量处理
        [WebMethod]
        public int DealAlerm(string ptypeid, decimal sx, decimal xx, decimal kc, int pid, string ktypeid) {
            int result = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var parameters = new SqlDbParameters();

                parameters.Add("@ptypeid", ptypeid);
                parameters.Add("@pid", pid);
                parameters.Add("@isfo", '0');
                parameters.Add("@sx", sx);
                parameters.Add("@xx", xx);
                parameters.Add("@kc", kc);
                parameters.Add("@ktypeid", ktypeid);
                parameters.Add("@type", 1);
                parameters.Add("@operatorid", SessionManager.EID);
                try {
                    result = dbContext.ExecuteReturnValueProcedure("Gp_DealStockAlermSetData", parameters);
                } catch (Exception) {
                    throw new Exception("保存上下限失败！");
                }
            }
            return result;
        }
        #endregion


        #region 自动设置库存上下限
        /// <summary>
        /// The d parameters form three formula groups, as their parameter names show: d1x feed the
        /// Up fields, d2x the Down fields and d3x the Order fields. Each group has a formula, a
        /// calculation choice and a decimal factor. KID is an int here.
        /// </summary>
        [WebMethod]
        public object[] DealAlertPlSet(string usercode, string fullname, string ptypid, string querytype, int kid, string d11, string d12, decimal d13, string d21, string d22, decimal d23, string d31, string d32, decimal d33) {
            int iop = 0;
            string LeftFullName;
            string RightFullName;
            // This context is created outside a using block, so the finally clause below disposes
            // it on every path, including the rethrow.
            var dbContext = IocInstance.Resolve<IDbContextFactory>().Create();
            try {
                var param = new SqlDbParameters();
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@PUserCode", usercode);
                param.Add("@PFullName", fullname);
                param.Add("@KID", kid);
                param.Add("@UpFormula", d11);
                param.Add("@UpCalculate", d12);
                param.Add("@UpFactor", d13);
                param.Add("@DownFormula", d21);
                param.Add("@DownCalculate", d22);
                param.Add("@DownFactor", d23);
                param.Add("@OrderFormula", d31);
                param.Add("@OrderCalculate", d32);
                param.Add("@OrderFactor", d33);
                param.Add("@LeftFullName", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                param.Add("@RightFullName", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                param.Add("@ptypeids", ptypid);
                param.Add("@querytype", querytype);
                try {
                    dbContext.Execute("GP_StockAlarmAutoSet", param, commandType: CommandType.StoredProcedure);

                    // The two name outputs are read only after the procedure has completed.
                    LeftFullName = param.Get<string>("@LeftFullName");
                    RightFullName = param.Get<string>("@RightFullName");
                    // The four tests cover every pairing, so exactly one of them sets iop. Both
                    // empty gives 0, only the right name set gives -1, only the left name set
                    // gives -2, and both set gives -3. For example, "" and "X" give -1.
                    if (LeftFullName.Equals("") && RightFullName.Equals(""))
                        iop = 0;
                    if (LeftFullName.Equals("") && !RightFullName.Equals(""))
                        iop = -1;
                    if (!LeftFullName.Equals("") && RightFullName.Equals(""))
                        iop = -2;
                    if (!LeftFullName.Equals("") && !RightFullName.Equals(""))
                        iop = -3;
                    return new object[] { iop, LeftFullName, RightFullName };

                } catch (Exception) {
                    throw new Exception("保存上下限失败！");
                }
            } finally {
                if (dbContext != null)
                    dbContext.Dispose();
            }
        }
        #endregion
    }
}
