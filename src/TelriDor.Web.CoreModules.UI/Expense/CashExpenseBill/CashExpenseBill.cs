/*
 * Server side of the cash expense bill page: Initialize fills the page Context with either a
 * loaded bill or a fresh one, plus display flags, and the WebMethod endpoints pass browser calls
 * on to two resolved services. ICashExpenseBillAppService, bound to EXPENSE_CASH_VCHTYPE in the
 * constructor, loads, saves, passes and audits this bill, while IPublicAppService serves the
 * shared lookups, numbering, navigation and new-bill data. Save and Pass turn validation failures
 * into result objects instead of exceptions. CanAllModify runs a chain of SQL checks before a full
 * modification is allowed, and GridColumnsConfig narrows three detail columns by the operator's
 * grid settings.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Expense.CashExpenseBill
{
    /// <summary>
    /// Every request needs a login, and opening the page is checked by
    /// CashExpenseBillLimitValidator with the SeePage item; methods marked with MethodAuthority are
    /// checked by the same validator with their own item.
    /// </summary>
    [NeedLogin]//没有登录时跳转到登录页面
    [AuthorityProvider(typeof(CashExpenseBillLimitValidator), CashExpenseBillPagePowerItem.SeePage)]
    public class CashExpenseBill : BillBaseController<CashExpenseBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Runs after base.Initialize so pageParams is already filled; every Context entry set here
        /// is read by the page when it renders, so removing a key leaves the page without that
        /// value.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            #region 获取单据数据

            // A positive BillNumberId opens a stored bill through LoadBill; zero or a negative id
            // gives a blank bill of this type from NewBill.
            if (pageParams.BillNumberId > 0)
            {
                long BillNumberID = pageParams.BillNumberId;
                var result = LoadBill(BillNumberID);
                Context["Bill"] = result;
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            #endregion
            // IsShow equal to 1 selects the MyFlexBlock style with isshow false; any other value,
            // including 0, keeps MyFlexBlock2 with isshow true.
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
            // The grid starts editable and the red-word and pass markers start empty or false for
            // every bill, whether loaded or new.
            Context["GridReadOnly"] = false;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["IfChangeEmployee"] = (UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin);  //当前角色是否开通单据改业务员  月结追单是admin官员
            Context["Currencies"] = GetAccountCurrency();
            Context["ntotalVisible"] = true;
            Context["baseVisible"] = true;
            Context["ShowAuditBillProcess"] = false; //审核流程是否显示  现金费用单该值为false 
            Context["ShowPrintOrder"] = true;   //是否显示单头打印顺序
            Context["QueryAtypeVisible"] = true;  //是否要过滤科目
            Context["CloseVisible"] = false; //科目结账按钮
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES; //上传文件权限
        }

        #region 基础信息

        public BillType BillTypes
        {
            get { return BillType.EXPENSE_CASH_VCHTYPE; }
        }

        /// <summary>
        /// 单据业务类
        /// </summary>
        public ICashExpenseBillAppService CashExpenseBillAppService { get; }
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Bind must run before any other call on CashExpenseBillAppService so the service works on
        /// the cash expense bill type; both services are resolved once per controller instance.
        /// </summary>
        public CashExpenseBill()
        {
            CashExpenseBillAppService = Resolve<ICashExpenseBillAppService>();
            CashExpenseBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// 保存后刷新页面
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 获取科目组下科目币种
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 获取多科目数据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        /// <summary>
        /// 回填科目是否被占用
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 弹框获取科目信息
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        /// 获取往来单位应收应付金额
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="sid"></param>
        /// <param name="cid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 弹框获取往来单位员工
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 弹框获取往来单位
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        ///  弹框获取员工信息
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        /// <summary>
        ///获取表头自定义数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取基础资料
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 打印前 提醒单据是否已审核
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // The flag is inverted before it is passed on: draft 1 becomes 0, and any other value,
            // such as 0 or 2, becomes 1.
            int _draft = 0;
            if (draft == 1)
            {
                _draft = 0;
            }
            else
            {
                _draft = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, _draft);
        }

        /// <summary>
        /// 获取往来单位余额信息
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        #endregion 基础信息 结束

        #region 主按钮

        #region 审核

        /// <summary>
        /// 审核
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(CashExpenseBillInput cashExpenseBill)
        {
            return CashExpenseBillAppService.Auditing(cashExpenseBill);
        }

        #endregion 审核 结束

        #region 保存单据

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="cashExpenseBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(CashExpenseBillPagePowerItem.SaveDraft, null)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(CashExpenseBillInput cashExpenseBill)
        {
            // The service saves first; SetBillPhysicalMemory runs only when Save returns without
            // throwing, so a failed save records nothing.
            try
            {
                var saveResult = CashExpenseBillAppService.Save(cashExpenseBill);
                PublicAppService.SetBillPhysicalMemory(cashExpenseBill);
                return saveResult;
            }
            catch (ValidationException ex)
            {
                // A ValidationException is flattened: the Errors of every object it carries are
                // joined into one list and sent back as a result, so the browser gets the messages
                // instead of an error; other exceptions are not caught here.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        #endregion 保存单据 结束

        #region 审批（通过）

        /// <summary>
        /// 审批（通过）
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(CashExpenseBillPagePowerItem.Pass, null)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(CashExpenseBillInput cashExpenseBill)
        {
            try
            {
                // Same order as Save: pass the bill, then record it with SetBillPhysicalMemory,
                // with validation errors returned as a result.
                var saveResult = CashExpenseBillAppService.Pass(cashExpenseBill);
                PublicAppService.SetBillPhysicalMemory(cashExpenseBill);
                return saveResult;
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        #endregion 审批（通过） 结束

        #region 撤销审核

        /// <summary>
        /// 撤销审核
        /// </summary>
        /// <param name="cashExpenseBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(CashExpenseBillInput cashExpenseBill)
        {
            RevokeAuditParams rap = new RevokeAuditParams();
            rap.BillnumberID = cashExpenseBill.BillNumberID;
            rap.BillType = cashExpenseBill.BillType;
            // The operator id comes from the session, not from the posted bill, so the revoke is
            // recorded against the logged-in user.
            rap.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(rap);
        }

        #endregion 撤销审核

        #region 是否有审核记录

        /// <summary>
        /// 是否有审核记录
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(CashExpenseBillInput cashExpenseBill)
        {
            // Only the bill id and type are filled here; no operator id is set for this lookup.
            RevokeAuditParams rap = new RevokeAuditParams();
            rap.BillnumberID = cashExpenseBill.BillNumberID;
            rap.BillType = cashExpenseBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(rap);
        }

        #endregion 是否有审核记录

        #endregion 主按钮 结束

        /// <summary>
        /// 读取单据
        /// </summary>
        [WebMethod]
        public CashExpenseBillOutput LoadBill(long billnumberId)
        {
            return CashExpenseBillAppService.LoadBill(billnumberId);
        }

        /// <summary>
        /// 返回明细表格配置
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Columns not added to this collection keep the settings the page defines for them.
            FxGridColumnsConfigCollection fxGridColumnsConfigCollection = new FxGridColumnsConfigCollection();
            DataTable dt = new DataTable();
            // Each row of the table is read by position: column 0 is the data field name and
            // column 1 the status number; a null table yields an empty collection.
            dt = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID); //获取表格右键配置权限
            // Only these three detail fields are controlled from the grid right-click settings;
            // rows for any other field are ignored.
            var controllslist = new List<string>("ntotal,total,remarks".Split(',')); //￥含税金额	单价	备注 这三列明细是否可用有3个功能按钮可以设置 包括右键表格设置 在此控制  否则应该在UI设置
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string datafield = dt.Rows[i][0].ToString();
                    string columnstatus = dt.Rows[i][1].ToString();
                    // An empty status leaves the column untouched; a status that is not a number
                    // makes Convert.ToInt32 throw.
                    if (!string.IsNullOrEmpty(columnstatus))
                    {
                        int status = Convert.ToInt32(columnstatus);
                        if (controllslist.Contains(datafield))
                        {
                            // For example, a row (remarks, Hidden) hides the remarks column
                            // without making it read-only, while (total, ReadOnly) leaves the
                            // visibility of total as the page sets it but blocks editing; other
                            // status values add nothing.
                            if (status == (int)HideTextVisible.Hidden) //隐藏
                            {
                                fxGridColumnsConfigCollection.Add(datafield, DatafieldStatus.Hidden); //只隐藏不设置不可用
                            }
                            else if (status == (int)HideTextVisible.ReadOnly) //可见不可编辑
                            {
                                fxGridColumnsConfigCollection.Add(datafield, DatafieldStatus.Auto, DatafieldStatus.ReadOnly); //只设置可见不可用 不设置可见性
                            }
                        }
                    }
                }
            }
            return fxGridColumnsConfigCollection;
        }

        /// <summary>
        ///  服务器获取新的一张单据数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // _IsIni is set on the shared PublicAppService before NewBill so the new bill is built
            // for the requested mode; the value stays on that service for later calls.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        /// <summary>
        /// 上一张，下一张
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to billNumberID -1, falg 1 and IsIni false; the values go
            // unchanged to GetLastOrNextBillInfo for this bill type.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary>
        /// 全面修改光标定位在本日录入最后一张单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // Returns an empty string when a full modification is allowed, otherwise the first
            // reason it is refused, checked in this order: the bill exists, its date is not before
            // the current period start, it is not before the latest frozen date, and, when the
            // sharing option is on, no live shared-fee bill draws on it.
            string info = string.Empty;
            try
            {
                string sql = string.Empty;
                using (IDbContext connection = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    // The index table name comes from BillTypeOfTable for this bill type, while
                    // the id and type go in as parameters.
                    sql = string.Format("SELECT billdate FROM {0} WHERE BillNumberID=@billnumberid AND BillType=@billtype ", BillTypeOfTable.GetIndexTable(BillTypes));
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@billnumberid", billnumberId);
                    param.Add("@billtype", BillTypes);
                    IHashObject result = connection.SelectFirstRow(sql, param);
                    if (result == null)
                    {
                        return "单据不存在！";
                    }
                    DateTime billbdate = Convert.ToDateTime(result["billdate"]);
                    sql = "SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    param = new SqlDbParameters();
                    param.Add("@SID", UserInfoSetting.SID);
                    // The current period start is read for the operator's SID; a bill dated before
                    // that start cannot be fully modified.
                    DateTime monthbdate = Convert.ToDateTime(connection.SelectFirstRow(sql, param)["startdate"]);
                    if (billbdate < monthbdate)
                    {
                        return "单据录单日期小于本期开始日期，不能全面修改!";
                    }

                    // The HAVING clause makes the query return no row when no frozen date is set;
                    // the empty HashObject that then stands in has Count 0, so the frozen-date
                    // check is skipped.
                    sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                    IHashObject taJsonResult = connection.SelectFirstRow(sql) ?? new HashObject();
                    var jResult = taJsonResult;
                    if (jResult.Count > 0)
                    {
                        var frozendate = Convert.ToDateTime(jResult["frozendate"]);
                        if (billbdate < frozendate)
                        {
                            return "单据日期小于业务冻结时间，不能全面修改!";
                        }
                    }

                    // Checked only when ExpenseBillSharefeeModify is on with option 1: any
                    // shared-fee bill drawn from this bill whose redword is 0 blocks the change,
                    // and its billcode is named in the message.
                    if (UserConfigSetting.ExpenseBillSharefeeModify && UserConfigSetting.ExpenseBillSharefeeModifyOption == 1)
                    {
                        sql = @"select top 1 b.billcode from Bill_SharedFeeBill a inner join Bill_SharedFeeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.frombillnumberid=@billnumberid and a.frombilltype=@billtype and b.redword=0;";
                        dynamic billCode = connection.QueryFirstOrDefault(sql, new { billnumberid = billnumberId, billtype = this.BillTypes });
                        if (billCode != null)
                        {
                            return string.Format("单据已经被【{0}】分摊了，请取消分摊后再执行全面修改!", billCode.billcode);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception raised by the queries or the date conversions is returned as its
                // message, so the caller sees it as a refusal rather than as an error.
                info = ex.Message;
            }
            return info;

        }

        /// <summary>
        /// 全面修改加载单据数据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public CashExpenseBillOutput LoadAllModifyBill(long billnumberID)
        {
            return CashExpenseBillAppService.LoadAllModifyBill(billnumberID);
        }
    }
}
