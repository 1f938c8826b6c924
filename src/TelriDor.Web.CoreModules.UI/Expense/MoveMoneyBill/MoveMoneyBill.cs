/*
 * Serves the transfer bill (转款单) page as a page controller that prepares the view context and
 * answers Ajax calls, mostly by forwarding them to two resolved services. One service is bound to
 * this page's bill type and the other is a shared public service. The constructor sets the public
 * service's _IsIni flag from the "ini" query value. Initialize then either loads the requested
 * bill, whose own flag replaces that value, or asks the public service for a new bill. Save and
 * Pass return validation errors as results instead of throwing. CanAllModify queries the database
 * directly to decide whether a bill may be fully modified.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.UI.Expense.ExpenseBill;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill;
using TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Expense.MoveMoneyBill
{
    /// <summary>
    /// 转款单
    /// </summary>
    [Galbenia.Web.Script.NeedLogin]
    [AuthorityProvider(typeof(MoveMoneyBillLimitValidator), MoveMoneyBillPagePowerItem.SeePage)]
    public class MoveMoneyBill : TelriDor.Web.Core.Pages.BillBaseController<MoveMoneyBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Fixed to MONEY_CHANGE_VCHTYPE and reused wherever the page needs its bill type: binding
        /// the app service, creating new bills, navigating between bills and choosing the index
        /// table in CanAllModify.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.MONEY_CHANGE_VCHTYPE; }
        }

        public IMoveMoneyBillAppService MoveMoneyBillAppService
        {
            get;
        }

        public IPublicAppService PublicAppService
        {
            get;
        }

        /// <summary>
        /// Only an "ini" value of exactly "1" turns on opening-balance mode; a missing or different
        /// value leaves it false.
        /// </summary>
        public MoveMoneyBill()
        {
            string ini = Request.QueryString["ini"];
            bool isini = false;
            if (ini == "1")
            {
                isini = true;
            }
            // The app service is bound to the bill type right after it is resolved, so every later
            // web method works against transfer bills.
            this.MoveMoneyBillAppService = Resolve<IMoveMoneyBillAppService>();
            this.MoveMoneyBillAppService.Bind(BillTypes);

            // The flag is set at construction, so it is already in place when Initialize or a web
            // method calls NewBill.
            PublicAppService = Resolve<IPublicAppService>();
            // app 初始化
            PublicAppService._IsIni = isini;
        }
        /// <summary>
        /// Builds the page title from the query string alone: with ini=1 the title is "期初转款单",
        /// otherwise "转款单". A null value is first turned into an empty string, which leaves the
        /// plain title.
        /// </summary>
        private string getTitle()
        {
            string ini = Request.QueryString["ini"];
            if (ini == null)
            {
                ini = "";
            }
            string title = "转款单";
            if (ini == "1")
            {
                title = "期初" + title;
            }
            return title;
        }
        public override void Initialize()
        {
            base.Initialize();

            // A positive BillNumberId opens an existing bill; zero or a negative id produces a
            // fresh bill for entry.
            if (pageParams.BillNumberId > 0)
            {
                // 加载单据
                MoveMoneyBillOutput bill = this.LoadBill(pageParams.BillNumberId);
                this.Context["Bill"] = bill;

                // The loaded bill's own IsIni replaces the value read from the query string in the
                // constructor. The title below is still built from the query string.
                PublicAppService._IsIni = bill.IsIni;
            }
            else
            {
                // 生成一张新单据给页面开票
                this.Context["Bill"] = PublicAppService.NewBill(this.BillTypes);
            }

            // The two branches are inverse: IsShow 1 gives style "MyFlexBlock" with isshow false,
            // and any other value gives "MyFlexBlock2" with isshow true.
            if (pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyFlexBlock";
                this.Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }

            Context["title"] = this.getTitle();
            Context["GridReadOnly"] = false;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;

            Context["IsT9Version"] = VersionInfo.IsS9Version();                    // 判断是否属于T9
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;       // 是否启用外币
            // This is true only when the configuration allows editing by other salespeople and the
            // current user is not an admin.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;// 允许其他业务员修改单据
            // Reuses the same method the client can call through Ajax, so the initial currency
            // list matches later refreshes.
            Context["Currencies"] = GetAccountCurrency();
            Context["ntotalVisible"] = true;
            Context["baseVisible"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;

            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="moveMoneyPriceBill"></param>
        /// <returns></returns>

        [Galbenia.Web.Ajax.WebMethod]
        [MethodAuthority(TelriDor.Web.CoreModules.UI.Expense.MoveMoneyBill.MoveMoneyBillPagePowerItem.SaveDraft, null)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(MoveMoneyBillInput moveMoneyPriceBill)
        {
            // Errors from every object in a ValidationException are flattened into one list and
            // returned as a result, so the client receives messages rather than an exception. Any
            // other exception type still propagates.
            try
            {
                return this.MoveMoneyBillAppService.Save(moveMoneyPriceBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="moveMoneyPriceBill"></param>
        /// <returns></returns>

        [Galbenia.Web.Ajax.WebMethod]
        [MethodAuthority(TelriDor.Web.CoreModules.UI.Expense.MoveMoneyBill.MoveMoneyBillPagePowerItem.Pass, null)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(MoveMoneyBillInput moveMoneyPriceBill)
        {
            // Saves and passes the bill in one call, with the same conversion of validation errors
            // into a result as Save.
            try
            {
                return this.MoveMoneyBillAppService.SavePass<MoveMoneyBillInput>(moveMoneyPriceBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 保存成功后刷新UI数据
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Passes the client's current header to NewBill so the next bill can be built from it.
            return PublicAppService.NewBill(this.BillTypes, refreshparams);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 获得现金银行的使用信息
        /// </summary>
        /// <returns>该文档为批量获取，返回一个串逗分的字符串，如果isuse == 0代表可用， isuse == 1 代表不可用，当前只有第一个有值</returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 返回往来到期天数
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }

        /// <summary>
        /// 获取科目相关信息
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        /// 返回往来往来总欠款
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 获取对应单据的单号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 返回往来相联动的业务员信息
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 返回往来价格信息
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        /// <summary>
        /// 获取单头位置设置
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        /// <summary>
        /// 是否打印模板
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Inverts the draft flag before asking the public service. For example, draft 1 sends
            // 0, and draft 0 or any other value sends 1.
            int v = 0;
            if (draft == 1)
            {
                v = 0;
            }
            else
            {
                v = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, v);
        }

        /// <summary>
        /// 获取辅助资料
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 一键审核
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BillResultOutput Auditing(MoveMoneyBillInput buyBill)
        {
            // Unlike Save and Pass, this call has no try/catch, so a ValidationException reaches
            // the caller unchanged.
            return MoveMoneyBillAppService.Auditing(buyBill);
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public MoveMoneyBillOutput LoadBill(long billnumberId)
        {
            return this.MoveMoneyBillAppService.LoadBill(billnumberId);
        }

        /// <summary>
        /// 撤销审核
        /// </summary>
        /// <param name="expenseBill"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(ExpenseBillInput expenseBill)
        {
            // The bill id and type come from the posted ExpenseBillInput rather than from
            // BillTypes, and the operator is the session's EID.
            RevokeAuditParams model = new RevokeAuditParams();
            model.BillnumberID = expenseBill.BillNumberID;
            model.BillType = expenseBill.BillType;
            model.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(model);

        }

        /// <summary>
        ///  获取是否启用了审核流程
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public bool IsContainAudit(ExpenseBillInput expenseBill)
        {
            // Builds the same parameters as RevokeAuditBill but leaves out the operator id.
            RevokeAuditParams model = new RevokeAuditParams();
            model.BillnumberID = expenseBill.BillNumberID;
            model.BillType = expenseBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(model);
        }

        /// <summary>
        /// 自定义表格列类型
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Each data-table row holds a column name and a numeric setting. Only whitelisted
            // names are configured: 1 makes the column visible and 2 makes it editable. Empty or
            // other values add nothing and leave the grid's default. For example, the row
            // ("total", "2") adds total as Editable/Visible, while ("qty", "1") is ignored. A
            // non-numeric value makes Convert.ToInt32 throw.
            FxGridColumnsConfigCollection result = new FxGridColumnsConfigCollection();
            // 大型表格
            #region 大型表格显示控制
            System.Data.DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // Only these three columns may have their visibility or editability changed through
            // the control table.
            string names = "ntotal,total,remarks";// 不能更改
            List<string> l = names.Split(',').ToList<string>();
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string name = dt.Rows[i][0].ToString();
                    string val = dt.Rows[i][1].ToString();
                    if (!String.IsNullOrEmpty(val))
                    {
                        int value = Convert.ToInt32(val);
                        if (l.Contains(name))
                        {
                            if (value == 1)
                            {
                                result.Add(name, DatafieldStatus.Visible, DatafieldStatus.Visible);
                            }
                            else if (value == 2)
                            {
                                result.Add(name, DatafieldStatus.Editable, DatafieldStatus.Visible);
                            }
                        }
                    }

                }
            }
            #endregion
            return result;
        }

        /// <summary>
        /// 获取NEW单据数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The opening-balance flag must be set before NewBill; it defaults to false when the
            // key is absent.
            PublicAppService._IsIni = param.GetValue("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        /// <summary>
        /// 查询上一张/下一张单据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to -1 for the bill id and 1 for "falg". The opening-balance
            // flag is passed explicitly here rather than read from the service.
            long billNumberID = param.GetValue("billNumberID", -1L);
            int falg = param.GetValue("falg", 1);
            bool IsIni = param.GetValue("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary>
        /// 判断是否可全面修改，通过返回“”，不通过返回错误信息
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // Returns an empty string when full modification is allowed, or a message explaining
            // why not. Any exception, including a missing period row, is caught and its message is
            // returned, so a failing check also blocks modification.
            string result = string.Empty;
            try
            {
                #region 单据日期>=本期开始时间&&单据日期>=业务冻结时间
                string sql = string.Empty;
                DateTime startTime;
                DateTime frozendate;
                DateTime billdate;

                using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
                {
                    // The table name is chosen from the bill type and formatted into the SQL,
                    // while the id and type are passed as parameters.
                    sql = String.Format("SELECT billdate,importtype FROM {0} WHERE BillNumberID=@billnumberid AND BillType=@billtype ",
                        BillTypeOfTable.GetIndexTable(BillTypes));
                    var sqlParams = new TelriDor.DbConnection.SqlDbParameters();
                    sqlParams.Add("@billnumberid", billnumberId);
                    sqlParams.Add("@billtype", BillTypes);
                    var row = context.SelectFirstRow(sql, sqlParams);
                    if (row == null)
                    {
                        return "单据不存在！";
                    }

                    billdate = Convert.ToDateTime(row["billdate"]);
                    // Reads the current period's start for the user's SID. If no row exists,
                    // indexing the null row throws, and the catch block below returns that
                    // message.
                    sql = "SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    sqlParams = new TelriDor.DbConnection.SqlDbParameters();
                    sqlParams.Add("@SID", UserInfoSetting.SID);
                    startTime = Convert.ToDateTime(context.SelectFirstRow(sql, sqlParams)["startdate"]);
                    // Only a strictly earlier date is rejected. For example, a bill dated on the
                    // period's start date passes this check.
                    if (billdate < startTime)
                    {
                        return "单据录单日期小于本期开始日期，不能全面修改!";
                    }

                    // The HAVING clause yields no row when no frozen date exists. The null result
                    // is replaced by an empty HashObject, whose zero count skips the freeze check.
                    sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                    var data = context.SelectFirstRow(sql);
                    if (data == null)
                    {
                        data = new HashObject(); // 防止数据返回NULL
                    }

                    var frozenInfo = data;
                    if (frozenInfo.Count != 0)
                    {
                        frozendate = Convert.ToDateTime(frozenInfo["frozendate"]);
                        // As with the period check, a bill dated exactly on the frozen date is
                        // still allowed.
                        if (billdate < frozendate)
                        {
                            return "单据日期小于业务冻结时间，不能全面修改!";
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Turns any failure into a returned message instead of an exception.
                result = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 加载全面修改的单据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public MoveMoneyBillOutput LoadAllModifyBill(long billnumberID)
        {
            return MoveMoneyBillAppService.LoadAllModifyBill(billnumberID);
        }
    }
}
