/*
 * Prepares the selector for audited stock bills of one bill type. Initialize sets the query range
 * from the month-process date to today and builds the data provider from pageParams. It fills
 * Context with a cost mask, a warehouse label and the red-word flag, then calls SetContextValue
 * for the dates, the counterparty list type and the currencies. The third-party payment flag can
 * be on only for the other-in and other-out bill types.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using JalviTec.ORM;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 已审核单据
    /// </summary>
    public class SelectStockAuditBill : SelectBillBaseController<SelectStockAuditBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            string billtype = pageParams.BillType.ToString();
            pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            pageParams.EndDate = DateTime.Now.FormatCN();

            Context["FillSelectAuditBillDs"] = new SelectStockAuditBillDataProvider(pageParams);
            // Without the cost-price check permission, the page gets "****" instead of an empty
            // string.
            Context["passWordText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            // Packet bills get a different warehouse label from all other bill types.
            Context["showktype"] = pageParams.BillType == (int)BillType.PACKET_VCHTYPE ? "出库仓库" : "仓库";
            Context["showRedword"] = pageParams.ShowRedWord;

            SetContextValue(billtype);
            var isshowdealb = pageParams.BillType == (int)BillType.OTHERINBILLL_VCHTYPE || pageParams.BillType == (int)BillType.OTHEROUTBILL_VCHTYPE;
            Context["isshowdealb"] = isshowdealb;
            // True only when the bill type is one of those two types and UsedThirdPartyPay is on.
            Context["BillSettings_UsedThirdPartyPay"] = isshowdealb && UserConfigSetting.UsedThirdPartyPay;
            Context["SelectStockAuditBill"] = "SelectStockAuditBill" + pageParams.BillType;
        }

        private void SetContextValue(string strBillType)
        {
            Context["startDate"] = StypeMonthProcSetting.MonthProcDate;
            // The end date shown to the page comes from GetCruDate, while the query's EndDate was
            // set from DateTime.Now.FormatCN in Initialize.
            Context["endDate"] = ApplicationUtil.GetCruDate();

            Context["billtype"] = pageParams.BillType;

            string strBillStyle = ApplicationUtil.CheckBillInfo(Convert.ToInt16(strBillType), 2, 4);

            Context["btypeLx"] = getBtypeLx(strBillStyle);
            Context["moneytype"] = SetMoneyType();
        }
        /// <summary>
        /// 获取往来列表类型
        /// </summary>
        private int getBtypeLx(string strBillStyle)
        {
            if (UserConfigSetting.BtypeAll)
            {
                return 3;
            }
            else
            {
                // "B1B2" is tested before "B1" because a style with "B1B2" also contains "B1". For
                // example, "B2" alone gives 2 and a style with neither gives 1.
                if (strBillStyle.IndexOf("B1B2") >= 0)
                {
                    return 3;
                }
                else if (strBillStyle.IndexOf("B1") >= 0)
                {
                    return 1;
                }
                else if (strBillStyle.IndexOf("B2") >= 0)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
        }
        /// <summary>
        /// 绑定币种下拉框
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList ihashlist = new HashObjectList();
            string strSql = "SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                ihashlist = context.Select(strSql);
            }

            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("cid", "");
            dic.Add("usercode", "");
            dic.Add("fullname", "");
            dic.Add("Sysrow", "");
            dic.Add("basistype", "");
            dic.Add("rate", "");

            // The blank row at index 0 gives the currency list an empty first entry with the same
            // six keys.
            ihashlist.Insert(0, new HashObject(dic));

            return ihashlist;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("showStype", UserConfigSetting.IfSType, false);
        }
    }
}
