/*
 * Builds the subcontract material detail report page, mostly by filling Context entries for the
 * view. Initialize first calls CheckBaseIsParent to learn whether the selected product has
 * children, and uses that to pick the product label and decide whether quantity columns show. It
 * then attaches the data provider, loads the bill type list, and fetches the opening balance
 * through GetPreDateQtyOrTotal, rounding and formatting each figure. Permission flags from
 * LimitSetting decide export, print, batch modify and cost-price masking. The remaining web
 * methods are Ajax entry points that pass straight through to shared services.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Detail
{
     [Galbenia.Web.Script.NeedLogin]
    public class SubcontractMaterialDetail : ReportBaseController<SubcontractMaterialDetailPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            var hasDetail = CheckBaseIsParent();
            Context["ptypeHint"] = hasDetail ? "商品类别：" : "所查商品：";
            // Quantity columns show for a product without children, or whenever PId is zero or
            // negative. For example, PId = 0 shows them whatever hasDetail is.
            Context["showNum"] = !hasDetail || pageParams.PId <= 0;
            // Float quantity uses the same condition as showNum and also needs the double-unit
            // setting to be on.
            Context["showfloatqty"] = (!hasDetail || pageParams.PId <= 0) && UserConfigSetting.DoubleUnit;//双计量单位
            Context["StockStatusDetailDataSource"] =
                new SubcontractMaterialDetailDataProvider(pageParams);
            Context["billtypes"] = GetBillTypeList();
            // Calls the Ajax method in-process with the same pageParams, so the dictionary keys
            // read below must match those it writes.
            var dict = GetPreDateQtyOrTotal(pageParams);
            // Each figure is rounded with ToQty or ToTotal and then formatted to the configured
            // digits. The float quantity uses Qty digits, not a digit type of its own.
            decimal dcQty = DigitConfigExtension.ToQty(Convert.ToDecimal(dict["dcQty"]));
            decimal dcfloatQty = DigitConfigExtension.ToQty(Convert.ToDecimal(dict["dcfloatQty"]));
            decimal dcTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(dict["dcTotal"]));

            Context["iniqty"] = DigitConfigSetting.FormaDigit(dcQty, DigitType.Qty);
            Context["inifloatqty"] = DigitConfigSetting.FormaDigit(dcfloatQty, DigitType.Qty);
            Context["initotal"] = DigitConfigSetting.FormaDigit(dcTotal, DigitType.Total);
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALDETAIL_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALDETAIL_PRINT;
            // Users without the cost-price permission get the "****" placeholder instead of an
            // empty string.
            Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";
            Context["Batmodify"] = LimitSetting.LIMIT_BILL_MODIFY;
        }

        /// <summary>
        /// 获取期初
        /// </summary>
        /// <param name="pageParam"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Galbenia.Web.Script.IHashObject GetPreDateQtyOrTotal(
            SubcontractMaterialDetailPageParams pageParam )
        {
            // These zeros are the returned values when the procedure yields no rows.
            decimal dcQty = 0; decimal dcfloatQty = 0; decimal dcTotal = 0;
            IHashObject _hasObj = new HashObject();
            using (var statement = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parm = new SqlDbParameters();
                parm.Add("@OperatorID", SessionManager.EID);
                parm.Add("@StartDate", pageParam.StartDate);
                parm.Add("@PID", pageParam.PId);
                // Null string filters are sent as empty strings rather than nulls.
                parm.Add("@dealbid", pageParam.DealBId.AsEmptyIfNull());
                parm.Add("@EID", pageParam.EId.AsEmptyIfNull());
                parm.Add("@SID", pageParam.SId);
                parm.Add("@ItemId", pageParam.ItemID.AsEmptyIfNull());
                parm.Add("@GoodsNumber", pageParam.GoodsNumber.AsEmptyIfNull());

                var dtResult = statement.QueryDataTable("Gp_SubcontractMaterialPreDateQtyOrTotal", parm, null, null, CommandType.StoredProcedure);

                // When several rows come back, each one overwrites the totals, so the last row's
                // values are the ones kept.
                foreach (System.Data.DataRow dr in dtResult.Rows)
                {
                    dcQty = Convert.ToDecimal(dr["qty"]);
                    dcfloatQty = Convert.ToDecimal(dr["floatqty"]);
                    dcTotal = Convert.ToDecimal(dr["total"]);
                }
                _hasObj["dcQty"] = dcQty;
                _hasObj["dcfloatQty"] = dcfloatQty;
                _hasObj["dcTotal"] = dcTotal;
            }
            return _hasObj;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageID = "LIMIT_SUBCONTRACTMATERIALDETAIL_SEARCH", PageTitle = "委外物料库存状况明细表" };
        }

        /// <summary>
        /// Reads sonnum from the first bas_ptype row with the page's PId. It returns false when no
        /// row matches or sonnum prints as "0".
        /// </summary>
        private bool CheckBaseIsParent()
        {
            bool bolret = false;
            using (var statement = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var strSql = @"select top 1 sonnum from bas_ptype where pid=@pid";
                var parm = new SqlDbParameters();
                parm.Add("@pid", pageParams.PId);
                var dr = statement.QueryDataTable(strSql, parm, null, null, CommandType.Text);
                if (dr != null && dr.Rows.Count > 0)
                {
                    // The test is on the text form, so a database null (empty text) also counts as
                    // having children.
                    if (dr.Rows[0]["sonnum"].ToString() != "0")
                    {
                        bolret = true;
                    }
                }
            }
            return bolret;
        }

        private IHashObjectList GetBillTypeList()
        {
            // Uses a fixed list of bill type codes and returns every column of the matching
            // Sys_BillName rows.
            string sqlStr = @"SELECT * FROM dbo.Sys_BillName WHERE BillType IN ('802','803','804','805','810','809')";
            using (var statement = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return statement.Select(sqlStr, null, null, null, CommandType.Text);
            }
        }

        /// <summary>
        /// 获取前台传过来的BillType,返回BillLoadUrl实例
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns>返回包含SelBillType和BillLoadUrl的BillLoadUrl实例</returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 只有特殊账户才能查看进价。
        /// </summary>
        /// <param name="pricetype">进价类别</param>
        /// <returns></returns>
        [WebMethod]
        public string ShowCostPrice(int pricetype)
        {
            return TelriDor.Web.ReportModules.Common.ReportCommonSettings.LimitConfig.ShowCostPrice(pricetype);
        }
    }
}
