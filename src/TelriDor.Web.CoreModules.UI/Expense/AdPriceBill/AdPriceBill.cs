/*
 * Serves the price-adjustment bill page. Each WebMethod takes a call from the page script and
 * hands it to one of three services: IAdPriceBillAppService for loading, saving, passing and
 * auditing; IBillAuditingProvider for revoking or checking audits; or the shared IPublicAppService
 * for lookups of goods, units, accounts, staff and bill codes. The constructor resolves both
 * services and binds the bill service to CHANGE_PRICE_VCHTYPE before any call can reach it. That
 * same type is passed to the shared service wherever a bill type is needed. Only a few members
 * compute anything here: the adjust-type choices, per-row cost prices from a stored procedure,
 * grid column visibility rules and the draft flag for the print prompt.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Expense.AdPriceBill;
using TelriDor.Web.CoreModules.Application.Expense.AdPriceBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Expense.AdPriceBill
{
    /// <summary>
    /// Page access requires a login and the SeePage check of AdPriceBillLimitValidator; some
    /// methods add their own MethodAuthority check on top of that.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(AdPriceBillLimitValidator), AdPriceBillPagePowerItem.SeePage)]
    public class AdPriceBill : BillBaseController<AdPriceBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Fixed bill type for this page; it is bound into the bill service, sent with the
        /// adjust-type query, and passed to shared calls such as NewBill, GetPtypeUnitInfo and
        /// GetLastOrNextBillInfo.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.CHANGE_PRICE_VCHTYPE; }
        }

        public IAdPriceBillAppService AdPriceBillAppService { get; }

        public IPublicAppService PublicAppService { get; }

        public AdPriceBill()
        {
            AdPriceBillAppService = Resolve<IAdPriceBillAppService>();
            // Bound once here, so every later call on AdPriceBillAppService from this class runs
            // after the service has been given this page's bill type.
            AdPriceBillAppService.Bind(BillTypes);

            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// 调整方式
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        private IHashObjectList adjustTypeItems(long billnumberid)
        {
            // Builds the adjust-type options as rows of enable, id and text, whose ids match the
            // AdjustType codes. Option 0 is always present, option 1 only when
            // UserConfigSetting.Costing is not 2, and option 2 only when the stored bill already
            // uses it.
            IHashObjectList list = new HashObjectList();
            var items = new HashObject();
            items["enable"] = true;
            items["id"] = 0;
            items["text"] = "按调整金额";
            list.Add(items);

            if (UserConfigSetting.Costing!=2)
            {
                var items1 = new HashObject();
                items1["enable"] = true;
                items1["id"] = 1;
                items1["text"] = "按调后单价";
                list.Add(items1);
            }

            int adjustType = 0;
            // A negative billnumberid skips the query and leaves adjustType at 0; an id of zero or
            // more reads the stored value, and ISNULL turns a null column into 0.
            if (billnumberid >= 0)
            {
                using (var dbcontext = CreateDbContext())
                {
                    var sql = "SELECT TOP 1 ISNULL(adjusttype,0) as " +
                              " adjusttype " +
                              " FROM Bill_AdjustPriceIndex " +
                              "where billnumberid=@billnumberid and billtype=@billtype ";

                    adjustType = dbcontext.ExecuteSingle<int>(0, sql, new
                    {
                        billnumberid = billnumberid,
                        billtype = BillTypes
                    });
                }
            }

            // Option 2 is added with enable set to false, and only for a bill whose stored
            // adjusttype is 2; for example, Costing 2 with a stored type of 2 yields the ids 0 and
            // 2.
            if (adjustType == 2)
            {
                var items2 = new HashObject();
                items2["enable"] = false;
                items2["id"] = 2;
                items2["text"] = "按任意数量";
                list.Add(items2);
            }

            return list;
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="AdPriceBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(AdPriceBillInput AdPriceBill)
        {
            // Passes the input straight through; unlike Save and Pass, a ValidationException
            // raised here is not turned into a result.
            return AdPriceBillAppService.Auditing(AdPriceBill);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="AdPriceBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(AdPriceBillPagePowerItem.SaveDraft)]
        [TelriDor.Web.Logger.BillOperationLog.BillOperationLog(TelriDor.Web.Logger.BillOperationLog.BillOperationType.Modify)]
        public BillResultOutput Save(AdPriceBillInput AdPriceBill)
        {
            try
            {
                return AdPriceBillAppService.Save(AdPriceBill);
            }
            catch (ValidationException e)
            {
                // Flattens the errors of every failed object in the exception into one list and
                // returns it as the result instead of throwing, so the page receives validation
                // messages as data.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="AdPriceBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(AdPriceBillPagePowerItem.Pass)]
        [TelriDor.Web.Logger.BillOperationLog.BillOperationLog(TelriDor.Web.Logger.BillOperationLog.BillOperationType.Pass)]
        public BillResultOutput Pass(AdPriceBillInput AdPriceBill)
        {
            try
            {
                return AdPriceBillAppService.Pass(AdPriceBill);
            }
            catch (ValidationException e)
            {
                // Same conversion as in Save: validation failures during posting come back as one
                // result holding all collected errors.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 调价单撤销审核
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [TelriDor.Web.Logger.BillOperationLog.BillOperationLog(TelriDor.Web.Logger.BillOperationLog.BillOperationType.ReverseAudit)]
        public TelriDor.ResultOutput RevokeAuditBill(AdPriceBillInput AdPriceBill)
        {
            // Builds the revoke request from the bill id and type in the input plus the current
            // session's EID, then lets IBillAuditingProvider undo the audit.
            var revoke = new RevokeAuditParams();
            revoke.BillnumberID = AdPriceBill.BillNumberId;
            revoke.BillType = AdPriceBill.BillType;
            revoke.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revoke);
        }

        [WebMethod]
        public bool IsContainAudit(AdPriceBillInput AdPriceBill)
        {
            // Same request shape as RevokeAuditBill, but EID is left unset here and only the
            // existence check is made.
            var revoke = new RevokeAuditParams();
            revoke.BillnumberID = AdPriceBill.BillNumberId;
            revoke.BillType = AdPriceBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(revoke);
        }

        [WebMethod]
        public AdPriceBillOutput LoadBill(long billnumberId)
        {
            return AdPriceBillAppService.LoadBill(billnumberId);
        }

        [WebMethod]
        public List<GoodsCostPriceDto> GetGoodsCostPrice(List<GoodsCostPriceDto> list)
        {
            // Opens one connection for the whole list and runs Web_GetGoodsCostPrice once per row,
            // writing each result into that row's GoodsCostPrice. The same list instance is
            // returned, so the input objects are updated in place.
            using (var dbcontext = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                foreach (var i in list)
                {
                    param.Add("@PID", i.PID);
                    param.Add("@KID", i.KID);
                    param.Add("@Qty", i.Qty);
                    param.Add("@ProduceDate", i.ProduceDate.AsEmptyIfNull());
                    param.Add("@ValidDate", i.ValidDate.AsEmptyIfNull());
                    param.Add("@GoodsNumber", i.GoodsNumber.AsEmptyIfNull());
                    var dt = dbcontext.QueryDataTable("Web_GetGoodsCostPrice", param,  commandType: System.Data.CommandType.StoredProcedure);
                    // The cost stays 0 when the procedure returns no table or no rows.
                    // decimal.TryParse also leaves it at 0 when the costprice cell does not parse,
                    // e.g. a DBNull cell whose ToString is empty.
                    decimal costprice = default(decimal);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        decimal.TryParse(dt.Rows[0]["costprice"].ToString(), out costprice);
                    }
                    i.GoodsCostPrice = costprice;
                }
                return list;
            }
        }

        /// <summary>
        /// 新建单据
        /// </summary>
        /// <param name="param">IsIni：期初单据录入新建</param>
        private AdPriceBillHeaderDto newBill(HashObject param = null)
        {
            // A null param is replaced with an empty HashObject, so the IsIni read below works
            // either way. IsIni is stored on the shared PublicAppService instance before NewBill
            // is called, which is how the flag reaches NewBill.
            param = param ?? new HashObject();
            PublicAppService._IsIni = param.GetValue<bool>("IsIni");
            var billHeaderDto = PublicAppService.NewBill(BillTypes);
            // The generic header from NewBill is mapped onto the page's own header type, and
            // AdjustType is then set to 0, so every new bill starts in the adjust-amount mode.
            var res = Resolve<Galbenia.AutoMappers.ICreateMapper>().Map<BillHeaderDto, AdPriceBillHeaderDto>(billHeaderDto);
            res.AdjustType = 0;
            return res;
        }

        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Passes the page's header to NewBill and returns the plain BillHeaderDto, without the
            // AdjustType reset that newBill applies.
            return PublicAppService.NewBill(BillTypes, refreshparams);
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

        /// <summary>
        /// 主表商品数量，单位，单价
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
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
        public string GetBillCode(BillCodeDto bill) {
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
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList);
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
        public string GetAccounIsUse(string aids,string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }
        /// <summary>
        /// 根据商品价格类型取得价格
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }
        /// <summary>
        /// 换算系数经常被修改，如果使用pk对应GetAllPtypeUnits列表数据的数据，前端无法更新，需要本接口获取实时的换算系数
        /// </summary>
        /// <param name="pid">pid</param>
        /// <returns>{PtypeUnits=,PtypeUnitEntitys=[{Mult=},{Mult=}]}</returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            return PublicAppService.GetPtypeUnitInfo(pid, BillTypes);
        }

        [WebMethod]
        public List<OrderBillDto> LoadOrderBill(List<OrderBillIDDto> orderIDs)
        {
            // Always loads with SALEORDER_VCHTYPE rather than this page's bill type.
            return PublicAppService.LoadOrderBill(orderIDs, BillType.SALEORDER_VCHTYPE);
        }
        /// <summary>
        /// 功能：判断人员是否业务员
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public bool ValidEtypeIsDelete(int eid)
        {
            return PublicAppService.ValidEtypeIsDelete(eid);
        }
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }
        /// <summary>
        /// 获取商品序列号信息
        /// </summary>
        /// <param name="serialParam">查询参数</param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }
        /// <summary>
        /// 在退出页面前判断是否需要弹出打印提示框
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft){
            // Inverts the page's draft flag before the shared call: a draft of 1 is sent as 0, and
            // any other value, such as 0, is sent as 1.
            int draftStat = 0;
            if (draft == 1)
                draftStat = 0;
            else
                draftStat = 1;
            return PublicAppService.IsPrintTipRequired(billtype, draftStat);
        }

        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Reads the per-field visibility rules for this grid config and the session EID;
            // column 0 of each row is the field name and column 1 a numeric status. Only qty,
            // price, total and remarks are affected: status 1 hides the column and status 2 shows
            // it, both make it read-only, and any other status adds nothing.
            var dbDefaultsGridCols = new FxGridColumnsConfigCollection();
            var visibleControlRight = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            var colFields = "qty,price,total,remarks".Split(',').ToList();
            // A null rules table returns an empty collection and leaves the grid defaults as they
            // are. Rows with an empty status are skipped, while a non-numeric status makes
            // Convert.ToInt32 throw.
            if (visibleControlRight != null)
            {
                for (var i = 0; i < visibleControlRight.Rows.Count; i++)
                {
                    var fieldName = visibleControlRight.Rows[i][0].ToString();
                    var falg = visibleControlRight.Rows[i][1].ToString();
                    if (string.IsNullOrEmpty(falg))
                        continue;
                    var status = Convert.ToInt32(falg);
                    if (colFields.Contains(fieldName))
                    {
                        if (status == 1)
                            dbDefaultsGridCols.Add(fieldName, DatafieldStatus.Hidden, DatafieldStatus.ReadOnly);
                        else if (status == 2)
                            dbDefaultsGridCols.Add(fieldName, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                    }
                }
            }
            return dbDefaultsGridCols;
        }

        [WebMethod]
        public AdPriceBillHeaderDto GetNewBillData(HashObject param)
        {
            return newBill(param);
        }

        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to billNumberID -1, falg 1 and IsIni false before the values
            // go to the shared service together with this page's bill type.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }
        /// <summary>
        /// 获取关联单据行
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            return PublicAppService.LoadOtherBillDetails(dto);
        }
    }
}
