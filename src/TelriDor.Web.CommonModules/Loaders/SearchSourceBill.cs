/*
 * Page controller for picking source bills. Initialize sets default filters, chooses outbound or
 * inbound labels, and seeds a one-day date range. It then puts the index and detail pager sources
 * into the context.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.Loaders
{
    public class SearchSourceBill : ParamsPagerController<SearchSourcePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Starting filters for both pager queries: bill state 3, completion filter 1 and bill
            // ids "0".
            this.pageParams.BillState = 3;
            this.pageParams.IfComplete = 1;
            this.pageParams.BillNumberIds = "0";
            // Only bill type 419 gets outbound labels; every other type gets inbound ones.
            if (this.pageParams.BillType == 419)
            {
                this.Context["Tname"] = "出库类型：";
                this.Context["Kname"] = "出库仓库：";
                this.Context["Lname"] = "出库完成不引入";
                this.Context["Wname"] = "未完成出库数量";
            }
            else
            {
                this.Context["Tname"] = "入库类型：";
                this.Context["Kname"] = "入库仓库：";
                this.Context["Lname"] = "入库完成不引入";
                this.Context["Wname"] = "未完成入库数量";
            }
            this.Context["Query"] = new { BillType = this.pageParams.FromBillType, BillName = this.pageParams.FromBillName, STypeId = this.pageParams.STypeId, SFullName = this.pageParams.SFullName, KTypeId = this.pageParams.KTypeId, KFullName = this.pageParams.KFullName, ETypeID = this.pageParams.ETypeID, EFullName = this.pageParams.EFullName };
            // InvariantInfo keeps the yyyy-MM-dd text the same under any thread culture. Start and
            // end are both today, so the first search covers a single day.
            string today = DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            this.pageParams.EndDate = today;
            this.pageParams.StartDate = today;
            this.Context["StartDate"] = today;
            this.Context["EndDate"] = today;
            this.Context["ShowSType"] = UserConfigSetting.IfSType;
            // Both providers take this same pageParams object, so the defaults and dates set above
            // reach their first queries.
            this.Context["BillIndexPagerDataSource"] = new BillIndexPagerDataProvider(this.pageParams);
            this.Context["BillDetailPagerDataSource"] = new BillDetailPagerDataProvider(this.pageParams);
        }
    }
}
