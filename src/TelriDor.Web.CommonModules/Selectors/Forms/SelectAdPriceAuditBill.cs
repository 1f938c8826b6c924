/*
 * Prepares a selector for audited price adjustment bills. It sets the page params' date range from
 * the month process date to today and builds the data provider from those params. It then fills
 * the context with the dates, the bill type, a cost price mask and a per-bill-type key, and
 * exposes GetLoadUrl as a web method.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectAdPriceAuditBill : SelectBillBaseController<SelectAdPriceAuditBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            string strBillType = base.pageParams.BillType.ToString();
            // Both dates are assigned before the provider is built from the params.
            base.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            base.pageParams.EndDate = DateTimeExtensions.FormatCN(DateTime.Now);
            Context["FillSelectAuditBillDs"] = new TelriDor.Web.CommonModules.Selectors.DataProviders.SelectAdPriceAuditBillDataProvider(base.pageParams);
            // When LIMIT_CHECKCOSTPRICE is off the text is the mask "****"; otherwise it is empty.
            Context["passWordText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            SetContextValue(strBillType);
            Context["SelectAdPriceAuditBill"] = "SelectAdPriceAuditBill" + strBillType;
        }

        /// <summary>
        /// 获取上下文内容
        /// </summary>
        private void SetContextValue(string strBillType)
        {
            Context["startDate"] = StypeMonthProcSetting.MonthProcDate;
            Context["endDate"] = DateTimeExtensions.FormatCN(DateTime.Now);
            Context["billtype"] = base.pageParams.BillType;

            // The bill type must fit in a short, since Convert.ToInt16 throws otherwise. The
            // returned value is not kept.
            ApplicationUtil.CheckBillInfo((short)Convert.ToInt16(strBillType), (short)2, (short)4);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("showStype", UserConfigSetting.IfSType);
        }
    }
}
