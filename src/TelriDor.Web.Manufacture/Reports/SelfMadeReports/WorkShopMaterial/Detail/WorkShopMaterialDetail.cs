/*
 * Builds the workshop material stock detail report page. Initialize checks whether the requested
 * PID has child items and sets display flags and captions from that. It then places in Context,
 * for the page, the data provider, the bill type list, the opening quantity and amount, and
 * permission and config flags. The opening figures come from GetPreDateQtyOrTotal, which the page
 * can also call directly as a web method. Rows are fetched later by
 * WorkShopMaterialDetailDataProvider, built from the same pageParams. The other web methods
 * resolve bill load URLs and how cost price shows for a price type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.Detail
{
    public class WorkShopMaterialDetail : ReportBaseController<WorkShopMaterialDetailPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            var isParent = CheckBaseIsParent();//判断是否是父项商品
            Context["ptypeHint"] = isParent ? "商品类别：" : "所查商品：";
            // The number and bill type columns hide, and the product type hint shows, only when
            // the item is a parent and the page was opened from outside the menu; in every other
            // case the defaults stay.
            Context["showNum"] = isParent && pageParams.IsNotFromMenu ? false : true;
            Context["showbilltype"] = isParent && pageParams.IsNotFromMenu ? false : true;
            Context["showptype"] = isParent && pageParams.IsNotFromMenu ? true : false;  //一级父项时显示 "包含下属",不进入报表显示

            Context["StockStatusDetailDataSource"] = new WorkShopMaterialDetailDataProvider(pageParams);
            Context["billtypes"] = GetBillTypeList();
            // Opening balance before StartDate, filtered like the report; both values are 0 when
            // the procedure returns no row.
            var dic = GetPreDateQtyOrTotal(pageParams);
            var iniqty = Convert.ToDecimal(dic["dcQty"]).ToQty();
            var initotal = Convert.ToDecimal(dic["dcTotal"]).ToTotal();
            Context["iniqty"] = DigitConfigSetting.FormaDigit(iniqty, DigitType.Qty);
            Context["initotal"] = DigitConfigSetting.FormaDigit(initotal, DigitType.Total);
            Context["isExport"] = LimitSetting.LIMIT_WORKSHOPMATERIALDETAIL_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_WORKSHOPMATERIALDETAIL_PRINT;
            Context["IsUseAllotOnpassage"] = UserConfigSetting.UseGoodsAllotIntranAndCheck;
            // Users without LIMIT_CHECKRECPRICE see the cost price masked as ****.
            Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";
            Context["Batmodify"] = LimitSetting.LIMIT_BILL_MODIFY;
        }

        [WebMethod]
        public IHashObject GetPreDateQtyOrTotal(WorkShopMaterialDetailPageParams pageParams)
        {
            decimal qty = 0;
            decimal total = 0;
            var hash = new HashObject();

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperatorID", pageParams.OperatorId);
                param.Add("@StartDate", pageParams.StartDate);
                param.Add("@PID", pageParams.PID.AsEmptyIfNull());
                param.Add("@WID", pageParams.WID.AsEmptyIfNull());
                param.Add("@EID", pageParams.EID.AsEmptyIfNull());
                param.Add("@SID", pageParams.SID);
                param.Add("@ItemId", pageParams.ItemID.AsEmptyIfNull());
                param.Add("@GoodsNumber", pageParams.GoodsNumber.AsEmptyIfNull());
                var dt = db.QueryDataTable("Gp_GetMaterialPreDateQtyOrTotal", param, commandType: CommandType.StoredProcedure);
                // If several rows come back, the values of the last row are kept.
                foreach (DataRow dr in dt.Rows)
                {
                    qty = Convert.ToDecimal(dr["qty"]);
                    total = Convert.ToDecimal(dr["total"]);
                }
                hash["dcQty"] = qty;
                hash["dcTotal"] = total;
            }
            return hash;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_WORKSHOPMATERIALDETAIL_SEARCH",
                PageTitle = "车间物料库存状况明细表"
            };
        }

        private bool CheckBaseIsParent()
        {
            // Defaults to false, so a PID with no row in bas_ptype counts as a leaf item; only a
            // sonnum other than "0" marks a parent.
            bool isParent = false;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@pid", pageParams.PID);
                DataTable dt = db.QueryDataTable("select top 1 sonnum from bas_ptype where pid=@pid", param);
                if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["sonnum"].ToString() != "0")
                {
                    isParent = true;
                }
            }
            return isParent;
        }

        private IHashObjectList GetBillTypeList()
        {
            // Bill types whose BillModule is 100, with name, sort order and detail table, for the
            // page's bill type filter.
            string sql = "select Billtype,BillName,SortId,detailTable from sys_BillName where BillModule=100";

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return db.Select(sql);
            }
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Gives the URL used to open a bill of the given type from a report row.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public string ShowCostPrice(int pricetype)
        {
            return TelriDor.Web.ReportModules.Common.ReportCommonSettings.LimitConfig.ShowCostPrice(pricetype);
        }
    }
}
