/*
 * Prepares the draft stock bill selector for one bill type. GetStartDate picks the initial bill
 * date when IsIni is 1 and the month-process date otherwise. Initialize uses that date for both
 * the query range and Context, then creates the draft data provider. It also adds the audit status
 * list, the currency list with a blank first row, the counterparty list type and the third-party
 * payment flags.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BillPublicService.Auditing;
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
    /// 草稿单据
    /// </summary>
    public class SelectStockDraftBill : SelectBillBaseController<SelectStockDraftBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            string billtype = pageParams.BillType.ToString();

            string startDate = GetStartDate();
            pageParams.StartDate = startDate;
            // The query's end date comes from GetCruDate, whereas the endDate placed in Context
            // below is DateTime.Now.FormatCN.
            pageParams.EndDate = ApplicationUtil.GetCruDate();

            Context["FillSelectDraftBillDs"] = new SelectStockDraftBillDataProvider(pageParams);

            Context["startDate"] = startDate;
            Context["endDate"] = DateTime.Now.FormatCN();

            // The bill type is stored here in string form, while the audit selectors store the
            // integer.
            Context["billtype"] = billtype;

            Context["title"] = "草稿列表";
            Context["auditlist"] = auditBindList();
            // The currency list goes under "Currencies" here rather than "moneytype".
            Context["Currencies"] = SetMoneyType();

            string strBillStyle = ApplicationUtil.CheckBillInfo(Convert.ToInt16(billtype), 2, 4);

            Context["btypeLx"] = getBtypeLx(strBillStyle);
            var isshowdealb = pageParams.BillType == (int)BillType.OTHERINBILLL_VCHTYPE || pageParams.BillType == (int)BillType.OTHEROUTBILL_VCHTYPE;
            Context["isshowdealb"] = isshowdealb;
            Context["BillSettings_UsedThirdPartyPay"] = isshowdealb && UserConfigSetting.UsedThirdPartyPay;


            Context["SelectStockDraftBill"] = "SelectStockDraftBill" + pageParams.BillType;
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        private string GetStartDate()
        {
            // IsIni 1 gives the initial bill date, and any other value gives the month-process
            // date.
            if (pageParams.IsIni == 1)
            {
                return ApplicationUtil.GetIniBillDate();
            }
            return StypeMonthProcSetting.MonthProcDate;
        }

        /// <summary>
        /// 审核状态下拉数据源
        /// </summary>
        private IHashObjectList auditBindList()
        {
            // The audit status options depend on whether this list is for initial bills.
            return AuditStatusOfDraftBillHelper.BindAuditStatus(pageParams.IsIni == 1);
        }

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

            // An empty row with the same keys is placed first, so the currency list opens with a
            // blank choice.
            ihashlist.Insert(0, new HashObject(dic));

            return ihashlist;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        private int getBtypeLx(string strBillStyle)
        {
            // A null or whitespace style returns 1 before BtypeAll is checked. Such a bill
            // therefore gets 1 even when BtypeAll would give 3.
            if (strBillStyle.IsNullOrWhiteSpace()) return 1;
            if (UserConfigSetting.BtypeAll)
            {
                return 3;
            }
            else
            {
                // "B1B2" must be tested before "B1", since any style containing "B1B2" also
                // contains "B1".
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

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("userstype", UserConfigSetting.IfSType, false);
        }
    }
}
