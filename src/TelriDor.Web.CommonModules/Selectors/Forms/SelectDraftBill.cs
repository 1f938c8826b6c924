/*
 * Sets up a draft-bill picker for the bill type in the page parameters. Initialize fixes the date
 * range, starting from the initial-bill date or the month-processing date and ending today, then
 * attaches a data provider built from those parameters. It also sets visibility flags by checking
 * the bill type against groups of inspection types and lists of type codes. InitializeContext adds
 * the drop-down sources (audit states, inspection states, currencies), the title, and the
 * business-partner kind read from the bill-style string. GetLoadUrl lets the client ask where a
 * chosen bill is loaded.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using System;
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.BaseModules.Utils;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectDraftBill : SelectBillBaseController<SelectDraftBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The dates are written into pageParams before the provider on the next lines is built
            // from them, so the first query uses this range.
            var time = GetStartDate();
            base.pageParams.StartDate = time;
            base.pageParams.EndDate = DateTime.Now.FormatCN();

            base.Context["FillSelectDraftBillDs"] = new SelectDraftBillDataProvider(pageParams);
            base.Context["MoveMoneyVisible"] = base.pageParams.BillType == (int)BillType.MONEY_CHANGE_VCHTYPE;

            // PQ, PQS and WQS form the send-for-inspection group, and the next line's QC, QCS and
            // WQC form the inspection-result group. The quantity caption below picks "quantity
            // sent for inspection" (送检数量) for the first group and "inspected quantity" (质检数量)
            // otherwise.
            base.Context["IsBuyPQSendBill"] = base.pageParams.BillType == (int)BillType.PQ || base.pageParams.BillType == (int)BillType.PQS || base.pageParams.BillType == (int)BillType.WQS;
            base.Context["IsBuyQCBill"] = base.pageParams.BillType == (int)BillType.QC || base.pageParams.BillType == (int)BillType.QCS || base.pageParams.BillType == (int)BillType.WQC;
            base.Context["TotalQtyName"] = (base.pageParams.BillType == (int)BillType.PQ || base.pageParams.BillType == (int)BillType.PQS || base.pageParams.BillType == (int)BillType.WQS) ? "送检数量" : "质检数量";
            // Reads back the flags stored above through this.Context and casts them to bool, so
            // those lines must run first and keep storing bools. The third-party pay column shows
            // only when the setting is on and the bill is in neither inspection group and is not a
            // money-change bill.
            base.Context["ThirdPartyPayVisible"] = UserConfigSetting.UsedThirdPartyPay && !(bool)this.Context["IsBuyPQSendBill"] && !(bool)this.Context["IsBuyQCBill"] && !(bool)this.Context["MoveMoneyVisible"];
            // The key carries the bill type, so bill type 107 gives "SelectDraftBill107".
            base.Context["SelectDraftBill"] = "SelectDraftBill" + base.pageParams.BillType;
            // ListContains tests the bill type's text against each comma list, and the column is
            // hidden when the type is listed; the next two lines use the same pattern.
            base.Context["ptypeVisible"] = !"4,66,36,158,181,312,93,77,716,717".ListContains(base.pageParams.BillType.ToString());
            base.Context["dealbVisible"] = !"77,727,728,158".ListContains(base.pageParams.BillType.ToString());
            base.Context["stockVisible"] = !"36,77,158,93".ListContains(base.pageParams.BillType.ToString());
            base.Context["SelfMadeVisible"] = base.pageParams.BillType == (int)BillType.SELFMADE_PQSENDBILL_VCHTYPE || base.pageParams.BillType == (int)BillType.SELFMADE_QCBILL_VCHTYPE;
            base.Context["RemarksVisible"] = !(base.pageParams.BillType == (int)BillType.QP_VIP_CZMONEY_VCHTYPE);
            
        }

        /// <summary>
        /// Inspection-state options. The values are not in display order: 0 is not inspected, 2 is
        /// inspected but unfinished, and 1 is fully inspected.
        /// </summary>
        private DropDownItemsModel pqBindList()
        {
            DropDownItemsModel ddl = new DropDownItemsModel();
            ddl.AddItem(0, "未质检", isDefault: false, enable: true);
            ddl.AddItem(2, "已质检未完成", isDefault: false, enable: true);
            ddl.AddItem(1, "已完成质检", isDefault: false, enable: true); 
            return ddl;      
        }

        /// <summary>
        /// IsIni equal to 1 selects the initial-bill date; any other value selects the
        /// month-processing date. Both Initialize and InitializeContext call this, so the two start
        /// dates agree.
        /// </summary>
        private string GetStartDate()
        {
            if (base.pageParams.IsIni == 1)
            {
                return ApplicationUtil.GetIniBillDate();
            }
            else
            {
                return StypeMonthProcSetting.MonthProcDate;
            }

        }
        protected override void InitializeContext(InitializeContextList item)
        {
            string billType = base.pageParams.BillType.ToString();
            // Convert.ToInt16 throws OverflowException for a bill type outside the Int16 range.
            // The returned style string is what getBtypeLx searches for B1 and B2 markers.
            string strBillStyle = ApplicationUtil.CheckBillInfo(Convert.ToInt16(billType), 2, 4);

            item.AddContext("userstype", UserConfigSetting.IfSType, false);
            item.AddContext("auditlist", auditBindList(), false);
            item.AddContext("pqlist", pqBindList().Items, false);
            item.AddContext("billtype", billType, false);
            item.AddContext("title", getTitle(billType), false);
            item.AddContext("IfSType", UserConfigSetting.IfSType, false);
            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay, false);
            //是否用外币
            item.AddContext("CurrencyVisible", CurrencyVisible(base.pageParams), true);
            //外币改为只读
            item.AddContext("CurrencyReadOnly", CurrencyReadOnly(base.pageParams), true);
            //外币类型
            item.AddContext("Currencies", SetMoneyType(), false);
            item.AddContext("btypeLx", getBtypeLx(strBillStyle), false);
            item.AddContext("startDate", GetStartDate(), false);
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);
        }

        /// <summary>
        /// Compares string codes, so only these six exact texts change the title; every other type
        /// keeps the draft-list title (草稿列表).
        /// </summary>
        private string getTitle(string strBillType)
        {
            string strTitle = "草稿列表";
            if (strBillType == "107")
            {
                strTitle = "采购送检列表";
            }
            else if (strBillType == "727")
            {
                strTitle = "生产送检列表";
            }
            else if (strBillType == "108")
            {
                strTitle = "采购质检列表";
            }
            else if (strBillType == "728")
            {
                strTitle = "生产质检列表";
            }
            else if (strBillType == "827")
            {
                strTitle = "委外送检列表";
            }
            else if (strBillType == "828")
            {
                strTitle = "委外质检列表";
            }

            return strTitle;
        }

        /// <summary>
        /// 是否用外币
        /// </summary>
        /// <returns></returns>
        private bool CurrencyVisible(SelectDraftBillPageParam param)
        {
            if (!UserConfigSetting.IsForeignCurrency)
                return false;
            if ((param.Cid ?? -1) <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 外币改为只读
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool CurrencyReadOnly(SelectDraftBillPageParam param)
        {
            if (!UserConfigSetting.IsForeignCurrency)
                return true;
            if ((param.Cid ?? -1) <= 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        private string GetStartDate(int isInit)
        {
            if (isInit.Equals(1))
            {
                return ApplicationUtil.GetIniBillDate();
            }
            else return string.Empty;
        }
        /// <summary>
        /// The six inspection types get the audit list without audit restriction; every other type
        /// gets the usual list, told whether IsIni is 1.
        /// </summary>
        private IHashObjectList auditBindList()
        {
           //送检、质检单草稿查看不做审核限制
            int[] ints = { (int)BillType.PQ,(int)BillType.QC, (int)BillType.PQS, (int)BillType.QCS, (int)BillType.WQS, (int)BillType.WQC };

            if (Array.Exists(ints, element => element == base.pageParams.BillType))
            {

                return AuditStatusOfDraftBillHelper.BindAuditStatusNoAudit();
            }
            else
            {
                return AuditStatusOfDraftBillHelper.BindAuditStatus(base.pageParams.IsIni == 1);
            }
        }
        /// <summary>
        /// Loads the undeleted currencies with the highest cid first, then puts a row whose six
        /// columns are all empty strings at index 0, which gives the drop-down a blank first
        /// choice.
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList item = new HashObjectList();
            string sql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency 
                        WHERE Deleted = 0 order by CID desc";

            using (IDbContext idx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                item = idx.Select(sql);
            }
            var dic = new Dictionary<string, object>();
            dic.Add("cid", "");
            dic.Add("usercode", "");
            dic.Add("fullname", "");
            dic.Add("Sysrow", "");
            dic.Add("basistype", "");
            dic.Add("rate", "");
            item.Insert(0, new HashObject(dic));
            return item;
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// BtypeAll forces 3. Otherwise "B1B2" is tested before "B1" because any text containing
        /// "B1B2" also contains "B1". For example, "xB1B2" gives 3, "B2" gives 2, and a string with
        /// no marker falls back to 1.
        /// </summary>
        private int getBtypeLx(string strBillStyle)
        {
            if (UserConfigSetting.BtypeAll)
            {
                return 3;
            }
            else
            {
                if (strBillStyle.IndexOf("B1B2") >= 0)
                {
                    return 3;//客户供应商一起
                }
                else if (strBillStyle.IndexOf("B1") >= 0)
                {
                    return 1;//客户
                }
                else if (strBillStyle.IndexOf("B2") >= 0)
                {
                    return 2;//供应商
                }
                else
                {
                    return 1;
                }
            }
        }

    }
}
