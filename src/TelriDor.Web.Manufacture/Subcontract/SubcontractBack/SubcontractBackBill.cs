/*
 * Serves the page for one subcontract bill type, here called the subcontract back bill, and its
 * web methods. Initialize puts the bill into the page context. With a positive BillNumberId it
 * loads the stored bill, either the normal way or in full-modify mode. Otherwise it creates a new
 * bill. It also sets the display flags taken from user configuration and limit settings. Save,
 * Pass, Auditing and RevokeAuditBill each wrap the DTO in a mapper and hand it to a manager
 * resolved per call. Most lookup methods simply forward to PublicAppService. CanAllModify runs a
 * fixed chain of database checks before full modification is allowed.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.LoadBill;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;
using Galbenia;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save;
using TelriDor.Web.Models.Auditing;
namespace TelriDor.Web.Manufacture.Subcontract.SubcontractBack
{
    /// <summary>
    /// Requests need a logged-in user. Page access is checked by SubcontractBackBillLimitValidator
    /// against the SeePage power item.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SubcontractBackBillLimitValidator), SubcontractBackBillPagePowerItem.SeePage)]
    public class SubcontractBackBill : BillBaseController<SubcontractBackBillPageParams>, IBillPages
    {
        /// <summary>
        /// The one bill type this controller passes to every mapper, query and lookup that takes a
        /// type from it, so all of them work on the same kind of bill.
        /// </summary>
        public BillType BillTypes => BillType.SUBCONTRACT_BACKBILL_VCHTYPE;

        /// <summary>
        /// Resolved once in the constructor and shared by Initialize and most web methods; it
        /// answers almost all lookup calls.
        /// </summary>
        public IPublicAppService PublicAppService { get; private set; }

        /// <summary>
        /// Resolved once in the constructor; it serves the receive-bill and full-modify loads,
        /// which the generic bill managers do not handle here.
        /// </summary>
        public ISubcontractBackAppService appSerivce { get; private set; }

        public SubcontractBackBill()
        {
            this.PublicAppService = base.Resolve<IPublicAppService>();
            this.appSerivce = base.Resolve<ISubcontractBackAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            // One mapper is built from the page parameters and used by whichever branch runs
            // below, so the load and new paths see the same bill type and number.
            var objmapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto
            {
                BillNumberID = this.pageParams.BillNumberId,
                BillType = BillTypes
            }, BillTypes);
            var spr = Resolve<ISubcontractBillManager>();
            // Only a positive BillNumberId loads a stored bill. Zero or a negative value produces
            // a new blank bill.
            if (this.pageParams.BillNumberId > 0)
            {
                // A ModifyAuditBill of 0 loads through the subcontract bill manager. Any other
                // value goes through LoadAllModifyBill, so Context["Bill"] then holds the
                // full-modify DTO.
                if (this.pageParams.ModifyAuditBill == 0)
                {
                    this.Context["Bill"] = spr.LoadBill<SubcontractBackBillIndex_LoadBillDto, LoadBillInputDto>(objmapper);
                }
                else
                    this.Context["Bill"] = this.LoadAllModifyBill(this.pageParams.BillNumberId);
            }
            else
                this.Context["Bill"] = spr.NewBill<SubcontractBackBillIndex_LoadBillDto, LoadBillInputDto>(objmapper);

            // From here on, each context key is a view flag or a list read once when the page is
            // built.
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            this.Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // Calls the web method GetAccountCurrency directly, so the currency list comes from
            // the same service call the client can make.
            this.Context["Currencies"] = GetAccountCurrency();
            // Goods number, produce date and valid date are each shown only when the user setting
            // is on and AllowDateGoodsnumberCosting also returns true. That service call is
            // repeated for each of the three keys.
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && this.PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && this.PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && this.PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // HasTax is true only for Gridtype 1 or 4. HasCTax below adds the foreign-currency
            // condition to the same test.
            this.Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            this.Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            this.Context["IsShowBarcodePrint"] = LimitSetting.LIMIT_BARCODEPRINT;
            // The balance totals are hidden whenever _IsIni is true. ShowARAPTotal needs both the
            // receivable and the payable limit as well.
            this.Context["ShowARTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && !this.PublicAppService._IsIni;
            this.Context["ShowAPTotal"] = LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !this.PublicAppService._IsIni;
            this.Context["ShowARAPTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !this.PublicAppService._IsIni;
            // The two flags are opposite. An IsShow of 1 gives the MyDoubleGrid style with isshow
            // false, and any other value gives MyFlexBlock2 with isshow true.
            if (this.pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyDoubleGrid";
                this.Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }
            this.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // When the check-sale-price limit is off, the view receives the mask text "****"
            // instead of an empty string.
            this.Context["BillSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            this.Context["MonthProcDate"] = StypeMonthProcSetting.MonthProcDate;
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SubcontractBackBillIndex_SaveDto dto)
        {
            // A missing AlertDay becomes 9999 before mapping. A supplied value, including 0, is
            // kept as is.
            dto.AlertDay = !dto.AlertDay.HasValue ? 9999 : dto.AlertDay;
            // The manager's result is returned unchanged, whether it reports success or failure.
            var result = Resolve<ISubcontractBillManager>().Save(new DefaultBillObjectMapper<SubcontractBackBillIndex_SaveDto>(dto, BillTypes));
            // This runs only after Save returns, so if Save throws, the bill's memory record is
            // not updated.
            this.PublicAppService.SetBillPhysicalMemory(dto);
            return result;
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SubcontractBackBillIndex_SaveDto dto)
        {
            // Applies the same AlertDay default as Save. Passing goes through IPassVchManager with
            // a PassBillObjectMapper, and no memory record is written here.
            dto.AlertDay = !dto.AlertDay.HasValue ? 9999 : dto.AlertDay;
            var result = Resolve<IPassVchManager>().SavePass(new PassBillObjectMapper<SubcontractBackBillIndex_SaveDto>(dto, BillTypes));
            return result;
        }

        [WebMethod]
        public SubcontractBackBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Any failure during the load, whatever its cause, is replaced by a generic exception
            // saying the bill does not exist or was deleted. The original exception is dropped.
            try
            {
                DefaultLoadBillObjectMapper<LoadBillInputDto> objmapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto
                {
                    BillNumberID = billnumberID,
                    BillType = BillTypes
                }, BillTypes);
                return Resolve<ISubcontractBillManager>().LoadBill<SubcontractBackBillIndex_LoadBillDto, LoadBillInputDto>(objmapper);
            }
            catch
            {
                throw new Exception("单据不存在或者被删除！");
            }
        }

        [WebMethod]
        public BillResultOutput Auditing(SubcontractBackBillIndex_SaveDto buyBill)
        {
            // Unlike Save and Pass, no AlertDay default is applied before auditing.
            var objMapper = new DefaultBillObjectMapper<SubcontractBackBillIndex_SaveDto>(buyBill, BillTypes);
            return Resolve<ISubcontractBillAuditingManager>().Auditing(objMapper);
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SubcontractBackBillIndex_SaveDto enity)
        {
            // The number and type are read through the DTO's BillInputDto view. The current
            // session's EID is added before the request goes to the auditing provider.
            RevokeAuditParams record = new RevokeAuditParams();
            record.BillnumberID = ((BillInputDto)enity).BillNumberID;
            record.BillType = ((BillInputDto)enity).BillType;
            record.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(record);
        }

        /// <summary>
        /// 获取供应商/客户往来余额信息
        /// </summary>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Passes the four ids and the bill type straight through; the balance lookup itself
            // lives in PublicAppService.
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return this.PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        [WebMethod]
        public SubcontractBackBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // The mapper uses the page's BillNumberId and goes to NewBill, so after a save the
            // page receives new-bill data built the same way as in Initialize.
            DefaultLoadBillObjectMapper<LoadBillInputDto> objmapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto
            {
                BillNumberID = this.pageParams.BillNumberId,
                BillType = BillTypes
            }, BillTypes);
            return Resolve<ISubcontractBillManager>().NewBill<SubcontractBackBillIndex_LoadBillDto, LoadBillInputDto>(objmapper);

        }

        /// <summary>
        /// 获取供应/客户员的单据序列
        /// </summary>
        /// <param name="bid">供应商/客户BID</param>
        /// <param name="eid">供应/客户员EID</param>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return this.PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            // When the client omits billtype, it defaults to 0 and is forwarded as is.
            return this.PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        [WebMethod]
        public SubcontractBackBillIndex_LoadBillDto LoadReceiveBill(string billnumberids, string productids, int maxrelativeid, List<string> existproduct, List<string> existmaterial)
        {
            try
            {
                // Errors from loading the receive bills are replaced by the same generic "bill
                // does not exist or was deleted" exception as in LoadBill.
                return appSerivce.LoadReceiveBill(billnumberids, productids, maxrelativeid, existproduct, existmaterial);
            }
            catch
            {
                throw new Exception("单据不存在或者被删除！");
            }
        }


        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsSubcontractQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsSubcontractQty(ptypeList);
        }
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Forwards the list with a fixed false as the second argument.
            return this.PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Resolved through the static SelectorUtilsService rather than the injected
            // PublicAppService.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        //获取该科目是否在用
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }


        /// <summary>
        /// 获取基础数据
        /// </summary>
        /// <param name="typeid">基础数据ID</param>
        /// <param name="type">类型</param>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取该仓库下的默认库位
        /// </summary>
        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            return PublicAppService.GetDefaultCargo(kid);
        }

        /// <summary>
        /// 根据商品ID，仓库ID获取序列号信息
        /// </summary>
        /// <param name="serialin">商品与仓库查询条件</param>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        /// <summary>
        /// 获取外币账套设置
        /// </summary>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            // Also called by Initialize to fill the Currencies context key.
            return PublicAppService.GetAccountCurrency();
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 返回单据表头栏位自定义数据
        /// </summary>
        /// <param name="billtype">单据类型</param>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }


        /// <summary>
        /// 获取委外成本价
        /// </summary>
        [WebMethod]
        public decimal GetSubcontractCostPrice(int PID, int BID, int Pricedto)
        {
            // The int arguments go on unchanged to GetSubcontractStockCostPrice.
            return PublicAppService.GetSubcontractStockCostPrice(PID, BID, Pricedto);
        }

        [WebMethod]
        public long CkeackBillIfMonthProc(long BillNumberID, int BillType)
        {
            return PublicAppService.CkeackBillIfMonthProc(BillNumberID, BillType);
        }

        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            return this.PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        [WebMethod]
        public SubcontractBackBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // BillNumberID is fixed at 0, so this always asks for a new bill. This method uses
            // ISelfMadeBillManager rather than the subcontract manager used in Initialize.
            var objmapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto
            {
                BillNumberID = 0,
                BillType = BillTypes
            }, BillTypes);
            return Resolve<ISelfMadeBillManager>().NewBill<SubcontractBackBillIndex_LoadBillDto, LoadBillInputDto>(objmapper);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to defaults: a billNumberID of -1, a "falg" of 1 and an IsIni
            // of false. The key names must match what the client sends, including the spelling
            // "falg".
            long id = param.GetValue<long>("billNumberID", -1L);
            int flag = param.GetValue<int>("falg", 1);
            bool isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, id, flag, isIni);
        }

        /// <summary>
        /// Returns an empty string when full modification is allowed, otherwise the refusal
        /// message. Each check opens its own database context. After the date check, later checks
        /// run only while the result is still empty, so at most one of them sets the result.
        /// </summary>
        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            System.DateTime date;
            string result = string.Empty;
            try
            {
                //已年结的单据，不可以修改
                if (result == string.Empty)
                {
                    // The year-end check matches the literal bill type 34 and non-red bills
                    // flagged IfYearBill. If it finds a row, the result becomes the
                    // year-end-retained message.
                    string sql = @"SELECT  BillNumberID
                                        FROM Bill_SubcontractIndex
			                            WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
			                            AND RedWord=0 AND IfYearBill=1";
                    using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        var pair = new SqlDbParameters();
                        pair.Add("@intBillNumberID", billnumberId);
                        pair.Add("@intBillType", 34);
                        var reader = ctx.SelectFirstRow(sql, pair);
                        if (reader != null && reader.Count > 0)
                        {
                            result = "年结存保留下来的单据，不能全面修改！";
                        }
                    }
                    // Reads the bill date. If there is no row, the method returns "bill does not
                    // exist" at once and skips every later check.
                    sql = @"SELECT billdate FROM Bill_SubcontractIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                    using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        var pair = new SqlDbParameters();
                        pair.Add("@billnumberid", billnumberId);
                        pair.Add("@billtype", BillTypes);
                        var reader = ctx.SelectFirstRow(sql, pair);
                        if (reader == null)
                        {
                            return "单据不存在！";
                        }
                        date = Convert.ToDateTime(reader["billdate"]);
                    }
                    System.DateTime t;
                    // Reads the start date of the period the query marks as '本期' for the user's
                    // SID. This check runs even when the year-end message is already set, and an
                    // earlier bill date replaces that message.
                    sql = "SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        var pair = new SqlDbParameters();
                        pair.Add("@SID", UserInfoSetting.SID);
                        var reader = ctx.SelectFirstRow(sql, pair);
                        t = Convert.ToDateTime(reader["startdate"]);
                    }
                    if (date < t)
                    {
                        result = "单据录单日期小于本期开始日期，不能全面修改!";
                    }
                    if (result == string.Empty)
                    {
                        // HAVING drops the single aggregate row when no frozen date exists. The
                        // null result then becomes an empty HashObject, and a Count of 0 skips the
                        // comparison.
                        sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                        using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
                        {
                            var reader = ctx.SelectFirstRow(sql) ?? new HashObject();
                            if (reader.Count != 0)
                            {
                                System.DateTime date2 = Convert.ToDateTime(reader["frozendate"]);
                                // For example, a bill dated in March with a freeze date in April
                                // is refused. A bill dated on the freeze date itself passes,
                                // because the test is strictly less-than.
                                if (date < date2)
                                {
                                    result = "单据日期小于业务冻结时间，不能全面修改!";
                                }
                            }
                        }
                    }
                    if (result == string.Empty)
                    {
                        // Collects up to three goods names from each of the two detail tables
                        // whose CostingMethod is outside 0 and 2, joined by tabs and trimmed. For
                        // example, goods A and B give "A\tB", and with no such goods the result is
                        // an empty string, so the check passes.
                        sql = @"
                                    DECLARE
	                                    @a		VARCHAR(MAX)
                                    SELECT @a=''
                                    SELECT @a+=a.FullName+'	'
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM Bill_SubcontractReceiveBill a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                        Union All
	                                    SELECT TOP 3 b.FullName  FROM Bill_SubcontractReceiveBill_Product a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                    ) a
                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))
                                   SELECT @a FullName
                                    ";

                        using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
                        {
                            var pair = new SqlDbParameters();
                            pair.Add("@billnumberid", billnumberId);
                            pair.Add("@billtype", BillTypes);
                            var reader = ctx.SelectFirstRow(sql, pair) ?? new HashObject();
                            if (reader.Count != 0)
                            {
                                string fullName = string.Empty;
                                fullName = Convert.ToString(reader["fullname"]);
                                if (fullName != string.Empty)
                                {
                                    result = "单据中存在不是移动加权/全月平均的商品【" + fullName + "】等，不能全面修改!";
                                }
                            }
                        }
                    }
                    if (result == string.Empty)
                    {
                        // Runs the settlement lookup only when both subcontract settlement config
                        // values are 1. It then returns the code of the earliest non-red ARAP bill
                        // linked through Bill_CompleteTotal; otherwise it returns an empty
                        // BillCode, which lets the check pass.
                        sql = @"
                                   IF EXISTS(
                                        SELECT ConfigNo
                                        FROM Sys_Userconfig
                                        WHERE ConfigName='subcontractbillsettlementmodify' AND Value=1
                                    )
                                    AND EXISTS(
                                        SELECT ConfigNo
                                        FROM Sys_Userconfig
                                        WHERE ConfigName='subcontractbillsettlementmodifyoption' AND Value=1
                                    )
                                    BEGIN
                                        SELECT Top 1 c.BillCode
                                        FROM Bill_SubcontractIndex a
                                        INNER JOIN Bill_CompleteTotal b
                                        ON a.BillNumberID=b.GoodsBillNumberID
                                        AND a.BillType=b.BillType
                                        INNER JOIN Bill_ARAPIndex c
                                        ON b.MoneyBillNumberID=c.BillNumberID
                                        WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType AND c.RedWord=0
	                                    ORDER BY c.BillDate
                                    END
                                    ELSE
                                    BEGIN
                                        SELECT '' BillCode
                                    END
                                    ";

                        using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
                        {
                            var pair = new SqlDbParameters();
                            pair.Add("@BillNumberID", billnumberId);
                            // Here the bill type is passed as an int cast of the enum, which
                            // matches the BillTypes value used elsewhere.
                            pair.Add("@BillType", (int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE);
                            var reader = ctx.SelectFirstRow(sql, pair) ?? new HashObject();
                            if (reader.Count != 0)
                            {
                                string Code = string.Empty;
                                Code = Convert.ToString(reader["billcode"]);

                                if (Code != string.Empty)
                                {
                                    result = "单据已经被【" + Code + "】结算了，请取消结算后再执行全面修改";
                                }
                            }
                        }
                    }
                    if (result == string.Empty)
                    {
                        // Runs the invoice lookup only when both subcontract invoice config values
                        // are 1 and the bill's MakeOutMode is not 0. It returns the earliest
                        // invoice code found in either invoice detail table that references this
                        // bill.
                        sql = @"
                            IF EXISTS(
                                SELECT Value

                                FROM SYS_UserConfig

                                WHERE ConfigName = 'subcontractbillinvoicemodify' AND Value = 1
                            )
                            AND EXISTS(
                                SELECT Value

                                FROM SYS_UserConfig

                                WHERE ConfigName = 'subcontractbillinvoicemodifyoption' AND Value = 1
                            )
                            BEGIN
                                SELECT b.BillCode
                                FROM Bill_SubcontractIndex a
                                INNER JOIN
                                (
	                                SELECT TOP 1 b.FromBillNumberID,b.FromBillType,b.BillCode
	                                FROM
	                                (
		                                SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate 
		                                FROM Bill_Invoice_PType b
		                                INNER JOIN Bill_InvoiceIndex c
		                                ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                                WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
		                                UNION
		                                SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate
		                                FROM Bill_InvoiceBill b
		                                INNER JOIN Bill_InvoiceIndex c
		                                ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                                WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
	                                ) b
	                                ORDER BY b.BillDate
                                ) b
                                ON a.BillNumberId=b.FromBillNumberID AND a.BillType=b.FromBillType
                                WHERE a.BillNumberID = @billnumberid AND a.BillType=@billtype
                                AND a.MakeOutMode<> 0
                            END
                            ELSE
                            BEGIN
                                SELECT '' BillCode
                            END
                            ";
                        using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
                        {
                            var pair = new SqlDbParameters();
                            pair.Add("@billnumberid", billnumberId);
                            pair.Add("@billtype", (int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE);
                            var reader = ctx.SelectFirstRow(sql, pair) ?? new HashObject();
                            if (reader.Count != 0)
                            {
                                string billcode = string.Empty;
                                billcode = Convert.ToString(reader["billcode"]);
                                if (billcode != string.Empty)
                                {
                                    result = "单据已经被【" + billcode + "】开票了，请取消开票后再执行全面修改";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the queries or date conversions is caught, and its message is
                // returned as the refusal text instead of being thrown to the client.
                result = ex.Message;
            }
            return result;
        }


        [WebMethod]
        public SubcontractBackBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberID)
        {
            // Also used by Initialize when ModifyAuditBill is non-zero. The bill type always comes
            // from BillTypes, not from the caller.
            return appSerivce.LoadAllModifyBill(billnumberID, BillTypes);
        }



        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            // Forwards the bid unchanged; the month-day data comes from PublicAppService.
            return PublicAppService.GetBtypeMonthDay(bid);
        }
    }
}
