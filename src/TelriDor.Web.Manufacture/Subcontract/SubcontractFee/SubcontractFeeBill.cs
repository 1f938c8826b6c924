/*
 * Serves the web page for subcontract fee sharing bills, with the bill type fixed to
 * SUBCONTRACT_FEEBILL_VCHTYPE. Initialize fills the page Context with configuration flags and
 * either an existing bill or a blank one. The page then calls the WebMethod endpoints, which
 * mostly hand their arguments to IPublicAppService, ISubcontractFeeAppService or to bill, auditing
 * and pass managers resolved per call, each wrapped in a mapper that carries BillTypes.
 * GridColumnsConfig turns per-user column rights into editable or read-only columns, and
 * CanAllModify runs database checks in order, returning the first refusal message or an empty
 * string.
 */
using AutoMapper;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee.Dto.Save;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Caching;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractFee
{
    /// <summary>
    /// 分包费用分摊
    /// </summary>   
    [Galbenia.Web.Script.NeedLogin]
    [AuthorityProvider(typeof(SubcontractFeeBillLimitValidator), SubcontractFeeBillPagePowerItem.SeePage)]
    public class SubcontractFeeBill : BillBaseController<SubcontractFeeBillPageParams>, IBillPages, TelriDor.Web.FrameWorks.ControlsEx.IGridConfigColumns
    {

        /// <summary>
        /// Built in the constructor; nothing else in this class reads it.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;

        /// <summary>
        /// Every mapper, query and SQL parameter in this class takes its bill type from here, so
        /// all operations act on the same type.
        /// </summary>
        public BillType BillTypes
        {
            get
            {
                return BillType.SUBCONTRACT_FEEBILL_VCHTYPE;
            }
        }

        /// <summary>
        /// 公共配置服务
        /// </summary>
        public IPublicAppService PublicAppService { get; private set; }

        /// <summary>
        /// 服务
        /// </summary>
        public ISubcontractFeeAppService appSerivce { get; private set; }

        /// <summary>
        /// Both services are resolved once per controller instance, so every WebMethod call on that
        /// instance shares them.
        /// </summary>
        public SubcontractFeeBill()
        {
            PublicAppService = Resolve<IPublicAppService>();
            appSerivce = Resolve<ISubcontractFeeAppService>();
            billUISearchUtils = new BillUISearchUtil();
        }

        /// <summary>
        /// 列表权限设置
        /// </summary>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Starts empty; a field gets a column entry only when the loop below finds a usable
            // right for it.
            var coll = new FxGridColumnsConfigCollection();
            // Each returned row is read as the field name in column 0 and the access code in
            // column 1; a null table leaves the collection empty.
            var rows = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // Rights are applied only to these three fields; rows for any other field are ignored.
            List<string> jineFields = "ntotal,total,remarks".Split(',').ToList();
            if (rows != null)
            {
                for (int i = 0; i < rows.Rows.Count; i++)
                {
                    var field = rows.Rows[i][0].ToString();
                    var accredit = rows.Rows[i][1].ToString();
                    // An empty access code adds nothing, so that field keeps whatever default the
                    // grid has.
                    if (!string.IsNullOrEmpty(accredit))
                    {
                        int access = Convert.ToInt32(accredit);
                        if (jineFields.Contains(field))
                        {
                            // For example, a row ("total", "1") makes total editable and visible,
                            // ("ntotal", "2") makes it read-only and visible, and any other code
                            // such as "0" adds no entry.
                            if (access == 1)
                            {
                                coll.Add(field, DatafieldStatus.Editable, DatafieldStatus.Visible);
                            }
                            else if (access == 2)
                            {
                                coll.Add(field, DatafieldStatus.ReadOnly, DatafieldStatus.Visible);
                            }
                        }

                    }
                }
            }
            // The grid gets only the entries added above, so an empty collection leaves every
            // column unchanged.
            return coll;

        }


        #region Overrides of Controller

        public override void Initialize()
        {
            // Runs the base initialization first, so pageParams and Context are ready before the
            // bill is loaded below.
            base.Initialize();
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["IsForeignCurrency"] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency;
            Context["Currencies"] = GetAccountCurrency();
            // Passes the draft-display limit setting to the page under the key the page script
            // reads.
            Context["isshowdraft"] = LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL;

            //获取新建单据信息
            ISubcontractBillManager subcontractBillManager = Resolve<ISubcontractBillManager>();
            // The query carries the page's bill number; whether it is used to load or to create
            // depends on the check that follows.
            var billQuery = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = this.BillTypes }, this.BillTypes);

            //加载单据
            if (pageParams.BillNumberId > 0)
            {
                // A positive bill number means an existing bill is opened; zero or a negative
                // number falls through to creating a new one.
                Context["Bill"] = subcontractBillManager.LoadBill<Bill_SubcontractShareFeeIndex_LoadBillDto, LoadBillInputDto>(billQuery);
            }
            else
            {
                var dto = subcontractBillManager.NewBill<Bill_SubcontractShareFeeIndex_LoadBillDto, LoadBillInputDto>(billQuery);
                // A new bill starts with no alert day; Save and Pass put 9999 back in when the
                // field is still null.
                dto.AlertDay = null;
                Context["Bill"] = dto;
            }

            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // The label chosen depends on whether finance mode is on.
            Context["name"] = UserConfigSetting.Finance ? "科目" : "项目";
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // The code is produced by the public service from the header data sent by the page.
            return PublicAppService.GetBillCode(bill);
        }


        /// <summary>
        /// 保存后刷新单据
        /// </summary>
        [WebMethod]
        public Bill_SubcontractShareFeeIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // The incoming header is not read; the result is a fresh bill built from the page's
            // bill number, the same way Initialize creates a new bill.
            ISubcontractBillManager subcontractBillManager = Resolve<ISubcontractBillManager>();
            var billQuery = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);
            return subcontractBillManager.NewBill<Bill_SubcontractShareFeeIndex_LoadBillDto, LoadBillInputDto>(billQuery);
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(SubcontractShareFeeIndex_SaveDto buyBill)
        {
            // Auditing goes through the subcontract auditing manager, with the submitted bill
            // wrapped together with this page's bill type.
            var subcontractBillAuditingManager = Resolve<ISubcontractBillAuditingManager>();
            var mapper = new DefaultBillObjectMapper<SubcontractShareFeeIndex_SaveDto>(buyBill, BillTypes);
            return subcontractBillAuditingManager.Auditing(mapper);
        }

        /// <summary>
        /// 弃审
        /// </summary>
        /// <param name="enity"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SubcontractShareFeeIndex_SaveDto enity)
        {
            // Unlike Auditing, this builds its parameters by hand: bill number and type come from
            // the submitted entity, and the enterprise id comes from the session.
            var billAudit = Resolve<IBillAuditingProvider>();
            var revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = enity.BillNumberID;
            revokeAuditParams.BillType = enity.BillType;
            revokeAuditParams.EID = SessionManager.EID;
            return billAudit.RevokeAuditBill(revokeAuditParams);
        }


        /// <summary>
        /// 根据单据类型获取下推/变更单据加载的URL；
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The URL is looked up only by the bill type passed in, not by this page's type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 根据摘要信息中匹配的职员类型获取职员信息
        /// </summary>
        /// <param name="bid">摘要关联的职员类型</param>
        /// <param name="eid">登录职员Id</param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 会计科目是否使用
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SubcontractShareFeeIndex_SaveDto dto)
        {
            var billManager = Resolve<ISubcontractBillManager>();
            // A null alert day becomes 9999 before saving; a value the page supplies is kept.
            dto.AlertDay = dto.AlertDay == null ? 9999 : dto.AlertDay;
            // The default mapper sends a plain save, while Pass below uses the pass mapper with
            // the pass manager to save and pass in one call.
            var mapper = new DefaultBillObjectMapper<SubcontractShareFeeIndex_SaveDto>(dto, BillTypes);
            return billManager.Save(mapper);
        }

        /// <summary>
        /// 保存并通过
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SubcontractShareFeeIndex_SaveDto dto)
        {
            // Applies the same alert day default as Save, so both paths store 9999 when the page
            // leaves it empty.
            var passVchManager = Resolve<IPassVchManager>();
            dto.AlertDay = dto.AlertDay == null ? 9999 : dto.AlertDay;
            var mapper = new PassBillObjectMapper<SubcontractShareFeeIndex_SaveDto>(dto, BillTypes);
            return passVchManager.SavePass(mapper);
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public Bill_SubcontractShareFeeIndex_LoadBillDto LoadBill(Int64 billnumberID)
        {
            // Loads through the self-made bill manager, whereas Initialize loads through the
            // subcontract bill manager.
            var service = Resolve<ISelfMadeBillManager>();
            var billQuery = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = billnumberID, BillType = BillTypes }, BillTypes);
            return service.LoadBill<Bill_SubcontractShareFeeIndex_LoadBillDto, LoadBillInputDto>(billQuery);
        }

        /// <summary>
        /// 获取基础数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取币别信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 查询单据头，自定义数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取往来信息
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 创建新单据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public Bill_SubcontractShareFeeIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // The parameter is not read; the bill number is always 0, so the result is always a
            // blank bill of this type.
            ISelfMadeBillManager selfMadeBillManager = Resolve<ISelfMadeBillManager>();
            var billQuery = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = 0, BillType = BillTypes }, BillTypes);
            return selfMadeBillManager.NewBill<Bill_SubcontractShareFeeIndex_LoadBillDto, LoadBillInputDto>(billQuery);
        }

        /// <summary>
        /// 获取上一张或下一张单据信息，用于查看窗体
        /// </summary>
        /// <param name="billNumberID">当前单据billNumberID(页面初次加载时传-1)</param>
        /// <param name="falg">加载上一张还是下一张(1:下一张 0：上一张)</param>
        /// <param name="IsIni">初次加载</param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to -1 for the bill number, 1 for the direction flag (next
            // bill) and false for the first-load flag.
            var billNumberID = param.GetValue<Int64>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary>
        /// 获取指定摘要关联职员类型图标的按钮信息，若bType值为0，则是根据摘要职员类型属性（含系统摘要属性）获取
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }

        /// <summary>
        /// 不支持全面修改的情况：
        /// 单据日期小于本期开始日期
        /// 业务冻结之前的单据不能全面修改
        /// 勾选参数后，已被分包费用分摊的单据不能全面修改
        /// 勾选参数后，已被结算的单据不能全面修改
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // An empty string tells the caller that full modification is allowed; any other value
            // is the reason it is refused.
            string strResult = string.Empty;
            try
            {
                string sql = string.Empty;
                DateTime BillDate, StartDate, FrozenDate;
                // One connection serves every check, and each check returns as soon as it fails,
                // so later checks run only when earlier ones pass.
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                {
                    //1.单据日期小于本期开始日期
                    sql = string.Format(@"SELECT billdate FROM {0} WHERE BillNumberID=@billnumberid AND BillType=@billtype ", BillTypeOfTable.GetIndexTable(BillTypes));
                    // The bill number and type are bound as parameters; only the table name, taken
                    // from the bill type, is formatted into the SQL.
                    var parasBillIndex = new SqlDbParameters();
                    parasBillIndex.Add("@billnumberid", billnumberId);
                    parasBillIndex.Add("@billtype", BillTypes);
                    var dyBillIndex = dbContext.SelectFirstRow(sql, parasBillIndex);
                    // A missing index row ends the checks with a not-found message.
                    if (dyBillIndex == null)
                    {
                        return "单据不存在！";
                    }
                    BillDate = Convert.ToDateTime(dyBillIndex["billdate"]);
                    // Reads the start date of the current period for the session's account set.
                    sql = @"SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    var parasSysMonthProc = new SqlDbParameters();
                    parasSysMonthProc.Add("@SID", UserInfoSetting.SID);
                    var dySysMonthProc = dbContext.SelectFirstRow(sql, parasSysMonthProc);
                    // If no current-period row comes back, reading from it throws, and the catch
                    // block below returns that exception message.
                    StartDate = Convert.ToDateTime(dySysMonthProc["startdate"]);

                    // For example, a bill dated the day before the current period starts is
                    // refused; a bill dated on the start day itself passes this check.
                    if (BillDate < StartDate)
                    {
                        return "单据录单日期小于本期开始日期，不能全面修改!";
                    }
                    //2.业务冻结之前的单据不能全面修改
                    sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                    // The HAVING clause returns no row when nothing is frozen, and the empty
                    // HashObject then makes the frozen-date check below be skipped.
                    var dySysFrozenBusiness = dbContext.SelectFirstRow(sql) ?? new HashObject();
                    // When a freeze date exists, a bill dated before it is refused; one dated on
                    // the freeze date itself passes.
                    if (dySysFrozenBusiness.Count != 0)
                    {
                        FrozenDate = Convert.ToDateTime(dySysFrozenBusiness["frozendate"]);
                        if (BillDate < FrozenDate)
                        {
                            return "单据日期小于业务冻结时间，不能全面修改!";
                        }
                    }
                    //3.已被分包费用分摊的单据不允许修改
                    if (UserConfigSetting.SubcontractSharefeeBillSharefeeModify && UserConfigSetting.SubcontractSharefeeBillSharefeeModifyOption == 1)
                    {
                        // Runs only when both configuration settings are on, and counts only
                        // sharing bills that take this bill as their source and are not red-word
                        // (redword = 0).
                        sql = @"select top 1 b.billcode from Bill_SubcontractFeeBill a inner join Bill_SubcontractShareFeeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.frombillnumberid=@billnumberid and a.frombilltype=@billtype and b.redword=0;";
                        var parasSubcontractFee = new { billnumberid = billnumberId, billtype = BillTypes };
                        // The first matching sharing bill's code is used in the refusal message.
                        var dySubcontractFee = dbContext.QueryFirstOrDefault(sql, parasSubcontractFee);
                        if (dySubcontractFee != null)
                        {
                            return string.Format("单据已经被【{0}】分摊了，请取消分摊后再执行全面修改!", dySubcontractFee.billcode);
                        }
                    }
                    //4.已被结算的单据不允许修改
                    if (UserConfigSetting.SubcontractSharefeeBillSettlementModify && UserConfigSetting.SubcontractSharefeeBillSettlementModifyOption == 1)
                    {
                        // Runs only when its two settings are on, and looks for a settlement bill
                        // that is not red-word (redword = 0) and is linked to this bill; the first
                        // one found is named in the refusal.
                        sql = @"select top 1 c.billcode from Bill_CompleteTotal a INNER JOIN Bill_ARAPIndex c ON a.MoneyBillNumberID=c.BillNumberID  where a.GoodsBillNumberID=@billnumberid and a.billtype=@billtype and c.redword=0;";
                        var parasCompleteTotal = new { billnumberid = billnumberId, billtype = BillTypes };
                        var dyCompleteTotal = dbContext.QueryFirstOrDefault(sql, parasCompleteTotal);
                        if (dyCompleteTotal != null)
                        {
                            return string.Format("单据已经被【{0}】结算了，请取消结算后再执行全面修改!", dyCompleteTotal.billcode);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error during the checks becomes the result text, so the caller sees it as a
                // refusal and not as an exception.
                strResult = ex.Message;
            }
            return strResult;
        }

        /// <summary>
        /// 加载全部修改单据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public Bill_SubcontractShareFeeIndex_LoadBillDto LoadAllModifyBill(Int64 billnumberID)
        {
            // Loading for full modification goes through the subcontract fee service with this
            // page's bill type.
            return appSerivce.LoadAllModifyBill(billnumberID, BillTypes);
        }

        #endregion
    }
}
