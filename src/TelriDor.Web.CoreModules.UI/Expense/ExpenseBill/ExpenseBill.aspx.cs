/*
 * Serves the expense bill page. The constructor reads the "ini" query value into the shared
 * PublicAppService._IsIni flag and binds the expense service to the expense bill type. Initialize
 * then loads the requested bill or creates a new one and fills Context with the page's display
 * flags. Most web methods pass lookups to PublicAppService, while save, pass, audit and load go to
 * ExpenseBillAppService. _IsIni is rewritten by the constructor, by Initialize when it loads a
 * stored bill, and by GetNewBillData, so the most recent writer decides the mode for NewBill.
 * CanAllModify runs direct SQL checks and returns an empty string when a full modification is
 * allowed.
 */
using System.Linq;
using TelriDor.Web.Config;
using JalviTec.ORM;
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using AutoMapper;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;

namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseBill
{
    [NeedLogin]
    [AuthorityProvider(typeof(ExpenseBillLimitValidator), ExpenseBillPagePowerItem.SeePage)]
    public class ExpenseBill : BillBaseController<ExpenseBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Fixed to the expense bill type. It is passed to every service call that needs a bill
        /// type and picks the index table queried in CanAllModify.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.EXPENSE_VCHTYPE; }
        }

        public IExpenseBillAppService ExpenseBillAppService { get; }

        public IPublicAppService PublicAppService { get; }
        /// <summary>
        /// Only the exact query value "1" turns on opening mode. A null, missing or any other value
        /// leaves it false.
        /// </summary>
        public ExpenseBill()
        {
            var ini = Request.QueryString["ini"];

            var issysin = false;

            if (ini == "1")
            {
                issysin = true;
            }

            ExpenseBillAppService = Resolve<IExpenseBillAppService>();
            // The service is bound to the expense type here, before any web method on this page
            // calls it.
            ExpenseBillAppService.Bind(BillTypes);

            PublicAppService = Resolve<IPublicAppService>();
            PublicAppService._IsIni = issysin;
        }

        /// <summary>
        /// Builds the page title from the base expense-bill text and prepends the opening-period
        /// prefix only when ini is "1". For example, ini=1 yields prefix plus base title, and ini=0
        /// or no ini yields the base title alone.
        /// </summary>
        private string getTitle()
        {
            var ini = Request.QueryString["ini"];

            if (ini == null)
            {
                ini = "";
            }

            var title = "费用单";

            if (ini == "1")
            {
                title = "期初" + title;
            }

            return title;
        }


        /// <summary>
        /// Calls the base initializer before reading pageParams. A positive BillNumberId loads the
        /// stored bill and overwrites _IsIni with that bill's own IsIni, so the stored bill's mode
        /// overrides the query string. Zero or a negative id creates a new bill in the mode set by
        /// the constructor.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (pageParams.BillNumberId > 0)
            {
                var bill = LoadBill(pageParams.BillNumberId);

                Context["Bill"] = bill;

                PublicAppService._IsIni = bill.IsIni;

            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            // Only IsShow == 1 selects the first style and hides the block. Any other value,
            // including 0, selects the second style and shows it.
            if (pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            Context["title"] = getTitle();

            Context["GridReadOnly"] = false;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // True only when the configuration allows editing the employee and the current user is
            // not an administrator.
            Context["IfChangeEmployee"] = (UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin);
            // Reuses the GetAccountCurrency web method, so the initial render and later client
            // calls draw on the same service call.
            Context["Currencies"] = GetAccountCurrency();
            Context["ntotalVisible"] = true;
            Context["baseVisible"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

        }

        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a fresh bill header seeded from the values the client sends after a save.
            return this.PublicAppService.NewBill(BillTypes, refreshparams);
        }

        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return this.PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 检查科目是否已使用
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return this.PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return this.PublicAppService.GetBtypeMonthDay(bid);
        }

        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return this.PublicAppService.GetAtypeInfo(sid, billType);
        }

        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return this.PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return this.PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return this.PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return this.PublicAppService.GetBtypeInfo(bid);
        }

        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return this.PublicAppService.GetEmployeeInfo(eid);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return this.PublicAppService.GetBillHearderDiyData(billtype);
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return this.PublicAppService.GetBaseData(typeid, type);
        }

        [WebMethod]
        public List<TelriDor.Web.BillPublicService.MultipleAccount.ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return this.PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        /// <summary>
        /// Converts the draft flag into the type code the service expects. draft 1 becomes 0, and
        /// every other value becomes 1, so draft 0 sends type 1.
        /// </summary>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            int type = 0;

            if (draft == 1)
            {
                type = 0;

            }
            else
            {
                type = 1;

            }
            return this.PublicAppService.IsPrintTipRequired(billtype, type);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return this.PublicAppService.GetBillAssist(billAssist);

        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="buyBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(ExpenseBillInput buyBill)
        {
            return ExpenseBillAppService.Auditing(buyBill);
        }

        /// <summary>
        /// A ValidationException is turned into a result rather than thrown. Any other exception
        /// type propagates to the caller.
        /// </summary>
        [WebMethod, MethodAuthority(ExpenseBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(ExpenseBillInput expenseBill)
        {
            try
            {
                return ExpenseBillAppService.Save(expenseBill);
            }
            catch (ValidationException ex)
            {
                // Flattens the errors of every failed object into one list, so the client receives
                // all messages at once.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        #region Pass Save
        /// <summary>
        /// Uses the same error handling as Save but requires the Pass permission and logs a Pass
        /// operation.
        /// </summary>
        [WebMethod, MethodAuthority(ExpenseBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(ExpenseBillInput expenseBill)
        {
            try
            {
                return ExpenseBillAppService.Pass(expenseBill);
            }
            catch (ValidationException ex)
            {

                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();

            }
        }
        #endregion

        #region 程序入口-根据单据ID 重新加载单据

        [WebMethod]
        public ExpenseBillOutput LoadBill(long billnumberId)
        {

            // Also called by Initialize, so the page render and client reloads receive the same
            // output shape.
            return ExpenseBillAppService.LoadBill(billnumberId);

        }
        #endregion

        /// <summary>
        /// Only the bill id and type are taken from the input. The operator id comes from the
        /// current session, not from the client.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(ExpenseBillInput expenseBill)
        {
            RevokeAuditParams billparams = new RevokeAuditParams();
            billparams.BillnumberID = expenseBill.BillNumberID;
            billparams.BillType = expenseBill.BillType;
            billparams.EID = SessionManager.EID;

            return Resolve<IBillAuditingProvider>().RevokeAuditBill(billparams);
        }

        /// <summary>
        /// Builds the same parameters as RevokeAuditBill but without an operator id, because it
        /// only queries audit state.
        /// </summary>
        [WebMethod]
        public bool IsContainAudit(ExpenseBillInput expenseBill)
        {
            RevokeAuditParams billparams = new RevokeAuditParams();
            billparams.BillnumberID = expenseBill.BillNumberID;
            billparams.BillType = expenseBill.BillType;

            return Resolve<IBillAuditingProvider>().IsContainAudit(billparams);
        }

        /// <summary>
        /// Reads the visibility rows for this grid config and the current user. Column 0 of each
        /// row holds the field name and column 1 holds the visibility code.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            var gridconfig = new FxGridColumnsConfigCollection();

            var colsvisible = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // Only these three columns are ever added to the configuration. Rows naming any other
            // field are ignored.
            List<string> exceptional = "ntotal,total,remarks".Split(',').ToList();
            if (colsvisible != null)
            {
                for (int i = 0; i < colsvisible.Rows.Count; i++)
                {
                    string Name = colsvisible.Rows[i][0].ToString();
                    string Visible = colsvisible.Rows[i][1].ToString();
                    // Empty visibility values are skipped. A non-numeric value makes
                    // Convert.ToInt32 throw.
                    if (!string.IsNullOrEmpty(Visible))
                    {
                        int nVisible = Convert.ToInt32(Visible);
                        if (exceptional.Contains(Name))
                        {
                            // Code 1 makes the column visible and code 2 hides it, while the
                            // second state stays Visible in both cases. Any other code leaves the
                            // column out of the collection, and a null table returns an empty
                            // collection.
                            if (nVisible == 1)
                            {
                                gridconfig.Add(Name, DatafieldStatus.Visible, DatafieldStatus.Visible);
                            }
                            else if (nVisible == 2)
                            {
                                gridconfig.Add(Name, DatafieldStatus.Hidden, DatafieldStatus.Visible);
                            }
                        }
                    }
                }
            }
            return gridconfig;


        }


        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets opening mode from the client, defaulting to false, before NewBill so the new
            // bill is created in that mode.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);

            return this.PublicAppService.NewBill(BillTypes);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Defaults are billNumberID -1, falg 1 and IsIni false, and all are passed unchanged
            // to the service.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);

            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        #region 全部修改
        /// <summary>
        /// 全部修改判断
        /// </summary>
        /// <param name="billnumberId"></param>
        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // Stays empty when every check passes. The first failing check returns its message
            // immediately, and any exception's message is returned the same way.
            string msg = string.Empty;
            try
            {
                string sql = string.Empty;
                DateTime sysdate, frozendate, billdate;
                using (var dc = IocInstance.Resolve<IDbContextFactory>("").Create())
                {

                    // The table name comes from BillTypeOfTable, while the bill id and type are
                    // bound as parameters.
                    sql = string.Format(@"SELECT billdate,importtype FROM {0} WHERE BillNumberID=@billnumberid AND BillType=@billtype ", BillTypeOfTable.GetIndexTable(BillTypes));
                    SqlDbParameters spar = new SqlDbParameters();
                    spar.Add("@billnumberid", billnumberId);
                    spar.Add("@billtype", BillTypes);
                    var billInfo = dc.SelectFirstRow(sql, spar);
                    // No matching row means the bill does not exist, which ends the checks.
                    if (billInfo == null) { return "单据不存在！"; }
                    // Bills created by assembly/split, sales out or stock-in processes are
                    // rejected, each with its own message.
                    if (Convert.ToInt32(billInfo["importtype"]) == ((int)BillNOListType.AssemblyAndSplit))
                    {
                        return "组装拆卸生成的费用单，不能全面修改！";
                    }
                    if (Convert.ToInt32(billInfo["importtype"]) == ((int)BillNOListType.SalesOut))
                    {
                        return "销售出库生成的费用单，不能全面修改！";
                    }
                    if (Convert.ToInt32(billInfo["importtype"]) == ((int)BillNOListType.StockIn))
                    {
                        return "采购入库生成的费用单，不能全面修改！";
                    }
                    billdate = Convert.ToDateTime(billInfo["billdate"]);

                    // Gets the start date of the current period for the user's SID. The comparison
                    // is strict, so a bill dated on the start date passes and one dated a day
                    // earlier is rejected. If no period row exists, the indexer throws and the
                    // catch returns that message.
                    sql = @"SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    spar = new SqlDbParameters();
                    spar.Add("@SID", UserInfoSetting.SID);

                    var period = dc.SelectFirstRow(sql, spar);
                    sysdate = Convert.ToDateTime(period["startdate"]);
                    if (billdate < sysdate)
                    {
                        return "单据录单日期小于本期开始日期，不能全面修改!";
                    }

                    // HAVING yields no row when there is no frozen date. The resulting null is
                    // replaced with an empty HashObject, whose Count of 0 skips the check.
                    sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                    var froze = dc.SelectFirstRow(sql) ?? new HashObject();
                    if (froze.Count != 0)
                    {
                        frozendate = Convert.ToDateTime(froze["frozendate"]);
                        if (billdate < frozendate)
                        {
                            return "单据日期小于业务冻结时间，不能全面修改!";
                        }
                    }

                    // Runs only when the share-modify setting is on and its option equals 1. Any
                    // non-red-word shared-fee bill that references this bill blocks the change,
                    // and its code is shown.
                    if (UserConfigSetting.ExpenseBillSharefeeModify && UserConfigSetting.ExpenseBillSharefeeModifyOption == 1)
                    {
                        sql = @"select top 1 b.billcode from Bill_SharedFeeBill a inner join Bill_SharedFeeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.frombillnumberid=@billnumberid and a.frombilltype=@billtype and b.redword=0;";
                        var billcode = dc.QueryFirstOrDefault(sql, new { billnumberid = billnumberId, billtype = BillTypes });
                        if (billcode != null)
                        {
                            return string.Format("单据已经被【{0}】分摊了，请取消分摊后再执行全面修改!", billcode.billcode);
                        }
                    }

                    // Runs only when the settlement-modify setting is on and its option equals 1.
                    // Any non-red-word receipt/payment bill that settled this bill blocks the
                    // change.
                    if (UserConfigSetting.ExpenseBillSettlementModify && UserConfigSetting.ExpenseBillSettlementModifyOption == 1)
                    {
                        sql = @"select top 1 c.billcode from Bill_CompleteTotal a INNER JOIN Bill_ARAPIndex c ON a.MoneyBillNumberID=c.BillNumberID  where a.GoodsBillNumberID=@billnumberid and a.billtype=@billtype and c.redword=0;";
                        var billcode = dc.QueryFirstOrDefault(sql, new { billnumberid = billnumberId, billtype = BillTypes });
                        if (billcode != null)
                        {
                            return string.Format("单据已经被【{0}】结算了，请取消结算后再执行全面修改!", billcode.billcode);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            return msg;
        }

        #endregion

        #region 全部修改-程序入口-根据单据ID 重新加载单据
        /// <summary>
        /// 全部修改-程序入口-根据单据ID 重新加载单据
        /// </summary>
        [WebMethod]
        public ExpenseBillOutput LoadAllModifyBill(long billnumberID)
        {
            // Loads the bill for a full modification, meant to follow a CanAllModify call that
            // returned an empty string.
            return ExpenseBillAppService.LoadAllModifyBill(billnumberID);
        }
        #endregion
    }
}
