/*
 * Turns selected purchase-rejection notice rows into new purchase orders and batch-voids draft
 * bills, and sets up the report page with its permission keys, default dates and data provider.
 * For generation, AutoGenBuyOrderBill holds a process-wide lock, loads candidate rows through a
 * stored procedure and groups them into a lookup. GenBuyOrderBillInput then turns each group into
 * one or more order inputs, split by the row limit per bill. The batch save's metadata becomes
 * per-bill success or failure messages. DeleteAll records history for each bill, deletes through a
 * stored procedure, and runs post-delete hooks grouped by bill type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.UI.ReportCommon.PageParam;
using TelriDor.Web.Models.Bill;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Buy.BuyRejectNotify.Dto;
using TelriDor.Web.ReportModules.Buy.BuyTransfer.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Buy.BuyRejectNotify
{
    /// <summary>
    /// Report controller for the rejection-notice page; page parameters reach the data provider in
    /// Initialize, and the web methods below serve the page's generate, delete and navigate
    /// actions.
    /// </summary>
    public class BuyRejectNotify : ReportBaseController<BuyRejectNotifyPageParams>
    {
        /// <summary>
        /// Static, so it is shared by every instance in the process: only one order generation runs
        /// at a time, and other callers wait up to five seconds before failing.
        /// </summary>
        private static readonly object lockobj = new object();

        /// <summary>
        /// Resolved in the constructor; used for the default cargo location, the client IP and the
        /// generation record.
        /// </summary>
        public  IPublicAppService PublicAppService;

        public BuyRejectNotify()
         {
             PublicAppService = Resolve<IPublicAppService>();
             mapper = Resolve<ICreateMapper>();
         }
        
        /// <summary>
        /// Maps user-defined detail rows to UserDefineBillDetailDto; this is separate from the
        /// local AutoMapper configuration that AutoGenBuyOrderBill builds for detail rows.
        /// </summary>
        public ICreateMapper mapper { get; set; }
        public override void Initialize()
        {
            // The base setup runs first, then the page context gets the search, print and export
            // permission keys and a default range from the month's first day to today.
            base.Initialize();
            Context["SearchButton"] = LimitSetting.LIMIT_BUY_REJECTIONNOTICE_SEARCH;
            Context["PrintButton"] = LimitSetting.LIMIT_BUY_REJECTIONNOTICE_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_BUY_REJECTIONNOTICE_EXPORT;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            // The provider receives pageParams, which the base class has set by this point.
            Context["datasource"] = new BuyRejectNotifyDataProvider(pageParams);
            Context["PrintName"] = GetPrintTitle();
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
        }

        private string GetPrintTitle()
              {
                  return "采购拒收通知";
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_BUY_REJECTIONNOTICE_SEARCH",
                PageTitle = "采购拒收通知"
            };
        }


        #region Button

        #region 自动生成采购订单
        /// <summary>
        /// 自动生成采购订单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenBuyOrderBill(GenBuyBillInput input)
        {
            // Also serves as the error result when the lock or the generation fails.
            var returnResult = new List<GenBillOutputPro>();

            // On timeout the method returns before the try block, so the finally that calls
            // Monitor.Exit never runs for a lock it does not hold, and no generation record is
            // written.
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                returnResult.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "获取锁失败，请重新选择后重试" });
                return returnResult;
            }
            try
            {
                // Keys depend on GenType: per source bill in bill mode, per chosen dimensions in
                // range mode.
                var loadDtoLookup = GetRejectNotifyLoadDtoIookup(input);

                var buyOrderBillInputList = new List<BuyOrderBillInput>();
                // Built per call, so only this method's load-to-detail mapping applies.
                var configProvider = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyRejectNotifyLoadDto, BuyOrderInputDetail>();
                });
                GenBuyOrderBillInput(input, loadDtoLookup, buyOrderBillInputList, configProvider);
                // An empty list means no group gave a bill; the message names at most three
                // selected bill codes.
                if (buyOrderBillInputList.Count <= 0)
                {
                    var msg = "单据编号：";
                    foreach (string num in input.Details.Select(p => p.BillCode).Take(3).ToList())
                    {
                        msg += "【" + num + "】，";
                    }
                    // Drops the trailing separator character left by the loop, so the list ends
                    // cleanly before the suffix.
                    msg = msg.Remove(msg.Length - 1);
                    if (input.Details.Count() > 3)
                    {
                        msg += "等";
                    }
                    returnResult.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = msg + "没有单据明细可生成采购订单，请重新选择后重试"
                    });
                    return returnResult;
                }
                var buyOrderBillAppService = IocInstance.Resolve<IBuyOrderBillAppService>("");
                buyOrderBillAppService.Bind(BillType.BUYORDER_VCHTYPE);
                // Saves every order input in one batch; MetaData carries one entry per bill, with
                // either a message or a bill code.
                var billOutput = buyOrderBillAppService.BatchGenerateSave(buyOrderBillInputList);
                var genBuyOrderBillResult = GetGenBuyOrderBillResult(billOutput.MetaData);
                // In bill mode, each selected source bill that produced no order input gets its
                // own failure entry after the batch results; range mode adds no such entries.
                if (input.GenType == 0)
                {
                    // Order inputs carry their source bill in FromBillNumberID, so this lookup
                    // shows which selected bills produced at least one order.
                    var buyOrderBillLookup = buyOrderBillInputList.ToLookup(a => a.FromBillNumberID);
                    foreach (var detail in input.Details.GroupBy(a => a.BillNumberID))
                    {
                        if (!buyOrderBillLookup.Contains(detail.Key))
                        {
                            genBuyOrderBillResult.Add(new GenBillOutputPro
                            {
                                Result = GenBillOutputStatus.Fail,
                                data =
                                    "单据编号【" + detail.FirstOrDefault().BillCode + "】没有数据可生成采购订单，请重新选择后重试"
                            });
                        }
                    }
                }
                return genBuyOrderBillResult;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the same message goes back to the caller as a
                // single failure.
                Log.Error(ex.Message);
                returnResult.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = ex.Message });
                return returnResult;
            }
            finally
            {
                try
                {
                    // Runs after success, failure or an exception, as long as the lock was taken.
                    if (input.Record)
                    {
                        var dto = input.ToHashObject(false,true);
                        dto["billtype"] = BillType.BUYORDER_VCHTYPE;
                        PublicAppService.SetGenPQBillRecord(dto);
                    }
                }
                finally
                {
                    // Nested in its own finally so a failure while writing the record still
                    // releases the lock.
                    Monitor.Exit(lockobj);
                }
            }
           
        }
        #endregion

        #region 批量作废草稿范围明细的单据
        /// <summary>
        /// 批量作废没有生成业务的草稿范围内的单据
        /// </summary>
        /// <param name="dtos">单据编号及类型集合</param>
        /// <returns></returns>
        [WebMethod]
        public BillOutput DeleteAll(List<BillTypeIdDto> dtos)
        {
            int billcount = 0;
            BillOutput resultinfo = new BillOutput();
            // Requests over the configured draft-delete limit are refused whole, before any
            // history or deletion work.
            if (dtos.Count > UserConfigSetting.DraftDelBillCount)
            {
                resultinfo.Result = false;
                resultinfo.Message =
                    string.Format(
                        "一次最多能删除" + UserConfigSetting.DraftDelBillCount + "张单据！");
                return resultinfo;
            }

            // Table-valued input for the stored procedure: one row per requested bill, IsIni
            // always 0.
            var dtbilltypeid = new DataTable();
            dtbilltypeid.Columns.Add("BillNumberId", Type.GetType("System.Int32"));
            dtbilltypeid.Columns.Add("BillType", Type.GetType("System.Int32"));
            dtbilltypeid.Columns.Add("IsIni", Type.GetType("System.Int32"));

            foreach (var dr in dtos)
            {
                DataRow newdr = dtbilltypeid.NewRow();
                newdr["BillNumberId"] = dr.BillNumberId;
                newdr["BillType"] = dr.BillType;
                newdr["IsIni"] = 0;
                dtbilltypeid.Rows.Add(newdr);
            }
          
            // One context carries the history inserts and the batch delete.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                BillDeleteService deleteService = new BillDeleteService();
                foreach (var item in dtos)
                {
                    // A history row is written for every requested bill before the delete,
                    // including bills the procedure later fails to delete.
                    deleteService.InsertHistoryBill(item.BillNumberId, item.BillType, "", 1, 0, SessionManager.EID, context);
                }
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@DelData", dtbilltypeid);
                param.Add("@OperateEID", SessionManager.EID);
                param.Add("@IP", PublicAppService.GetIP());
               
                // Each row returned stands for one bill that was deleted, so the row count is the
                // success count.
                DataTable dt = context.QueryDataTable("Web_BatchDelBill", param, null, null, CommandType.StoredProcedure);


                // For example, 5 requested and 3 rows back gives 5 total, 3 deleted and 2 failed
                // in the message.
                billcount = dt.Rows.Count;

                    if (billcount > 0)
                    {
                        //批量删除后置钩子
                        var hookList = new Dictionary<BillType, List<long>>();
                        // Groups deleted ids by bill type so each type's post-delete hook gets all
                        // its ids in one call.
                        foreach (DataRow dr in dt.Rows)
                        {
                            var billnumberId = Convert.ToInt32(dr["billnumberid"].ToString());
                            var billTypes = Convert.ToInt32(dr["billtype"].ToString()).ToBillType();
                            if (hookList.ContainsKey(billTypes))
                            {
                                hookList[billTypes].Add(billnumberId);
                        }
                            else
                            {
                                hookList.Add(billTypes, new List<long>(){ billnumberId });
                            }
                        }
                    // Hooks run only for bills the procedure reports as deleted.
                    deleteService.HandleCommitAfter(hookList);
                    resultinfo.Result = true;
                        resultinfo.Message =string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据,失败{2}张单据！", dtos.Count, billcount, dtos.Count - billcount);
                    }
                    else
                    {
                        // Result is false only when nothing was deleted; a partial success still
                        // reports true.
                        resultinfo.Result = false;
                    resultinfo.Message =string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据，失败{2}张单据！", dtos.Count, billcount, dtos.Count - billcount);
                    }
            }
            return resultinfo;

        }
        #endregion

        #endregion

        #region Data

        #region 跳转单据url
        /// <summary>
        /// 跳转单据Url
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Passes straight to the selector service, which maps a bill type to the page URL for
            // opening that bill.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion

        #endregion

        #region Function
        /// <summary>
        /// 获取生成采购订单Load的Dto
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private ILookup<string, BuyRejectNotifyLoadDto> GetRejectNotifyLoadDtoIookup(GenBuyBillInput input)
        {
            IEnumerable<BuyRejectNotifyLoadDto> dtos;
            using (var dbContext = CreateDbContext(""))
            {
                var param = new SqlDbParameters();
                param.Add("@OperatorId", SessionManager.EID);
                // Selected bill ids are passed as one comma-separated string; duplicates are
                // passed through unchanged.
                param.Add("@BillNumberIds", string.Join(",", input.Details.Select(s => s.BillNumberID)));
                dtos = dbContext.Query<BuyRejectNotifyLoadDto>("Web_Buy_RejectNotify_GenLoad", param, null, true, 1200,
                    CommandType.StoredProcedure);
            }
            // Bill mode: one group per source bill, bill type and currency, so each order comes
            // from a single source bill.
            if (input.GenType == 0)
            {
                // For example, bill 15, type 6, currency 1 gives key "15_6_1".
                return dtos.ToLookup(s => $"{s.BillNumberID}_{s.BillType}_{s.CID}");
            }
            var keys = GetGroupKey(input.GenScope);
            // Range mode: the key joins the chosen dimensions in the fixed order dealbid, bid,
            // kid, eid, did, whatever order GenScope lists them in, and CID is always last so
            // currencies are never mixed in one order.
            return dtos.ToLookup(s =>
            {
                var gKeys = new List<int>(keys.Length);
                     if (keys.Contains("dealbid"))
                    gKeys.Add(s.DealBID);
                if (keys.Contains("bid"))
                    gKeys.Add(s.BID);
                if (keys.Contains("kid"))
                    gKeys.Add(s.KID);
                if (keys.Contains("eid"))
                    gKeys.Add(s.EID);
                if (keys.Contains("did"))
                    gKeys.Add(s.DID);
                gKeys.Add(s.CID);
                // For example, GenScope "3,1" gives keys bid and eid; BID 12, EID 7, CID 1 gives
                // "12_7_1".
                return string.Join("_",
                     gKeys);
            });
        }
        /// <summary>
        /// 获取产生的键
        /// </summary>
        /// <param name="genScope"></param>
        /// <returns></returns>
        private string[] GetGroupKey(string genScope)
        {
            // Maps each comma-separated option code to a dimension name, keeping the input order.
            var keyOptions = genScope.Split(',');
            var key = new string[keyOptions.Length];

            foreach (string s in keyOptions)
            {
                var currKeyName = string.Empty;
                switch (s)
                {
                    case "0":
                        currKeyName = "dealbid";
                        break;
                    case "1":
                        currKeyName = "bid";
                        break;
                    case "2":
                        currKeyName = "kid";
                        break;
                    case "3":
                        currKeyName = "eid";

                        break;
                    // Any code other than 0–3, including an empty string, maps to "did".
                    default:
                        currKeyName = "did";

                        break;

                }
                // Writes at the first position where the code occurs, so a repeated code fills
                // only its first slot and leaves later slots unset.
                key[Array.IndexOf(keyOptions, s)] = currKeyName;
            }
            return key;
        }
        /// <summary>
        /// 获取采购订单的Dto
        /// </summary>
        /// <param name="input"></param>
        /// <param name="loadDtoLookup"></param>
        /// <param name="buyOrderBillInputList"></param>
        /// <param name="configProvider"></param>
        private void GenBuyOrderBillInput(GenBuyBillInput input, ILookup<string, BuyRejectNotifyLoadDto> loadDtoLookup, List<BuyOrderBillInput> buyOrderBillInputList, MapperConfiguration configProvider)
        {
            // A GridCount of zero means the configured per-bill maximum is used as the row limit.
            int grcout = input.GridCount;
            if (grcout == 0)
                grcout = UserConfigSetting.BillMaxCount;
            // Declared outside the loops and reset after each bill's details, so a location found
            // for one bill does not carry over to a later bill that skips the lookup.
            CargoStockDto defaultLocation = null;
            var keys = GetGroupKey(input.GenScope);
            IMapper _mapper = configProvider.CreateMapper();
            foreach (var pair in loadDtoLookup)
            {
                var buyBillKey = pair.Key;
                // Re-reads the group for the current key; it holds the same rows as pair.
                var sameKeyDataPiles = loadDtoLookup[buyBillKey];
                // Header values for every bill from this group come from the group's first row.
                var buyBillKeyValue = sameKeyDataPiles.FirstOrDefault();
                // Number of orders needed to split the group, e.g. 25 rows with a limit of 10
                // gives 3 orders of 10, 10 and 5 rows.
                var buyBillLoadCount = Math.Ceiling((decimal)sameKeyDataPiles.Count()/(decimal) grcout);
                for (int i = 0; i < buyBillLoadCount; i++)
                {
                    var tempBuyBillToAdd =  new BuyOrderBillInput();

                    #region 组织单据自定义

                    var buyUserDefineDataProvider = new QueryBillUserDefineDataProvider();
                    var buyUserDefineIndexQueryDto  = new QueryBillSelectorIndexDto
                    {
                        BillNumberId= buyBillKeyValue.OrderBillNumberID,
                        BillType=buyBillKeyValue.OrderBillType,
                        DId=buyBillKeyValue.DID,
                        EId=buyBillKeyValue.EID,
                        DealBId=buyBillKeyValue.DealBID
                    };
                    var buyUserDefineIndexOut = new UserDefineBillIndexDto();
                    // Custom header fields are read only when the row points to an originating
                    // order; otherwise the index stays empty.
                    if (buyUserDefineIndexQueryDto.BillNumberId>0)
                    {
                        buyUserDefineDataProvider.UserDefineIndexDataBind<UserDefineBillIndexDto>(buyUserDefineIndexQueryDto,buyUserDefineIndexOut);
                    }
                    tempBuyBillToAdd.UserDefineIndex = buyUserDefineIndexOut;
                    #endregion

                    var tempBuyBillDetailsToAdd = new List<BuyOrderInputDetail>();
                    tempBuyBillToAdd.DealBID = buyBillKeyValue.DealBID;
                    tempBuyBillToAdd.DealBName = buyBillKeyValue.DealFullName;

                    // Bill mode copies every header dimension from the source row.
                    if (input.GenType == 0)
                    {
                        #region 单据生成------>循环生成订单

                        tempBuyBillToAdd.BID = buyBillKeyValue.BID;
                        tempBuyBillToAdd.BFullName = buyBillKeyValue.BFullName;
                        tempBuyBillToAdd.EID = buyBillKeyValue.EID;
                        tempBuyBillToAdd.EFullName = buyBillKeyValue.EFullName;
                        tempBuyBillToAdd.DID = buyBillKeyValue.DID;
                        tempBuyBillToAdd.DFullName = buyBillKeyValue.DFullName;
                        tempBuyBillToAdd.KID = buyBillKeyValue.KID;
                        tempBuyBillToAdd.KFullName = buyBillKeyValue.KFullName;
                        #endregion
                    }
                    else
                    {
                        #region 范围生成------>最外层，只循环一次
                        // Range mode: a dimension comes from the row when it is a grouping key or
                        // the caller gave no value (zero or less); otherwise the caller's value
                        // overrides it, e.g. scope without bid and input BID 5 gives BID 5 on
                        // every order.
                        tempBuyBillToAdd.BID = keys.Contains("bid") || input.BID <= 0
                            ? buyBillKeyValue.BID
                            : input.BID;
                        tempBuyBillToAdd.BFullName = keys.Contains("bid") || input.BID <= 0
                            ? buyBillKeyValue.BFullName
                            : input.BFullName;
                        tempBuyBillToAdd.EID = keys.Contains("eid") || input.EID <= 0
                            ? buyBillKeyValue.EID
                            : input.EID;
                        tempBuyBillToAdd.EFullName = keys.Contains("eid") || input.EID <= 0
                            ? buyBillKeyValue.EFullName
                            : input.EFullName;
                        tempBuyBillToAdd.DID = keys.Contains("did") || input.DID <= 0
                            ? buyBillKeyValue.DID
                            : input.DID;
                        tempBuyBillToAdd.DFullName = keys.Contains("did") || input.DID <= 0
                            ? buyBillKeyValue.DFullName
                            : input.DFullName;
                        tempBuyBillToAdd.KID = keys.Contains("kid") || input.KID <= 0
                            ? buyBillKeyValue.KID
                            : input.KID;
                        tempBuyBillToAdd.KFullName = keys.Contains("kid") || input.KID <= 0
                            ? buyBillKeyValue.KFullName
                            : input.KFullName;

                        #endregion
                    }
                    // The default cargo location is looked up when the warehouse matches the
                    // caller's choice, or when multi-warehouse mode for purchase orders is not set
                    // to 1.
                    if (tempBuyBillToAdd.KID==input.KID || TelriDor.Web.Config.MulStockSetting.Setting.GetValue<int>(BillType.BUYORDER_VCHTYPE.ToString()) != 1)
                    {
                        defaultLocation = PublicAppService.GetDefaultCargo((int) tempBuyBillToAdd.KID);
                    }
                    tempBuyBillToAdd.ReachDate = buyBillKeyValue.HeaderReachDate;
                    tempBuyBillToAdd.Billtype = BillType.BUYORDER_VCHTYPE;
                    // -1 marks the header as a new, unsaved bill for the batch save.
                    tempBuyBillToAdd.BillNumberId = -1;
                    tempBuyBillToAdd.ImportType = -888;
                    tempBuyBillToAdd.PrePriceNum = buyBillKeyValue.PrePriceNum;
                    tempBuyBillToAdd.BillDate = DateTime.Now.FormatCN();
                    tempBuyBillToAdd.SID = TelriDor.Web.Config.UserInfoSetting.SID;
                    tempBuyBillToAdd.SFullName = TelriDor.Web.Config.UserInfoSetting.SFullName;
                    tempBuyBillToAdd.CID = buyBillKeyValue.CID;
                    tempBuyBillToAdd.Rate = buyBillKeyValue.Rate;
                    tempBuyBillToAdd.Maker = SessionManager.EID;
                    tempBuyBillToAdd.MakerName = SessionManager.UserName;
                    tempBuyBillToAdd.Discount = TelriDor.Web.Config.UserConfigSetting.ZekouValue;
                    tempBuyBillToAdd.Tax = TelriDor.Web.Config.UserConfigSetting.Alltaxrate;
                    // Links the order to the group's first source bill; AutoGenBuyOrderBill relies
                    // on this to find selected bills that produced nothing.
                    tempBuyBillToAdd.FromBillNumberID = buyBillKeyValue.BillNumberID;
                    tempBuyBillToAdd.FromBillType = (BillType) buyBillKeyValue.BillType;
                    tempBuyBillToAdd.Explain = buyBillKeyValue.Explain;
                    tempBuyBillToAdd.Comment = "";

                    int rowIndex = 0;
                    // Takes this bill's slice of the group, e.g. rows 10–19 when i is 1 and the
                    // limit is 10.
                    foreach (var dr in sameKeyDataPiles.Skip(i*grcout).Take(grcout))
                    {
                        var newdr = _mapper.Map<BuyOrderInputDetail>(dr);
                        // Keeps links to the source row, then clears ids so the row is saved as a
                        // new detail of the new order.
                        newdr.FromBillNumberID = dr.BillNumberID;
                        newdr.FromBillType = (BillType) dr.BillType;
                        newdr.FromBillID = dr.ID;
                        newdr.BillNumberID = 0;
                        newdr.BillType = BillType.BUYORDER_VCHTYPE;
                        newdr.ID = 0;
                        // Row numbering restarts at 0 on each generated bill.
                        newdr.ShowOrder = rowIndex;
                        newdr.__RowIndex = rowIndex;
                        // Unless multi-warehouse mode is 1, every detail takes the header
                        // warehouse.
                        if (TelriDor.Web.Config.MulStockSetting.Setting.GetValue<int>(BillType.BUYORDER_VCHTYPE.ToString()) != 1)
                        {
                            newdr.KID = (int)tempBuyBillToAdd.KID;
                            newdr.KFullName = tempBuyBillToAdd.KFullName;
                        }
                        // The source cargo position is replaced only when its warehouse differs
                        // from the detail's warehouse and a default location was found.
                        if (dr.CargoKID!=newdr.KID&&defaultLocation!=null)
                        {
                            newdr.CargoID = defaultLocation.CargoID;
                            newdr.CargofullName = defaultLocation.CargoFullName;
                        }
                        tempBuyBillDetailsToAdd.Add(newdr);
                        rowIndex++;
                    }
                    defaultLocation = null;
                    tempBuyBillToAdd.Details = tempBuyBillDetailsToAdd;

                    // Custom detail data is queried by originating order line ids; when there are
                    // none, Ids stays at its default.
                    var queryBillUserDefineDetailsDto = new QueryBillUserDefineDetailsDto();
                    queryBillUserDefineDetailsDto.BillNumberId = 0;
                    queryBillUserDefineDetailsDto.BillType = tempBuyBillToAdd.Billtype;
                    var ids = new List<int>();
                    if (tempBuyBillToAdd.Details.Count > 0)
                    {
                        foreach (var item in tempBuyBillToAdd.Details)
                        {
                            ids.Add(item.OrderBillID);
                        }
                    }
                    if (ids.Count > 0)
                    {
                        queryBillUserDefineDetailsDto.Ids = ids;
                    }
                    var findlist = buyUserDefineDataProvider.GetDetailsData(queryBillUserDefineDetailsDto);
                    if (findlist != null && findlist.Count > 0)
                    {
                        #region 审核选中的行
                        var insertList = new List<UserDefineBillDetailDto>();
                        foreach (var bill in tempBuyBillToAdd.Details)
                        {
                            // Matches a custom row on both originating bill id and line id, and
                            // gives it the new row index so it stays aligned with the generated
                            // detail.
                            var blist = findlist.FirstOrDefault(a => a.BillNumberId == bill.OrderBillNumberID && a.Id == bill.OrderBillID);
                            if (blist!=null)
                            {
                                var userDefineDetail = mapper.Map<UserDefineBillDetailDto>(blist);
                                userDefineDetail.__RowIndex = bill.__RowIndex;
                                insertList.Add(userDefineDetail);
                            }
                        }
                        tempBuyBillToAdd.UserDefineDetail = insertList;
                        #endregion
                    }
                    // One input per slice, so a group can add several orders.
                    buyOrderBillInputList.Add(tempBuyBillToAdd);
                }
                
            }

        }
        /// <summary>
        /// 生成采购订单批量返回的结果
        /// </summary>
        /// <param name="metaData"></param>
        /// <returns></returns>
        private List<GenBillOutputPro> GetGenBuyOrderBillResult(Object metaData)
        {
            var billOutPutList = new List<GenBillOutputPro>();
            // The metadata is expected to be a list of BatchGenerateMetaData; each entry becomes
            // one result.
            foreach (BatchGenerateMetaData meta in metaData as List<BatchGenerateMetaData>)
            {
                var tempOut = new GenBillOutputPro();
                // Any non-blank message marks that bill as failed and is passed to the caller
                // as-is.
                if (!string.IsNullOrWhiteSpace(meta.Message))
                {
                    tempOut.Result = GenBillOutputStatus.Fail;
                    tempOut.data = meta.Message;
                    billOutPutList.Add(tempOut);
                }
                else
                {
                    // Success results carry the generated bill code in the message text.
                    tempOut.IsOk = true;
                    tempOut.data = "生成的采购订单单据编号为:【" + meta.BillCode + "】";
                    tempOut.Result = GenBillOutputStatus.Success;

                    billOutPutList.Add(tempOut);
                }
            }
            return billOutPutList;
        }
        #endregion
    }

}
