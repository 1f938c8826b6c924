/*
 * Drives the page for entering, saving, passing and auditing "other inbound" stock bills.
 * Initialize puts either a stored bill or a fresh header into Context["Bill"] and sets the view
 * flags the page reads. The web methods called by the client pass bill writes and loads to
 * OtherInBillAppService, lookups to PublicAppService, and audit revocation to
 * IBillAuditingProvider. CanAllModify runs its own SQL checks in order and returns an empty string
 * when a full edit is allowed, or the first blocking message. Both services are resolved once in
 * the constructor and shared by every method on the instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.UI.Stocks.OtherInBill
{
    /// <summary>
    /// Only a logged-in operator who holds the SeePage power, checked by OtherInBillLimitValidator,
    /// can open this page.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(OtherInBillLimitValidator), OtherInBillPagePowerItem.SeePage)]
    public class OtherInBill : BillBaseController<OtherInBillPageParams>, IBillPages
    {
        /// <summary>
        /// Fixed bill type; it tags the service binding, loads, new headers, the multi-stock
        /// setting key and the SQL filters below.
        /// </summary>
        public BillType BillTypes { get { return BillType.OTHERINBILLL_VCHTYPE; } }

        public IOtherInBillAppService OtherInBillAppService { get; private set; }
        public IPublicAppService PublicAppService { get; private set; }

        /// <summary>
        /// Resolves both services, and binds the application service to this page's bill type
        /// before any web method can call it.
        /// </summary>
        public OtherInBill()
        {
            OtherInBillAppService = Resolve<IOtherInBillAppService>();
            OtherInBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // A positive id opens a stored bill. Zero or a negative id gets a new header, so
            // Context["Bill"] holds an OtherInBillOutput in one case and a BillHeaderDto in the
            // other.
            if (this.pageParams.BillNumberId > 0)
            {
                var billId = this.pageParams.BillNumberId;
                var data = LoadBill(billId);
                this.Context["Bill"] = data;
            }
            else//新单情况
            {
                this.Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }

            // Only the value 1 selects the standard view; every other value, including 0, selects
            // the weight view.
            if (this.pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyFlexBlock";//标准视图隐藏 仓位 件数 辅助数量3个字段
                this.Context["isshow"] = false;

            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";//重量视图显示 仓位 件数 辅助数量3个字段
                this.Context["isshow"] = true;

            }
            // The date range, costing and grid read-only entries start as empty strings for the
            // page to fill or ignore.
            this.Context["CloseVisible"] = true;

            this.Context["Costing"] = "";
            this.Context["EndDate"] = "";
            this.Context["GridReadOnly"] = "";

            this.Context["IfChangeEmployee"] = false;
            this.Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            this.Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;
            this.Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            // Goods number, produce date and valid date are each shown only when the user setting
            // is on and the public service also allows date/goods-number costing.
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();

            // The multi-stock setting is keyed by the bill type's numeric value as a string, and
            // only a stored value of 1 enables multiple stocks.
            this.Context["IfUseMulKtype"] = Config.MulStockSetting.Setting.GetValue<int>(((int)this.BillTypes).ToString()) == 1;
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            this.Context["IfUseSerial"] = ApplicationSetting.CheckCanSerial();
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            this.Context["IsMngSerial"] = "";
            this.Context["IsPass"] = false;
            this.Context["IsUnitAccoutQtyVisible"] = UserConfigSetting.DoubleUnit && Convert.ToBoolean(this.Context["IsAccountQtyVisible"]);
            this.Context["QueryAtypeVisible"] = true;
            this.Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            this.Context["SerialPrintVisible"] = true;
            this.Context["ShowAuditBillProcess"] = false;
            this.Context["ShowBillIsCustom"] = true;
            this.Context["ShowGridComment"] = true;
            this.Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit;
            this.Context["ShowPrintOrder"] = true;
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            this.Context["IsT9Version"] = VersionInfo.IsS9Version();
            this.Context["StartDate"] = "";
            this.Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            this.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

            // Default price list for stock bills, based on the goods cost price.
            this.Context["DefaultPrices"] = Resolve<PriceNameSetUtils>().GetStockPriceTypeList(1, PriceNameEnum.GoodsCostPrice);
        }

        /// <summary>
        /// Unlike Save and Pass, this call carries no MethodAuthority attribute; the input goes
        /// straight to the application service.
        /// </summary>
        [WebMethod]
        public BillResultOutput Auditing(OtherInBillInput buyBill)
        {
            return OtherInBillAppService.Auditing(buyBill);
        }

        [WebMethod]
        [MethodAuthority(OtherInBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(OtherInBillInput OtherInBill)
        {
            try
            {
                // Any id of zero or more, including 0, gets the session operator recorded as
                // reviser before saving.
                if (OtherInBill.BillNumberID >= 0)
                {
                    OtherInBill.Reviser = SessionManager.EID;
                }
                return OtherInBillAppService.Save(OtherInBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(OtherInBillInput OtherInBill)
        {
            // Bill id and type come from the client's input, not from BillTypes, and the session
            // operator is attached as the one revoking.
            var auditParams = new RevokeAuditParams();
            auditParams.BillnumberID = OtherInBill.BillNumberID;
            auditParams.BillType = OtherInBill.BillType;
            auditParams.EID = SessionManager.EID;

            return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(auditParams);
        }

        [WebMethod]
        public bool IsContainAudit(OtherInBillInput OtherInBill)
        {
            // Builds the same parameters as RevokeAuditBill but without an operator id, because it
            // only asks whether the bill is in an audit flow.
            var auditParams = new RevokeAuditParams();
            auditParams.BillnumberID = OtherInBill.BillNumberID;
            auditParams.BillType = OtherInBill.BillType;

            return this.Resolve<IBillAuditingProvider>().IsContainAudit(auditParams);
        }

        [WebMethod]
        [MethodAuthority(OtherInBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(OtherInBillInput OtherInBill)
        {
            try
            {
                // Same reviser rule and validation-error handling as Save, but guarded by the Pass
                // power and forwarded to Pass.
                if (OtherInBill.BillNumberID >= 0)
                {
                    OtherInBill.Reviser = SessionManager.EID;
                }
                return OtherInBillAppService.Pass(OtherInBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public OtherInBillOutput LoadBill(long billnumberId)
        {
            return OtherInBillAppService.LoadBill(billnumberId, (int)BillTypes);
        }

        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds the next blank header from the saved one, then copies the other in/out type
            // and its name so the following bill keeps that choice.
            BillHeaderDto newBill = PublicAppService.NewBill(BillTypes, refreshparams);
            newBill.OtherInOutType = refreshparams.OtherInOutType;
            newBill.OtherTypeFullName = refreshparams.OtherTypeFullName;
            return newBill;
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the draft flag to an audit flag: draft 1 gives ifaudit 0, and any other value,
            // for example 0 or 2, gives ifaudit 1.
            var ifaudit = 0;

            if (draft == 1)
            {
                ifaudit = 0;
            }
            else
            {
                ifaudit = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, ifaudit);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE)
        {
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

 
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        [WebMethod]
        public TelriDor.Web.BillPublicService.Common.Dto.PtypePriceDto GetPtypePrice(TelriDor.Web.BillPublicService.Common.Dto.PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // The unit lookup always uses this page's bill type; the client cannot choose another.
            return PublicAppService.GetPtypeUnitInfo(pid, BillTypes);
        }

        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
 
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }


        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            // Unlike most lookups here, the bill type comes from the caller rather than BillTypes.
            return this.PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }

        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // IsIni is false when the key is missing. It is set on the shared service before
            // NewBill is called, and nothing here resets it afterwards.
            bool isIni = param.GetValue<bool>("IsIni", false);
            PublicAppService._IsIni = isIni;
            var data = PublicAppService.NewBill(BillTypes);
            return data;
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys default to billNumberID -1, falg 1 and IsIni false. The key "falg" must
            // match the client's spelling exactly.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, IsIni);
        }

        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {

            return PublicAppService.GetCustomerCode(bid, pid);
        }

        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            return PublicAppService.LoadOtherBillDetails(dto);
        }

        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // Empty means the bill may be fully modified. Each later check runs only while the
            // message is still empty, so the first rule that fails decides the text.
            var message = string.Empty;

            try
            {
                var sql = @"SELECT  BillNumberID
                FROM Bill_StockIndex
			    WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
                 ";
                // Each query opens its own context from the factory under the empty key, and the
                // using block disposes it when the query is done.
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var sqlParams = new SqlDbParameters();
                    sqlParams.Add("@intBillNumberID", billnumberId);
                    sqlParams.Add("@intBillType", (int)BillTypes);
                    var dttmp = db.SelectFirstRow(sql, sqlParams);

                    // No row, or an empty row, means no stock index entry exists for this id and
                    // bill type.
                    if (dttmp == null || dttmp.Count <= 0)
                    {
                        message = "单据不存在，不能全面修改！";
                    }
                }

                // Runs even when the bill was not found; a missing bill also matches no row here,
                // so the first message is kept. A found bill with RedWord 0 and IfYearBill 1 is a
                // year-end carried bill and is blocked.
                sql = @"SELECT  BillNumberID
                FROM Bill_StockIndex
			    WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
			    AND RedWord=0 AND IfYearBill=1
                 ";
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var sqlParams = new SqlDbParameters();
                    sqlParams.Add("@intBillNumberID", billnumberId);
                    sqlParams.Add("@intBillType", (int)BillTypes);
                    var dttmp = db.SelectFirstRow(sql, sqlParams);
                    if (dttmp != null && dttmp.Count > 0)
                    {
                        message = "年结存保留下来的单据，不能全面修改！";
                    }
                }

                // Reached only for an existing, non-year-end bill, so the billdate query below
                // finds a row.
                if (message == string.Empty)
                {
                    DateTime BillDate;
                    sql = "SELECT billdate FROM Bill_StockIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                    using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        var sqlParams = new SqlDbParameters();
                        sqlParams.Add("@billnumberid", billnumberId);
                        sqlParams.Add("@billtype", (int)BillTypes);
                        BillDate = Convert.ToDateTime(db.SelectFirstRow(sql, sqlParams)["billdate"]);
                    }

                    DateTime StartDate;
                    // Start date of the current period for the user's SID. If no such row exists,
                    // the indexing throws and the catch returns the exception text.
                    sql = "SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        var sqlParams = new SqlDbParameters();
                        sqlParams.Add("@SID", UserInfoSetting.SID);
                        StartDate = Convert.ToDateTime(db.SelectFirstRow(sql, sqlParams)["startdate"]);
                    }
                    // The test is strict: a bill dated on the period start date passes, and one
                    // dated a day earlier is rejected.
                    if (BillDate < StartDate)
                    {
                        message = "单据录单日期小于本期开始日期，不能全面修改!";
                    }


                    if (message == string.Empty)
                    {
                        // The HAVING clause returns no row when there is no frozen date. The null
                        // result is replaced by an empty HashObject, whose Count of 0 skips the
                        // check.
                        sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                        using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                        {
                            var dt = db.SelectFirstRow(sql) ?? new HashObject();
                            if (dt.Count != 0)
                            {
                                DateTime FrozenDate;
                                FrozenDate = Convert.ToDateTime(dt["frozendate"]);
                                // A bill dated exactly on the latest frozen date is still allowed;
                                // only earlier dates are blocked.
                                if (BillDate < FrozenDate)
                                {
                                    message = "单据日期小于业务冻结时间，不能全面修改!";
                                }
                            }
                        }
                    }


                    if (message == string.Empty)
                    {
                        // Joins the full names of at most three products on the bill whose
                        // CostingMethod is neither 0 nor 2, separated by tabs and trimmed. The
                        // result is an empty string when there are none, for example "A\tB" when
                        // two products qualify.
                        sql = @"
                                    DECLARE
	                                    @a		VARCHAR(MAX)

                                    SELECT @a=''

                                    SELECT @a+=a.FullName+'	'
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM Bill_OtherInOutBill a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                    ) a

                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))

                                   SELECT @a FullName
                                    ";
                        using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                        {
                            var sqlParams = new SqlDbParameters();
                            sqlParams.Add("@billnumberid", billnumberId);
                            sqlParams.Add("@billtype", (int)BillTypes);
                            var dt = db.SelectFirstRow(sql, sqlParams) ?? new HashObject();
                            if (dt.Count != 0)
                            {
                                string value = string.Empty;

                                value = Convert.ToString(dt["fullname"]);
                                // A non-empty list puts the names into the message, so at most
                                // three names appear even when more products qualify.
                                if (value != "")
                                {
                                    message = "单据中存在不是移动加权/全月平均的商品【" + value + "】等，不能全面修改!";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Database and conversion errors come back as their message text, so the caller
                // sees them as a blocking reason just like a rule failure.
                message = ex.Message;
            }

            return message;
        }
    }
}
