/*
 * Handles the estimated-profit bill for self-made goods: saving and loading it, reverse-auditing
 * it, building new drafts, and turning audited bills into sale orders or price quotes. A bill has
 * one header and four child grids: products, materials (Details), procedure flows and fees. The
 * grids are linked to their product by RelativeProductRowID. Save runs PrepareData, the validator,
 * the domain save, the custom columns, the attachments and the code seed, all inside one
 * transaction. The loaders (LoadBill, LoadOrderBill, LoadPlanBill, LoadBillByBom) fill the grids,
 * bind user-defined columns and then ask MultGoodsStocksQTYAndVirtualStockQty for stock
 * quantities. Drafts built from orders or BOMs pass through CalcProductCostPrice, which turns
 * material and procedure costs into per-product cost, profit and profit rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Repository.Entitys;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Repository.Entitys.SelfMade;
using TelriDor.Repository.Entitys.SelfMade.SelfMadeProfit;
using TelriDor.Web;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.BasicConfigModules.Application;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Sale.SaleOrder.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeProfit;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit
{
	
	// 生产预估毛利Implementation
	[IocServiceNamed("SELFMADEPROFIT")]
	public class SelfMadeProfitAppService : BillBaseAppProvider, ISelfMadeProfitAppService
	{
        /// <summary>
        /// Connection factory used by Save, LoadBill, LoadOrderBill and LoadPlanBill. It is copied
        /// from Configuration in the constructor, and billAppUtils is built from it there too.
        /// Several other methods resolve their own factory from IocManager instead.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }
        /// <summary>
        /// Domain service that does the actual persistence for Save, ReverseAudit, LoadOrderBill
        /// and LoadPlanBill. This class wraps each of those calls in a transaction or a validation
        /// step.
        /// </summary>
        protected readonly ISelfMadeProfitDomainService domainService;
         /// <summary>
         /// Price-quote bill service. GenerateAskResponsePriceBill hands it the quote headers it
         /// has built, and it creates the quotes in one batch.
         /// </summary>
         protected IPriceResponseBillAppService _priceResponseBillAppService { get; set; }
        /// <summary>
        /// Sale order bill service. GenerateSaleOrderBill hands it the grouped order inputs, and it
        /// creates the orders in one batch.
        /// </summary>
        protected ISaleOrderBillAppService _saleOrderBillAppService { get; set; }
		
		/// <summary>
		/// Shared bill helpers: default stype, bill code manager, user-define manager, attachment
		/// saving and maker lookup. Built in the constructor from Logger, defineManager, dbFactory
		/// and session.
		/// </summary>
		protected BillAppUtils billAppUtils;
		/// <summary>
		/// Held as a field, but this class never assigns or reads it.
		/// </summary>
		protected IDogsAppService dogService;
        /// <summary>
        /// Public bill service. It supplies new-bill defaults, cargo and stock queries, profit cost
        /// prices, user-define column configuration and row remark formatting.
        /// </summary>
        protected BillPublicService.Common.IPublicAppService appService;
        /// <summary>
        /// Object mapper. It turns the save DTO into the entity and a new-bill base into the load
        /// DTO.
        /// </summary>
        private readonly IGalbeniaObjectMapper mapper;


        /// <summary>
        /// The price-response and sale-order services are read from IocManager rather than from the
        /// matching constructor arguments. dbFactory must be assigned before billAppUtils is built,
        /// because billAppUtils receives it.
        /// </summary>
        public SelfMadeProfitAppService(IBillAppConfiguration configuration,
            ICacheDefineManager defineManager,
               ISelfMadeProfitDomainService domainService, 
               IGalbeniaObjectMapper objectMapper,   
               IPriceResponseBillAppService PriceResponseBillBillAppService,
            ISaleOrderBillAppService SaleOrderBillAppService
               ) : base(configuration)
        {
             // Copied first so that the BillAppUtils created two lines below is handed a non-null
             // factory.
             this.dbFactory = this.Configuration.DBFactory;
             this.domainService = domainService;
            // Logger and session come from the base provider, so this step relies on
            // base(configuration) having already run.
            billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
            appService = IocManager.Resolve<BillPublicService.Common.IPublicAppService>();
            _priceResponseBillAppService = IocManager.Resolve<IPriceResponseBillAppService>();
            _saleOrderBillAppService = IocManager.Resolve<ISaleOrderBillAppService>();
            mapper = objectMapper;
        }



        #region 保存


        /// <summary>
        /// Fills in the derived header fields and the child links on the save DTO before it is
        /// mapped to an entity. Header totals are plain sums over the product rows. For example,
        /// products with Qty 2 and 3 and TaxTotal 100 and 50 give TotalQty 5 and TotalMoney 150.
        /// Every child row gets the header SID. Fee and procedure rows also get the PID of the
        /// product whose RelativeProductRowID matches theirs.
        /// </summary>
        private void PrepareData(SelfMadeProfitBillIndex_SaveDto input)
        {
            //计算单据总数量,单据总金额,单据含税总金额
            input.TotalQty = input.Products.Sum(a => a.Qty);
            // The other header totals are also plain sums: CostTotal sums product CostTotal,
            // TotalMoney sums TaxTotal, and NTotalMoney sums NTaxTotal.
            input.CostTotal = input.Products.Sum(a => a.CostTotal);
            input.TotalMoney = input.Products.Sum(a => a.TaxTotal);
            input.NTotalMoney = input.Products.Sum(a => a.NTaxTotal);
            // Header Profit is the sum of the per-product Profit already worked out by
            // CalcProductCostPrice or the client. It is not recomputed from the totals.
            input.Profit = input.Products.Sum(a =>a.Profit);
            // Fills MakerName for new bills only. This runs before the comment is built, although
            // the comment does not use MakerName.
            DealChecke(input);

            // The generated summary takes the first product's FullName and the employee's
            // EFullName. So this line reads Products[0], and the list must hold at least one row
            // here.
            input.Comment = AutoCreateComment(input.Comment, input.Products[0].FullName, input.EFullName);

            //更新第三方用户
            if (!UserConfigSetting.UsedThirdPartyPay)
            {
                // Without third-party pay the settlement unit BID is forced to equal the dealing
                // unit DealBID, overwriting whatever the client sent.
                input.BID = input.DealBID;
            }
            //SID传入头表到子表
            if (input.Products != null)
                foreach (var item in input.Products)
                {
                    // Child rows always take the header SID. A different SID sent on a row is
                    // overwritten.
                    item.SID = input.SID;
                }
            //SID传入头表到子表
            if (input.Details != null)
                foreach (var item in input.Details)
                {
                    item.SID = input.SID;
                }
            //SID传入头表到子表
            if (input.Fees != null)
                foreach (var item in input.Fees)
                {
                    // Fee rows take the header SID, just like products and materials.
                    item.SID = input.SID;
                    // The fee row is tied to its product through RelativeProductRowID, the same
                    // key that links every grid to its product row.
                    var prod = input.Products.Find(t => t.RelativeProductRowID == item.RelativeProductRowID);
                    if (prod != null)
                    {
                        // PID is copied only when a product matches. If no product has the same
                        // RelativeProductRowID, the fee keeps the PID it arrived with.
                        item.PID = prod.PID;
                    }
                }
            // Procedure rows are handled like fees: they take the header SID and the PID of the
            // product row that shares their RelativeProductRowID.
            if (input.ProcedureFlows != null)
                foreach (var item in input.ProcedureFlows)
                {
                    item.SID = input.SID;
                    var prod = input.Products.Find(t => t.RelativeProductRowID == item.RelativeProductRowID);
                    if (prod != null)
                    {
                        item.PID = prod.PID;
                    }
                }
        }



        /// <summary>
        /// Picks the bill comment. A non-empty user comment is returned unchanged. An empty one
        /// becomes a generated summary that names the product and employee, but only if the
        /// AutoCreateResume setting is on. Otherwise the result is an empty string. For example, an
        /// empty comment with the setting on gives the summary text with the two names inside the
        /// brackets and after the colon.
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string efullname)
        {
            // The generated text is only used when the user left the comment blank. A typed
            // comment always wins, whatever the setting says.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("生产预估毛利【{0}】:{1}",
                    fullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            // Reached only when the comment is empty and auto-resume is off, so null input comes
            // back as an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Sets MakerName only when BillNumberID is 0 or negative, that is, for bills that do not
        /// exist yet. FetchCheckeId returns the name through a ref argument for the Maker id. Saved
        /// bills keep the MakerName they already carry.
        /// </summary>
        private void DealChecke(SelfMadeProfitBillIndex_SaveDto input)
        {
            if (input.BillNumberID <= 0)
            {
                string MakerName = string.Empty;
                this.billAppUtils.FetchCheckeId(input.Maker,ref MakerName);
                input.MakerName = MakerName;
            }
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(SelfMadeProfitBillIndex_SaveDto input)
        {
            // A null input is answered with a failed result rather than an exception. PrepareData
            // would throw on it.
            if (input == null)
            {
                return BillResultOutput.Failed("数据不能为空");
            }
            // Must run before mapping, so that the totals, SIDs and PIDs it fills in reach the
            // entity.
            PrepareData(input);
            Bill_SelfMadeProfitIndex_Entity inData = this.mapper.Map<Bill_SelfMadeProfitIndex_Entity>(input);
            using (IDbContext db = this.dbFactory.Create())
            {
                // Validation, the domain save, custom columns, attachments and the code seed all
                // share this one transaction, so a failure in any of them rolls back all of them.
                db.BeginTransaction();
                try
                {
                    // The validator runs against the open transaction, so it sees the database as
                    // it was before this save.
                    SelfMadeProfitSaveValidator saveValidator = new SelfMadeProfitSaveValidator(db, input);
                    saveValidator.Execute();
                    var domainData = new DomainEntityContext<Bill_SelfMadeProfitIndex_Entity>(db, inData, this.session.UserId);
                    // Returns the result that carries the new or existing BillNumberid. Every
                    // later step in this method keys its rows on that id.
                    var handleResult = this.domainService.Save(domainData);
                    // Stores the header and detail custom columns from the mapped entity under the
                    // bill number that was just saved.
                    billAppUtils.BillUserDefineManager.CustomColumnsSave(handleResult.BillNumberid, inData.BillType, inData.UserDefineIndex, inData.UserDefineDetail, db);
                    var fileData = new SaveAnnexEntity();
                    fileData.BillType = input.BillType.ToInt();
                    fileData.BillNumberID = handleResult.BillNumberid;
                    // Builds one attachment record for each row of the four grids, keyed by grid
                    // name and row index, and then adds one header record with ShowOrder -1. The
                    // -1 keeps the header record apart from the rows, whose indexes start at 0.
                    fileData.FileList = input.Products.Select(a => new BillDetailFileInfoEntity
                    {
                        BillNumberId = handleResult.BillNumberid,
                        BillType = input.BillType,
                        DetailGrid = a.DetailGrid,
                        BillGuid = a.FileIDList,
                        ShowOrder = a.__RowIndex
                    }).Union(input.Details.Select(a => new BillDetailFileInfoEntity
                    {
                        BillNumberId = handleResult.BillNumberid,
                        BillType = input.BillType,
                        DetailGrid = a.DetailGrid,
                        BillGuid = a.FileIDList,
                        ShowOrder = a.__RowIndex
                    })).Union(input.ProcedureFlows.Select(a => new BillDetailFileInfoEntity
                    {
                        BillNumberId = handleResult.BillNumberid,
                        BillType = input.BillType,
                        DetailGrid = a.DetailGrid,
                        BillGuid = a.FileIDList,
                        ShowOrder = a.__RowIndex
                    })).Union(input.Fees.Select(a => new BillDetailFileInfoEntity
                    {
                        BillNumberId = handleResult.BillNumberid,
                        BillType = input.BillType,
                        DetailGrid = a.DetailGrid,
                        BillGuid = a.FileIDList,
                        ShowOrder = a.__RowIndex
                    })).Union(new List<BillDetailFileInfoEntity> {
                        new BillDetailFileInfoEntity
                        {
                             // The header-level attachment entry uses input.FileIDList and has no
                             // DetailGrid.
                             BillNumberId = handleResult.BillNumberid,
                             BillType     = input.BillType,
                             BillGuid     = input.FileIDList,
                             ShowOrder    = -1
                        }
                    }).ToList();
                    // Attachments are saved through the same db context, so a rollback also
                    // discards them.
                    billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, fileData));
                    // The serial-number seed is written at save time only when BillCodeCreateTime
                    // is 0 or 2. Any other value skips this step.
                    if (Array.IndexOf(new int[] { 0, 2 }, this.userConfig.BillCodeCreateTime) >= 0)
                    {//单据保存时产生流水号
                        var saveSeedData = new SaveSeedEntity(db);
                        saveSeedData.BillCode = input.BillCode;
                        saveSeedData.BillDate = input.BillDate;
                        saveSeedData.BillNumberID = handleResult.BillNumberid;
                        saveSeedData.BillType = input.BillType;
                        // Writes the seed for the code sent with the bill, so that the next
                        // generated code moves past it.
                        billAppUtils.BillCodeManager.SaveSeed(saveSeedData);
                    }
                    // Commit runs before the null check below, so by the time a failure message is
                    // returned for a null result, the transaction has already been committed.
                    db.Commit();
                    if(handleResult!=null)
                    return new BillResultOutput(handleResult);
                    Logger.Error("单据保存失败，handleResult IS NULL ");
                    return BillResultOutput.Failed("单据保存失败！");
                }
                catch (BillHandleResultException ex)
                {
                    // Both catch blocks roll back and then rethrow. The caller sees the exception,
                    // and no partial save remains.
                    db.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw ex;
                }
            }
        }


        #endregion

        #region LoadBill

        /// <summary>
        /// Rebuilds a saved bill from four stored procedures: the header first, then products,
        /// materials, procedure flows and fees, each by billNumberID. It then binds user-defined
        /// columns for the header and for each grid. Products also get their book stock quantity
        /// (AccountQty). A missing header raises MessageException before any grid is read.
        /// </summary>
        public SelfMadeProfitBillIndex_LoadBillDto LoadBill(long billNumberID, BillType billtype)
        {

            using (IDbContext db = this.dbFactory.Create())
            {
                SqlDbParameters inParams = new SqlDbParameters();
                inParams.Add("@billNumberID", billNumberID);
                //初始化
                SelfMadeProfitBillIndex_LoadBillDto result = db.Query<SelfMadeProfitBillIndex_LoadBillDto>("[Web_Stat_SelfMadeProfitIndexQuery]", new { billNumberID = billNumberID, billtype = billtype }, null, true, null, System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (result == null)
                {
                    // Thrown to stop the load when no header row exists, so the grid queries never
                    // run for an unknown bill.
                    throw new MessageException("单据不存在");
                }
                //产品，物料，呈现流转只区分ProcedureType和ParProdcutRow_ID，做批量查询后绑定数据
                var lstProducts = db.Query<SelfMadeProfitBillProduct_LoadBillDto>("[Web_Stat_SelfMadeProfitProductQuery]", new { billNumberID = billNumberID }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                result.Products = lstProducts;

                // Materials are read into Details. The later code gives them InOrOut 1 and binds
                // them with the Bill_SelfMadeProfitBill_UserDefine columns.
                var lstDetails = db.Query<SelfMadeProfitBillDetail_LoadBillDto>("[Web_Stat_SelfMadeProfitDetailQuery]", new { billNumberID = billNumberID }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                result.Details = lstDetails;

                var lstProcedureFlows = db.Query<SelfMadeProfitBillProcedureFlow_LoadBillDto>("[Web_Stat_SelfMadeProfitProcedureQuery]", new { billNumberID = billNumberID }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                result.ProcedureFlows = lstProcedureFlows;

                var lstFees = db.Query<SelfMadeProfitBillFee_LoadBillDto>("[Web_Stat_SelfMadeProfitFeeQuery]", new { billNumberID = billNumberID }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                result.Fees = lstFees;


                // The provider first binds header custom fields, using the header's unit,
                // department, employee and stock ids. Then it reads each grid's user-define rows.
                var provider = new QueryBillUserDefineDataProvider();
               
                
                provider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                {
                    BId = result.BID,
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType,
                    DealBId = result.DealBID,
                    DId = result.DID,
                    EId = result.EID,
                    KId = result.KID,
                }, result);

                
                // The same bill key is queried four times. The first query uses the provider's
                // default table and serves products. The other three name the material,
                // procedure-flow and fee user-define tables.
                var itemIndex = new QueryBillUserDefineDetailsDto() { BillNumberId = result.BillNumberID, BillType = result.BillType };
                var getDetails = provider.GetDetailsData(itemIndex);
                IList<BillUserDefineEntity> getDetails1 = provider.GetDetailsData(itemIndex, "Bill_SelfMadeProfitBill_UserDefine");
                IList<BillUserDefineEntity> getDetails2 = provider.GetDetailsData(itemIndex, "Bill_SelfMadeProfitBill_ProcedureFlow_UserDefine");
                IList<BillUserDefineEntity> getDetails3 = provider.GetDetailsData(itemIndex, "Bill_SelfMadeProfitBill_Fee_UserDefine");
                 // Stock lookup and custom-column binding for products run only when there is at
                 // least one product row.
                 if (result.Products.Count > 0)
                {
                    // Returns a map from row ID to stock data.
                    // MultGoodsStocksQTYAndVirtualStockQty may overwrite a zero product ID with
                    // the row's position, so the lookup below uses the updated IDs.
                    var product_stockData = this.MultGoodsStocksQTYAndVirtualStockQty(result);
                    result.Products.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        provider.SetUserDefineDetailsDataBinder(getDetails, item,0);
                        PtypeStockDto stockData;
                        // Products with no stock row keep whatever AccountQty the query returned.
                        if(product_stockData.TryGetValue(item.ID,out stockData))
                        {
                            item.AccountQty = stockData.AccountQTY;
                        }
                    });
                }

                // Materials are marked InOrOut 1 and bound with binder index 1 from the material
                // user-define table.
                if (result.Details.Count > 0)
                {
                    result.Details.ForEach(item =>
                    {
                        item.InOrOut = 1;
                        provider.SetUserDefineDetailsDataBinder(getDetails1, item, 1);
                    });
                }

                if (result.ProcedureFlows.Count > 0)
                {
                    // Procedure rows are marked InOrOut 2 and bound with index 2 from the
                    // procedure-flow user-define table.
                    result.ProcedureFlows.ForEach(item =>
                    {
                        item.InOrOut = 2;
                        provider.SetUserDefineDetailsDataBinder(getDetails2, item, 2);
                    });
                }

                if (result.Fees.Count > 0)
                {
                    // Fee rows are also marked InOrOut 2, but they are bound with index 3 from the
                    // fee user-define table.
                    result.Fees.ForEach(item =>
                    {
                        item.InOrOut = 2;
                        provider.SetUserDefineDetailsDataBinder(getDetails3, item, 3);
                    });
                }
                return result;
            }
        }

        #endregion


        #region 生成预估毛利


        #region get LoadDto

        /// <summary>
        /// Builds an empty draft for a new bill. Only BillNumberID and BillType are copied from the
        /// request. Everything else (maker, date, store, grid type, tax, discount, code) is filled
        /// by InitLoadBillDto with isGen false.
        /// </summary>
        public SelfMadeProfitBillIndex_LoadBillDto NewBill(LoadBillBaseDto obj)
        {
            billAppUtils.GetDefaultStype();
            var newDto = new SelfMadeProfitBillIndex_LoadBillDto
            {
                BillNumberID = obj.BillNumberID,
                BillType = obj.BillType.ToBillType()
            };
            InitLoadBillDto(newDto, false);
            return newDto;
        }

        /// <summary>
        /// Fills a new draft with the session maker, today's date, the default SID and the
        /// grid-type settings, then asks the bill code manager for a code. The code request is
        /// given the default employee and department when the user may not edit employees and is
        /// not an admin. When isGen is true, the draft's own employee and department are used
        /// instead.
        /// </summary>
        private void InitLoadBillDto(SelfMadeProfitBillIndex_LoadBillDto newDto, bool isGen = false)
        {
            
            var makerName = session.UserName();
            newDto.Maker = session.UserId;
            newDto.MakerName = makerName;
            // The date is formatted before it is copied into generateCodeData, so the bill code is
            // generated for today's date.
            newDto.BillDate = DateTime.Now.FormatCN();

            var stype = billAppUtils.GetDefaultStype();
            newDto.SID = stype.SID;
            newDto.SFullName = stype.SFullname;

            var generateCodeData = new GetBillCodeEntity
            {
                BillType = newDto.BillType,
                BillNumberID = newDto.BillNumberID,
                BillDate = newDto.BillDate,
                SID = newDto.SID,
                DealBFullName = newDto.DealBFullName,
                KFullName = newDto.KFullName
            };
            // Users who may not pick another employee and are not admins get their own name,
            // department and EID in the code request. Codes that include employee or department
            // parts then match that user.
            if (!userConfig.BillEditEmployee && !session.IsAdmin())
            {
                generateCodeData.EFullName = makerName;
                generateCodeData.DFullName = UserInfoSetting.DepartmentName;
                generateCodeData.EID = SessionManager.EID;
                generateCodeData.DID = UserInfoSetting.DID;
            }
            //因为客户端保存后可以继续录入下一单，但依然使用上次保存的人员，所以得保留。基础数据还是使用默认的
            if (isGen)
            {
                generateCodeData.EFullName = newDto.EFullName;
                generateCodeData.DFullName = newDto.DFullName ;
                generateCodeData.EID =  newDto.EID;
                generateCodeData.DID =  newDto.DID;
            }
            generateCodeData.Maker = newDto.Maker;
            generateCodeData.MakerName = makerName;
            // A GridType setting of 0 or less falls back to 1. The branches below then pick tax
            // and discount defaults. Type 1 takes the global tax rate with discount 1. Type 2
            // takes tax 0 with the configured discount. Type 3 takes tax 0 with discount 1. Any
            // other type takes both configured values.
            newDto.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 1;
            if (newDto.GridType == 1) //表头折扣
            {
                newDto.Tax = UserConfigSetting.Alltaxrate;
                newDto.Discount = 1.0M;
            }
            else if (newDto.GridType == 2) //行折扣
            {
                newDto.Tax = 0.0M;
                newDto.Discount = UserConfigSetting.ZekouValue;
            }
            else if (newDto.GridType == 3) //行折扣 表头折扣
            {
                newDto.Tax = 0.0M;
                newDto.Discount = 1.0M;
            }
            else //混合折扣
            {
                newDto.Tax = UserConfigSetting.Alltaxrate;
                newDto.Discount = UserConfigSetting.ZekouValue;
            }
            // The code is requested last, once the date, SID and employee fields it depends on
            // have been set.
            newDto.BillCode = billAppUtils.BillCodeManager.GetBillCode(generateCodeData);
            // New bills always start as drafts.
            newDto.Draft = true;
        }
        #endregion

        #region 审核反审
        /// <summary>
        /// Writes one bill operation log entry carrying the entity's keys, the operation type and
        /// the session EID. The draft flag is always sent as true, whatever the entity's state.
        /// </summary>
        private void writeBillLogs(BillOperationLog.BillOperationType type, Bill_SelfMadeProfitIndex_Entity entity)
        {
            var arg = new Galbenia.Web.Script.HashObject
            {
                {"billnumberid",entity.BillNumberID },
                {"billtype",entity.BillType },
                { "billcode",entity.BillCode} ,
                { "billdate",entity.BillDate},
                { "kid", entity.KID},
                { "dealbid", entity.DealBID},
                { "bid", entity.BID},
                { "eid", entity.EID},
                { "did", entity.DID},
                { "operationtype", type},
                { "operateeid",SessionManager.EID},
                { "draft", true},
                {"ip",TelriDor.Web.Core.BusinessLog.BillOperationLogHandler.GetIP() }
            };

            // Uses the log writer's own path. Nothing here sends the entry through the db context
            // that the caller has open.
            LogWrite.BillOperation(arg);
        }

        /// <summary>
        /// 反审核
        /// </summary>
        public ResultOutput ReverseAudit(long billnumberId, int EID, BillType billType)
        {
            // A blank result is built up front so that the early-exit and catch paths can fill and
            // return it.
            ResultOutput result = new ResultOutput();
            using (IDbContext db = this.Configuration.DBFactory.Create())
            {
                // Loads the header by both bill number and bill type, so a matching number saved
                // under another bill type is not picked up.
                var entity = db.Queryable<Bill_SelfMadeProfitIndex_Entity>().First(a => a.BillNumberID == billnumberId && a.BillType == billType.ToInt());
                // A bill whose IfAudit is 0 is refused with the FAILURE code. No transaction is
                // opened and no log is written.
                if (entity.IfAudit == 0)
                {
                    result.Code = "FAILURE";
                    result.Msg = "单据编号【" + entity.BillCode + "】状态为未审核，无需反审核";
                    return result;
                }
                try
                {
                    // Checks that the tenant account is active before the transaction starts. A
                    // failure here lands in one of the catch blocks below, which also roll back.
                    new CommonDomainValidator(db).CheckAccountActived(session.TenantId);
                    db.BeginTransaction();
                    // The log entry is written before the domain call, so it is written even when
                    // the reverse audit then fails.
                    writeBillLogs(BillOperationLog.BillOperationType.ReverseAudit, entity);
                    var handleResult = this.domainService.ReverseAudit(db, billnumberId, billType, entity.BillCode, EID);
                    // An error result from the domain service is returned to the caller after a
                    // rollback, and no exception is thrown for it.
                    if (handleResult.IsError())
                    {
                        db.Rollback();
                        return handleResult;
                    }
                    db.Commit();
                    return handleResult;
                }
                catch (BillHandleResultException ex)
                {
                    db.Rollback();
                    string message = "";
                    // Uses the message from the attached handle result when there is one, and
                    // otherwise the exception text.
                    if (ex.HandleResult != null)
                    {
                        message = ex.HandleResult.Message;
                    }
                    else
                    {
                        message = ex.Message;
                    }
                    result.Error(message);
                    return result;
                }
                catch (Exception ex)
                {
                    // Unexpected errors are logged with the full exception text. That same text
                    // goes back in the result, so the caller gets an error result rather than an
                    // exception.
                    string message = $"单据【{entity.BillCode}】反审核失败,失败原因：{ex}";
                    Logger.Error(message);
                    db.Rollback();
                    result.Error(message);
                    return result;
                }
            }
        }
        #endregion


        #region 生产预估毛利逆向到销售订单、报价单

        /// <summary>
        /// 生产预估毛利检查可生成销售订单、报价单
        /// </summary>
        /// <param name="ToBillType">目标单据类型</param>
        /// <param name="billnumberID">单据号</param>
        /// <returns></returns>
        public ResultOutput CheckGenSelfMadeProfit(long billnumberID, int ToBillType)
        {
            // Checks whether a bill can feed a sale order or a price quote. On success ResultData
            // holds the IDs of its product rows. ToBillType only changes the billName used in the
            // exception message.
            ResultOutput result = new ResultOutput();
            var billName = "销售订单";
            if (ToBillType == (int)BillType.PRICERESPONSE_VCHTYPE)
                billName = "报价单";

            try
            {
                using (var db = this.IocManager.Resolve<IDbContextFactory>().Create())
                {
                    // A missing header, or one with BillNumberID 0 or below, is reported as
                    // "source data not found".
                    var data = db.Queryable<Bill_SelfMadeProfitIndex>().First(a => a.BillNumberID == billnumberID);
                    if (data == null || data.BillNumberID <= 0)
                    {
                        result.Error(App_Lang.Applocation_Bill_Generate_SourceData_NotFound);
                        return result;
                    }
                    // Generation is allowed only when IfAudit is 1 or 4. Any other value is
                    // reported as not audited.
                    if (data.IfAudit != 1 && data.IfAudit != 4)
                    {
                        result.Error(App_Lang.Applocation_Bill_Generate_SourceData_NotAudit);
                        return result;
                    }
                    // The inner join with the product table keeps only product rows whose PID
                    // exists there. If no row qualifies, the bill is reported as having nothing to
                    // generate.
                    var products = db.Queryable<Bill_SelfMadeProfitBill_Product>().InnerJoin<PtypeEntity>((a, b) => a.PID == b.PID).Where((a, b) => a.BillNumberId == billnumberID).ToList();
                    if (products.Count() <= 0)
                    {
                        result.Error(string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, data.BillCode));
                        return result;
                    }

                    // The Select is deferred, so the IDs are enumerated from the already loaded
                    // product list whenever the caller reads ResultData.
                    result.ResultData = products.Select(a => a.ID);
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Logger.Error returns an id that is appended to the message when it is non-empty,
                // so the user can quote it.
                var id = Logger.Error("单据生成异常", ex);
                result.Error("生产预估毛利生成" + billName + "失败！" + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty));
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Looks up the single cargo for a product in a stock, in the context of a sale order, with
        /// a discount stock id of 0. Returns 0 when the public service finds no cargo. For example,
        /// pid 10 and kid 2 with no cargo give 0.
        /// </summary>
        public int GetCargoID(int pid, int kid)
        {
            int CargoID = 0;
            int discountStockID = 0;
            var cargoData = appService.GetGoodsOnlyCargo(pid, kid, discountStockID, BillType.SALEORDER_VCHTYPE);
            if (cargoData != null)
            {
                CargoID = cargoData.CargoID;
            }
            else
            {
                CargoID = 0;
            }
            return CargoID;
        }

        /// <summary>
        /// Returns the product-to-unit user code id only when exactly one row of
        /// Bas_PType_PBUsercode matches the pid and bid. No match, or two or more matches, gives 0.
        /// For example, one match with _ID 77 gives 77, and two matches give 0. Each call opens its
        /// own connection.
        /// </summary>
        public int GetPBUserCodeID(int bid, int pid)
        {
            int pbusercodeid = 0;
            using (var db = this.IocManager.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters inParams = new SqlDbParameters();
                inParams.Add("@bid", bid);
                inParams.Add("@pid", pid);
                string sql = @"
                IF EXISTS(
                    SELECT PID
                    FROM    Bas_PType_PBUsercode
                    WHERE PID=@pid AND BID=@bid
					GROUP BY PID,BID
                    HAVING COUNT(*)=1
                )
                BEGIN
                    SELECT _ID pbusercodeid
                    FROM    Bas_PType_PBUsercode
                    WHERE PID=@pid AND BID=@bid
                END
                ELSE
                BEGIN
                    SELECT 0 pbusercodeid
                END";
                // The SQL always returns exactly one row, either the single _ID or 0, so reading
                // the first row is enough.
                pbusercodeid = db.SelectFirstRow(sql,inParams).GetValue<int>("pbusercodeid");
            }
            return pbusercodeid;
        }

        /// <summary>
        /// Returns 0 when an active audit flow (not stopped, not historical) covers the bill type
        /// for the given department, and 4 when none does. A flow covers the department when it
        /// applies to every department, or when one of its departments is an ancestor-or-self of
        /// the given leaf department. The generators store the result as the new bill's IfAudit.
        /// </summary>
        public int IsExistsAuditFlow(int billType, int did)
        {
            int ifAudit = 0;
            using (var db = this.IocManager.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters inParams = new SqlDbParameters();
                inParams.Add("@BillType", billType);
                inParams.Add("@DID", did);
                // The LIKE on typeid matches d1 against each department linked to the flow and
                // everything under it. d1.sonnum = 0 limits the match to a leaf department with
                // the given DID.
                string sql = @"
                IF EXISTS(
                SELECT a.[AuditingID]	FROM Sys_Auditing a
                inner join Sys_AuditingDepartment ad on a.AuditingID=ad.AuditingID
                inner join Bas_Department d on ad.DID=d.DID
                inner join Bas_Department d1 on d1.typeid like d.typeid+'%'
                WHERE IsStop=0 AND IsHistory=0 AND  a.IsApplyDepart=0 AND a.BillType=@BillType  AND  d1.sonnum=0 AND D1.DID=@DID
                UNION
                SELECT a.[AuditingID]	FROM [Sys_Auditing] a
                WHERE a.IsApplyDepart=1 AND a.BillType=@BillType AND  IsStop=0 AND IsHistory=0
                )
                BEGIN
                   SELECT 0 ifaudit 
                END
                ELSE
                BEGIN
                   SELECT 4 ifaudit
                END";
                ifAudit = db.SelectFirstRow(sql, inParams).GetValue<int>("ifaudit");
            }
            return ifAudit;
        }

        #region 生产预估毛利生成销售报价

        [IgnoreValidation]
        public List<GenBillOutputPro> GenerateAskResponsePriceBill(GeneratePriceResponseBillInput generateAskResponsePriceBillInput)
        {
            // Returns one GenBillOutputPro per message. Source-bill problems appear as Fail
            // entries, and each created quote appears as a Success entry.
            var result = new List<GenBillOutputPro>();
            // A null input, or one with no parameters, returns at once with a single entry
            // carrying the "parameters cannot be empty" text.
            if (generateAskResponsePriceBillInput == null || generateAskResponsePriceBillInput.GenPriceResponseBillBillParams == null || !generateAskResponsePriceBillInput.GenPriceResponseBillBillParams.Any())
            {
                result.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Success,
                    data = "参数不能为空"
                });
                return result;
            }
            // Reassigned for each source bill. A new quote header uses the value worked out for
            // the source bill that created it.
            int ifAudit = 0;//输出参数
            List<PriceResponseBillInput> inputData = new List<PriceResponseBillInput>();
            foreach (var genItem in generateAskResponsePriceBillInput.GenPriceResponseBillBillParams)
            {
                // Each source bill is reloaded in full through LoadBill, with its grids and stock.
                // An unknown bill number raises MessageException out of this method.
                var selfMadeProfitBill = LoadBill(genItem.BillnumberId, BillType.SELFMADEPROFIT); //来源单
                // Only bills with IfAudit 1 or 4 can be used. Others add a Fail entry and are
                // skipped, and the remaining bills are still processed.
                if (selfMadeProfitBill.IfAudit != 1 && selfMadeProfitBill.IfAudit != 4)
                {
                    result.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotAudit, selfMadeProfitBill.BillCode)
                    });
                    continue;
                }
                ifAudit = IsExistsAuditFlow((int)BillType.PRICERESPONSE_VCHTYPE, selfMadeProfitBill.DID);

                // Keeps every product when IsAllDetail is set. Otherwise it keeps only the product
                // IDs listed for this bill in genItem.Ids.
                selfMadeProfitBill.Products = selfMadeProfitBill.Products.Where(a => generateAskResponsePriceBillInput.IsAllDetail || genItem.Ids.Contains((long)a.ID)).ToList(); //过滤数据
                if (!selfMadeProfitBill.Products.Any())
                {
                    result.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, selfMadeProfitBill.BillCode)
                    });
                    continue;
                }
                // Source bills that share DealBID and CID are merged into one quote. For example,
                // two bills for the same customer and currency produce one quote holding both
                // bills' rows.
                var toBill = inputData.FirstOrDefault(a => a.DealBID == selfMadeProfitBill.DealBID && a.CID == selfMadeProfitBill.CID);
                if (toBill == null)
                {
                    // BillNumberID -1 marks the quote as new. Its code comes from the code manager
                    // with NeedUpdateCodeSeed set, and its header copies unit, department,
                    // employee, currency, rate, tax and discount from the first source bill in the
                    // group.
                    toBill = new PriceResponseBillInput
                    {
                        BillNumberID = -1,
                        BillType = BillType.PRICERESPONSE_VCHTYPE,
                        BillCode = this.billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity
                        {
                            BillType = BillType.PRICERESPONSE_VCHTYPE,
                            BillDate = DateTime.Now.ToString("yyyy-MM-dd"),//送審期限
                            DealBID = selfMadeProfitBill.DealBID,
                            DealBFullName = selfMadeProfitBill.DealBFullName,
                            DID = selfMadeProfitBill.DID,
                            DFullName = selfMadeProfitBill.DFullName,
                            EID = selfMadeProfitBill.EID,
                            EFullName = selfMadeProfitBill.EFullName,
                            KFullName = "",
                            SID = selfMadeProfitBill.SID,
                            Maker = generateAskResponsePriceBillInput.UserId,
                            MakerName = generateAskResponsePriceBillInput.UserName,
                            NeedUpdateCodeSeed = true
                        }),
                        BillDate = DateTime.Now.Date.ToString(), SID = selfMadeProfitBill.SID, DealBID = selfMadeProfitBill.DealBID, DealBName = selfMadeProfitBill.DealBFullName,
                        EID = selfMadeProfitBill.EID, EFullName = selfMadeProfitBill.EFullName, DID = selfMadeProfitBill.DID,
                        DFullName = selfMadeProfitBill.DFullName, BID = selfMadeProfitBill.BID, BFullName = selfMadeProfitBill.BFullName, CID = selfMadeProfitBill.CID,
                        CFullName = selfMadeProfitBill.CFullName, Rate = selfMadeProfitBill.Rate, Tax = selfMadeProfitBill.Tax, Discount = selfMadeProfitBill.Discount, ImportType = -888,
                        MakerName = generateAskResponsePriceBillInput.UserName,
                        Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment, BillTypeOfTable.GetBillName(BillType.SELFMADEPROFIT), selfMadeProfitBill.BillCode, selfMadeProfitBill.Products.FirstOrDefault().FullName, BillTypeOfTable.GetBillName(BillType.PRICERESPONSE_VCHTYPE), generateAskResponsePriceBillInput.UserName),
                        Explain = selfMadeProfitBill.Explain,
                        Maker = generateAskResponsePriceBillInput.UserId,
                        ARType = 0,
                        TotalFee = 0,
                        NTotalFee = 0,
                        IfAudit = (int)ifAudit,
                        Details = new List<PriceResponseBillInputDetail>()
                    };
                    // Added to inputData so that later source bills in the same group find this
                    // header and add their rows to it.
                    inputData.Add(toBill);
                }

                // 详情数据生成销售报价单 报价数量 = 预估毛利计划数量
                int rowIndex = toBill.Details.Count;
                // Row numbering continues from the rows already in the quote. With 3 existing
                // rows, the new rows get __RowIndex 3, 4 and so on. Min and max quantities and
                // totals both take the planned values. MaxFloatQty is Qty / FloatUnitRate, or 0
                // when the rate is 0; for example, Qty 12 with rate 4 gives 3.
                toBill.Details.AddRange(selfMadeProfitBill.Products.Select(data => new PriceResponseBillInputDetail
                {
                    ARType = 0,
                    PID = data.PID,
                    PBUsercodeID = GetPBUserCodeID((int)selfMadeProfitBill.DealBID, (int)data.PID),
                    BillType = BillType.PRICERESPONSE_VCHTYPE, UID = data.UID, MUID = data.MUID, MUnitRate = data.MUnitRate, MUnitMsg = "", FloatUID = data.FloatUID, FloatUnitRate = data.FloatUnitRate,
                    MaxFloatQty = data.FloatUnitRate == 0 ? 0 : (data.Qty / data.FloatUnitRate).ToQty(), MinFloatQty = data.FloatUnitRate == 0 ? 0 : (data.Qty / data.FloatUnitRate).ToQty(),
                    MinQty = data.Qty, MaxQty = data.Qty, MaxMQty = data.MQty, MinMQty = data.MQty, Price = data.Price, NPrice = data.NPrice, MPrice = data.MPrice, NMPrice = data.NMPrice,
                    DiscountPrice = data.DiscountPrice, TaxPrice = data.TaxPrice, MDiscountPrice = data.MDiscountPrice, MTaxPrice = data.MTaxPrice, NDiscountPrice = data.NDiscountPrice,
                    NTaxPrice = data.NTaxPrice, NMDiscountPrice = data.NMDiscountPrice, NMTaxPrice = data.NMTaxPrice, MinTotal = data.Total, NMinTotal = data.NTotal,
                    MaxTotal = data.Total, NMaxTotal = data.NTotal, Discount = data.Discount, Tax = data.Tax,
                    MinDiscountTotal = data.DiscountTotal, MaxDiscountTotal = data.DiscountTotal, MinTaxTotal = data.TaxTotal, MaxTaxTotal = data.TaxTotal, MinTaxMoney = data.TaxMoney, MaxTaxMoney = data.TaxMoney,
                    NMinDiscountTotal = data.NDiscountTotal, NMaxDiscountTotal = data.NDiscountTotal, NMinTaxTotal = data.NTaxTotal, NMaxTaxTotal = data.NTaxTotal, NMinTaxMoney = data.NTaxMoney, NMaxTaxMoney = data.NTaxMoney,
                    Remarks = data.Remarks, FromBillNumberID = data.BillNumberID, FromBillType = data.BillType,
                    FromBillID = data.ID, PriceSource = "来自生产预估毛利单调入", __RowIndex = rowIndex++
                }).ToList());
            }
            try
            {
                // Only quotes that ended up with rows are sent. The downstream service creates
                // them as one batch and logs them as PR_Maker operations.
                BillBatchHandleResult genBillBatchResult = _priceResponseBillAppService.GenerateBill(inputData.Where(a => a.Details.Any()).ToList(), generateAskResponsePriceBillInput.UserId, BillOperationLog.BillOperationType.PR_Maker);
                // MetaData is read as a list of created bill codes. Each code becomes one Success
                // entry. If the list is missing or empty, the batch Message becomes a single Fail
                // entry.
                List<string> listResult = genBillBatchResult.MetaData as List<string>;
                if (listResult != null && listResult.Count > 0)
                {
                    result.AddRange(listResult.Select(a => new GenBillOutputPro
                    {
                        IsOk = true,
                        Result = GenBillOutputStatus.Success,
                        data = string.Format(App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.PRICERESPONSE_VCHTYPE), a)
                    }));
                }
                else
                {
                    result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = genBillBatchResult.Message });
                }
                return result;
            }
            catch (Exception ex)
            {
                // A failure in batch generation is logged. A Fail entry is added, with the log id
                // when one is returned, and the entries gathered so far are kept.
                var errmsg = Logger.Error("生成报价单失败!", ex);
                result.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.PRICERESPONSE_VCHTYPE)) + (!string.IsNullOrEmpty(errmsg) ? "异常ID：" + errmsg : string.Empty)
                });
            }
            return result;
        }
        #endregion

        #region 生产预估毛利生成销售订单

        /// <summary>
        /// Same flow as the quote generator, but it builds sale order inputs. The grouping key also
        /// includes the stock when the multi-stock setting is off, and each row gets a cargo
        /// lookup.
        /// </summary>
        [IgnoreValidation]
        public List<GenBillOutputPro> GenerateSaleOrderBill(GenerateSaleOrderBillInput generateSaleOrderBillInput)
        {
            var result = new List<GenBillOutputPro>();
            // Missing or empty parameters return a single entry with the "parameters cannot be
            // empty" text.
            if (generateSaleOrderBillInput == null || generateSaleOrderBillInput.GenSaleOrderBillBillParams == null || !generateSaleOrderBillInput.GenSaleOrderBillBillParams.Any())
            {
                result.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Success,
                    data = "参数不能为空"
                });
                return result;
            }
            int ifAudit = 0;//输出参数
            List<SaleOrder_SaveBillInput> inputData = new List<SaleOrder_SaveBillInput>();

            #region 销售订单库存多事务库控制 2021/11/16
            // Reads the multi-stock setting for sale orders. ischecked stays true only when a
            // config row exists and its ischecked value is not 0.
            bool ischecked = true;
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var inParams = new SqlDbParameters();
                inParams.Add("@billtype", BillType.SALEORDER_VCHTYPE.ToInt());
                var mulStockConfigLoadBillDto = db.SelectFirstRow("SELECT ischecked FROM Sys_MulStockConfig WHERE BillType=@BillType", inParams);
                if (mulStockConfigLoadBillDto != null)
                {
                    if (mulStockConfigLoadBillDto.GetValue<int>("ischecked") == 0)
                    {
                        ischecked = false;
                    }
                }
                else
                {
                    ischecked = false;
                }
            }
            #endregion
            // Each listed source bill is loaded, checked and filtered in the same way as in the
            // quote generator.
            foreach (var genItem in generateSaleOrderBillInput.GenSaleOrderBillBillParams)
            {
                var selfMadeProfitBill = LoadBill(genItem.BillnumberId, BillType.SELFMADEPROFIT); //来源单
                if (selfMadeProfitBill.IfAudit != 1 && selfMadeProfitBill.IfAudit != 4)
                {
                    result.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotAudit, selfMadeProfitBill.BillCode)
                    });
                    continue;
                }
                // The audit-flow check here is given the literal bill type 300 rather than the
                // enum value.
                ifAudit = IsExistsAuditFlow(300, selfMadeProfitBill.DID);
                selfMadeProfitBill.Products = selfMadeProfitBill.Products.Where(a => generateSaleOrderBillInput.IsAllDetail || genItem.Ids.Contains((long)a.ID)).ToList(); //过滤数据
                if (!selfMadeProfitBill.Products.Any())
                {
                    result.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, selfMadeProfitBill.BillCode)
                    });
                    continue;
                }
                SaleOrder_SaveBillInput toBill = null;
                // With the setting on, orders are grouped by DealBID and CID only. With it off,
                // KID is part of the key too, so bills for different stocks never share an order.
                if (ischecked)
                {
                    toBill = inputData.FirstOrDefault(a => a.DealBID == selfMadeProfitBill.DealBID && a.CID == selfMadeProfitBill.CID);
                }
                else
                {
                    toBill = inputData.FirstOrDefault(a => a.DealBID == selfMadeProfitBill.DealBID && a.CID == selfMadeProfitBill.CID && a.KID == selfMadeProfitBill.KID);
                }
                if (toBill == null)
                {
                    // The new order is marked with BillNumberId -1 and IsImport 1. Stock KID and
                    // KFullName come from the source bill, along with the header fields that the
                    // quote generator also copies.
                    toBill = new SaleOrder_SaveBillInput
                    {
                        BillNumberId = -1,
                        BillType = BillType.SALEORDER_VCHTYPE,
                        BillCode = this.billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity
                        {
                            BillType = BillType.SALEORDER_VCHTYPE,
                            BillDate = DateTime.Now.ToString("yyyy-MM-dd"),//送審期限
                            DealBID = selfMadeProfitBill.DealBID,
                            DealBFullName = selfMadeProfitBill.DealBFullName,
                            DID = selfMadeProfitBill.DID,
                            DFullName = selfMadeProfitBill.DFullName,
                            EID = selfMadeProfitBill.EID,
                            EFullName = selfMadeProfitBill.EFullName,
                            KID = selfMadeProfitBill.KID,
                            SID = selfMadeProfitBill.SID,
                            Maker = generateSaleOrderBillInput.UserId,
                            MakerName = generateSaleOrderBillInput.UserName,
                            NeedUpdateCodeSeed = true
                        }),
                        BillDate = DateTime.Now.Date.ToString(),
                        SID = selfMadeProfitBill.SID,
                        KID = selfMadeProfitBill.KID,
                        KFullName = selfMadeProfitBill.KFullName,
                        DealBID = selfMadeProfitBill.DealBID,
                        DealBName = selfMadeProfitBill.DealBFullName,
                        EID = selfMadeProfitBill.EID,
                        EFullName = selfMadeProfitBill.EFullName,
                        DID = selfMadeProfitBill.DID,
                        DFullName = selfMadeProfitBill.DFullName,
                        BID = selfMadeProfitBill.BID,
                        BFullName = selfMadeProfitBill.BFullName,
                        CID = selfMadeProfitBill.CID,
                        CFullName = selfMadeProfitBill.CFullName,
                        Rate = selfMadeProfitBill.Rate,
                        Tax = selfMadeProfitBill.Tax,
                        Discount = selfMadeProfitBill.Discount,
                        ImportType = -888,//来源于生产预估毛利单
                        MakerName = generateSaleOrderBillInput.UserName,
                        Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment, BillTypeOfTable.GetBillName(BillType.SELFMADEPROFIT), selfMadeProfitBill.BillCode, selfMadeProfitBill.Products.FirstOrDefault().FullName, BillTypeOfTable.GetBillName(BillType.SALEORDER_VCHTYPE), generateSaleOrderBillInput.UserName),
                        Explain = "",
                        Maker = generateSaleOrderBillInput.UserId,
                        IfAudit = ifAudit,
                        IsImport = 1,
                        Details = new List<SaleOrderBillInputDetail>()
                    };
                    // Registered so that later source bills with the same grouping key add their
                    // rows to this order.
                    inputData.Add(toBill);
                }
                // 详情数据生成销售订单 报价数量 = 预估毛利计划数量
                int rowIndex = toBill.Details.Count;
                // Each product row becomes an order row. PBUsercodeID and CargoID are each looked
                // up per row with their own queries. FloatQty is Qty / FloatUnitRate, or 0 when
                // the rate is 0. FromBillType is always the self-made-profit type. Row indexes
                // continue from the order's current row count.
                toBill.Details.AddRange(selfMadeProfitBill.Products.Select(data => new SaleOrderBillInputDetail
                {
                    PID = data.PID,
                    PBUsercodeID = GetPBUserCodeID((int)selfMadeProfitBill.DealBID, (int)data.PID),
                    KID = data.KID,
                    CargoID = GetCargoID(data.PID, data.KID),
                    BillType = (int)BillType.SALEORDER_VCHTYPE, Qty = data.Qty, MQty = data.MQty, UID = data.UID, MUID = data.MUID, MUnitRate = data.MUnitRate, MUnitMsg = "",
                    FloatUID = data.FloatUID, FloatUnitRate = data.FloatUnitRate,
                    FloatQty = data.FloatUnitRate == 0 ? 0 : (data.Qty / data.FloatUnitRate).ToQty(),
                    Discount = data.Discount, Tax = data.Tax,
                    Price = data.Price, Total = data.Total, MPrice = data.MPrice, DiscountPrice = data.DiscountPrice, MDiscountPrice = data.MDiscountPrice, DiscountTotal = data.DiscountTotal,
                    TaxPrice = data.TaxPrice, MTaxPrice = data.MTaxPrice, TaxTotal = data.TaxTotal, TaxMoney = data.TaxMoney, NPrice = data.NPrice, NTotal = data.NTotal,
                    NMPrice = data.NMPrice, NDiscountPrice = data.NDiscountPrice, NMDiscountPrice = data.NMDiscountPrice, NDiscountTotal = data.NDiscountTotal, NTaxPrice = data.NTaxPrice, NMTaxPrice = data.NMTaxPrice, NTaxTotal = data.NTaxTotal, NTaxMoney = data.NTaxMoney,
                    ReachDate = "", GoodsNumber = "", ProduceDate = "", ValidDate = "",
                    Remarks = data.Remarks, FromBillNumberID = data.BillNumberID, FromBillType = BillType.SELFMADEPROFIT,
                    FromBillID = data.ID, PriceSource = "来自生产预估毛利单调入", __RowIndex = rowIndex++
                }).ToList());
            }
            try
            {
                // Orders without rows are dropped. The rest are created in one batch, logged as
                // SO_Add operations.
                var genBillBatchResult = _saleOrderBillAppService.GenerateBill(inputData.Where(a => a.Details.Any()).ToList(), generateSaleOrderBillInput.UserId, BillOperationLog.BillOperationType.SO_Add);
                List<string> listResult = genBillBatchResult.MetaData as List<string>;
                if (listResult != null && listResult.Count > 0)
                {
                    result.AddRange(listResult.Select(a => new GenBillOutputPro
                    {
                        IsOk = true,
                        Result = GenBillOutputStatus.Success,
                        data = string.Format(App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.SALEORDER_VCHTYPE), a)
                    }));
                }
                else
                {
                    result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = genBillBatchResult.Message });
                }
                return result;
            }
            catch (Exception ex)
            {
                // Batch failures are logged and added as a Fail entry. Earlier per-bill Fail
                // entries stay in the result.
                var errmsg = Logger.Error("生成销售订单失败!", ex);
                result.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SALEORDER_VCHTYPE)) + (!string.IsNullOrEmpty(errmsg) ? "异常ID：" + errmsg : string.Empty)
                });
            }
            return result;
        }
        #endregion
        #region 订单生成生产预估毛利
        /// <summary>
        /// Builds a new draft from selected sale order rows. New-bill defaults supply code, date,
        /// maker and SID. LoadOrderBill supplies products, materials and procedures. Each child row
        /// is linked to its product by position in the list of product FromBillIDs, then costs are
        /// recalculated. KID 0 is passed, so stock quantities come from the all-stocks query.
        /// </summary>
        public SelfMadeProfitBillIndex_LoadBillDto SaleOrderGenProfitBill(OrderBillInputDto input)
        {
            // Defaults for a brand-new bill. Their code, date, maker and SID replace the values
            // loaded from the order below.
            var bill_Base = this.appService.NewBill(BillType.SELFMADEPROFIT);

            var nowDate = DateTime.Now;
            var load_bill = LoadOrderBill(input.BillNumberId, String.Join(',',input.OrderIds), 0);
            // The order's own code is kept before it is overwritten, so that the generated comment
            // can name the source order.
            var sourceBillCode = load_bill.BillCode;
            load_bill.BillType = BillType.SELFMADEPROFIT;
            load_bill.ImportType = -888;
            load_bill.BillDate = bill_Base.BillDate;
            load_bill.BillCode = bill_Base.BillCode;
            load_bill.Maker = bill_Base.Maker;
            load_bill.MakerName = bill_Base.MakerName;
            load_bill.BillNumberID = -1;
            load_bill.Draft = true;
            load_bill.IfAudit = 0;
            load_bill.SID = bill_Base.SID;
            load_bill.SFullName = bill_Base.SFullName;
            load_bill.ProfitRate = null;
            // Products, materials and procedures loaded from an order share FromBillID values. The
            // position of a FromBillID in this list becomes the RelativeProductRowID. For example,
            // products from order rows [501, 502] get 0 and 1, a material from row 502 gets 1, and
            // a row with no matching product gets -1.
            var fid = load_bill.Products.Select(t => t.FromBillID).ToList();
            if (load_bill.Products == null)
            {
                load_bill.Products = new List<SelfMadeProfitBillProduct_LoadBillDto>();
            }
            foreach (var itemProduct in load_bill.Products)
            {
                itemProduct.RelativeProductRowID = fid.IndexOf(itemProduct.FromBillID);
            }
            if (load_bill.Details == null)
            {
                load_bill.Details = new List<SelfMadeProfitBillDetail_LoadBillDto>();
            }
            foreach (var material in load_bill.Details)
            {
                material.MaterialSource = "调单";
                material.RelativeProductRowID = fid.IndexOf(material.FromBillID);
                // Material cost is taken on the loss-inclusive quantity: CostTotal = UseQty ×
                // CostPrice, rounded by ToTotal. It stays null when either operand is null.
                material.CostTotal = material.UseQty * material.CostPrice;
                if(material.CostTotal != null)
                    material.CostTotal = material.CostTotal.Value.ToTotal();
                // The net quantity removes the loss rate from UseQty. For example, UseQty 110 with
                // LossRate 10 gives 110 / 1.1 = 100, which ToQty then rounds.
                material.Qty = material.UseQty / (material.LossRate / 100 + 1);
                material.Qty = material.Qty.ToQty();
            }
            if (load_bill.ProcedureFlows == null)
            {
                load_bill.ProcedureFlows = new List<SelfMadeProfitBillProcedureFlow_LoadBillDto>();
            }
            foreach (var procedure in load_bill.ProcedureFlows)
            {
                procedure.RelativeProductRowID = fid.IndexOf(procedure.FromBillID);
                // Every procedure row gets the same timestamp, taken once at the start.
                procedure.LastEstimateTime = nowDate;
                procedure.SID = bill_Base.SID;//赋值SID
                // Production-priced procedures cost Hour × CostPrice × Qty; for example, 2 × 5 ×
                // 10 = 100. Other pricing types clear Hour and cost CostPrice × Qty.
                if (procedure.PricingType == (int)ProcedurePricingType.PRODUCTION)
                {
                    procedure.CostTotal = procedure.Hour * procedure.CostPrice * procedure.Qty;
                }
                else
                {
                    procedure.Hour = null;
                    procedure.CostTotal = procedure.CostPrice * procedure.Qty;
                }
                if (procedure.CostTotal != null)
                    procedure.CostTotal = procedure.CostTotal.Value.ToTotal();
            }
            // Must run after the material and procedure CostTotals above are set, because it sums
            // them into each product.
            CalcProductCostPrice(load_bill);
            // Falls back to a fresh code built from the loaded header's department, unit, stock
            // and employee when the new-bill defaults gave no code.
            if (string.IsNullOrEmpty(load_bill.BillCode))
            {
                load_bill.BillCode = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity
                {
                    BillType = BillType.SELFMADEPROFIT,
                    BillDate = System.DateTime.Now.ToString("yyyy-MM-dd"),
                    DID = load_bill.DID,
                    DFullName = load_bill.DFullName,
                    DealBID = load_bill.DealBID,
                    DealBFullName = load_bill.DealBFullName,
                    KID = load_bill.KID,
                    KFullName = load_bill.KFullName,
                    EID = load_bill.EID,
                    EFullName = load_bill.EFullName,
                    SID = load_bill.SID,
                    Maker = load_bill.Maker,
                    MakerName = load_bill.MakerName
                });
            }

            // First() throws when the order produced no product rows, so the comment step needs at
            // least one product.
            var product = load_bill.Products.First();
            load_bill.Comment = $"从销售订单生单【{sourceBillCode}】生成【{product.FullName}】生产预估毛利单：{load_bill.MakerName}。";
            return load_bill;
        }
        #endregion




        #region LoadBill

        /// <summary>
        /// Loads sale order rows as a self-made-profit draft. DetailID is a comma-separated list of
        /// order row IDs. The domain load runs in a transaction that is committed right away. The
        /// method then binds header custom fields from the sale order, binds product custom fields
        /// from the order BOM or the order row, fills stock, and clears product IDs so the rows
        /// save as new.
        /// </summary>
        public SelfMadeProfitBillIndex_LoadBillDto LoadOrderBill(long billNumberID, string DetailID, int KID)
        {
            var data = new SelfMadeProfitBillIndex_LoadBillDto();

            using (IDbContext db = this.dbFactory.Create())
            {
                // The transaction only spans the domain load. It is committed before the
                // user-define binding, so a later failure rolls back an already committed
                // transaction.
                db.BeginTransaction();
                try
                {
                    var domainData = new DomainEntityContext<Bill_SelfMadeProfitIndex_Entity>(db);
                    data = this.domainService.LoadOrderBill(domainData, billNumberID, DetailID, KID);
                    db.Commit();
                    var provider = new QueryBillUserDefineDataProvider();


                    // Header custom fields are read for the sale order and then mapped onto the
                    // self-made-profit bill through CurrentBillType.
                    provider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                    {
                        BId = data.BID,
                        BillNumberId = billNumberID,
                        BillType = BillType.SALEORDER_VCHTYPE,
                        CurrentBillType = BillType.SELFMADEPROFIT,
                        DealBId = data.DealBID,
                        DId = data.DID,
                        EId = data.EID,
                        KId = data.KID,
                    }, data);
                    if (data.Products.Count > 0)
                    {

                        var itemDetail = new QueryBillUserDefineDetailsDto() { BillNumberId = 0, BillType = BillType.SALEORDER_VCHTYPE };
                        // Each comma-separated part must parse as an integer. A non-numeric or
                        // empty part makes Convert.ToInt32 throw, and the catch below rethrows it.
                        itemDetail.Ids = DetailID.Split(',').ToList().ConvertAll(x => Convert.ToInt32(x));
                        var getDetails = provider.GetDetailsData(itemDetail);
                        if (data.Products.Count > 0)
                        {
                            using (IDbContext db1 = this.dbFactory.Create())
                            {
                                // A second context is opened for the custom-field queries and
                                // disposed straight after. The outer transaction context is not
                                // used for them.
                                BindUserDefineSaleOrder(data.Products, db1);// 销售订单扩展字段绑定
                            }
                            // Stock lookup runs while the product IDs are still set, because the
                            // result is keyed by those IDs.
                            var product_stockData = this.MultGoodsStocksQTYAndVirtualStockQty(data);
                            data.Products.ForEach(item =>
                            {
                                item.InOrOut = 0;
                                PtypeStockDto stockData;
                                if (product_stockData.TryGetValue(item.ID, out stockData))
                                {
                                    item.AccountQty = stockData.AccountQTY;
                                }
                                // ID is cleared after the stock lookup so that the rows are
                                // treated as new on save.
                                item.ID = 0;
                                // The row's BillCode takes the source order code, which
                                // SetOrderRemarks can then use for the row.
                                item.BillCode = item.FromBillCode;//deal 行号
                                appService.SetOrderRemarks(item);
                            });
                        }
                    }
                    return data;
                }
                catch (BillHandleResultException ex)
                {
                    db.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw ex;
                }
            }
        }
        #endregion

        #region LoadBill

        /// <summary>
        /// Same shape as LoadOrderBill, for production plan rows. Header custom fields are read for
        /// the plan bill type with KId 0. Product custom fields are matched by source row. The
        /// caller's KID is applied before the stock lookup, and BomType is reset when a row has no
        /// BOM.
        /// </summary>
        public SelfMadeProfitBillIndex_LoadBillDto LoadPlanBill(long billNumberID, string DetailID, int KID)
        {
            var data = new SelfMadeProfitBillIndex_LoadBillDto();

            using (IDbContext db = this.dbFactory.Create())
            {
                db.BeginTransaction();
                try
                {
                    var domainData = new DomainEntityContext<Bill_SelfMadeProfitIndex_Entity>(db); 
                    // The domain load is committed before the binding steps, in the same way as in
                    // LoadOrderBill.
                    data = this.domainService.LoadPlanBill(domainData, billNumberID, DetailID,KID);
                    db.Commit();
                    var provider = new QueryBillUserDefineDataProvider();
                    

                    provider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                    {
                        BId = data.BID,
                        BillNumberId = billNumberID,
                        BillType = BillType.SELFMADE_PLAYBILL_VCHTYPE,
                        CurrentBillType = BillType.SELFMADEPROFIT,
                        DealBId = data.DealBID,
                        DId = data.DID,
                        EId = data.EID,
                        KId = 0,
                    }, data);
                    if (data.Products.Count > 0)
                    {

                        var itemDetail = new QueryBillUserDefineDetailsDto() { BillNumberId = 0, BillType = BillType.SELFMADE_PLAYBILL_VCHTYPE };
                        itemDetail.Ids = DetailID.Split(',').ToList().ConvertAll(x => Convert.ToInt32(x));
                        var getDetails = provider.GetDetailsData(itemDetail);
                        if (data.Products.Count > 0)
                        {
                            data.Products.ForEach(item =>
                            {
                                item.InOrOut = 0;                                
                                // A custom matcher picks the user-define row whose Id, BillType
                                // and BillNumberId equal the product's FromBillID, FromBillType
                                // and FromBillNumberID, with InOrOut 0. This ties each draft row
                                // to its plan row.
                                provider.SetUserDefineDetailsDataBinder(getDetails, item, 0, (rows, entity) => {
                                    return rows.Where(findItems => findItems.Id == entity.FromBillID && findItems.BillType == entity.FromBillType && findItems.BillNumberId == entity.FromBillNumberID && findItems.InOrOut == 0).FirstOrDefault();
                                });
                            });
                            // Set before the stock query so that it picks the per-stock lookup
                            // when KID > 0 and the all-stocks lookup otherwise.
                            // MultGoodsStocksQTYAndVirtualStockQty also copies this KID onto every
                            // product.
                            data.KID = KID;
                            var product_stockData = this.MultGoodsStocksQTYAndVirtualStockQty(data);
                            data.Products.ForEach(item =>
                            {
                                item.InOrOut = 0;
                                PtypeStockDto stockData;
                                if (product_stockData.TryGetValue(item.ID, out stockData))
                                {
                                    item.AccountQty = stockData.AccountQTY;
                                }
                                item.ID = 0;
                                // A product with no BOM (BomID 0) has its BomType forced to 0, so
                                // any type from the plan row is dropped.
                                if(item.BomID == 0)
                                {
                                    item.BomType = 0;
                                }
                            });
                        }
                    }
                    return data;
                }
                catch (BillHandleResultException ex)
                {
                    db.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Builds one stock request per product and returns the results keyed by __rowIndex, which
        /// is set to the product's ID. Products with ID 0 first get their list position as their
        /// ID. For example, IDs [0, 0, 0] become 0, 1 and 2, while a nonzero ID is kept. Because
        /// ToDictionary is used, two products with the same ID would make it throw. Every product's
        /// KID is overwritten with the header KID.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SelfMadeProfitBillIndex_LoadBillDto dto)
        {
            if (dto == null)
            {
                // A null DTO or an empty product list gives an empty map, and the callers'
                // TryGetValue lookups then simply find nothing.
                return new Dictionary<int, PtypeStockDto>();
            }
            List<SelfMadeProfitBillProduct_LoadBillDto> itemEntityList = dto.Products;
            if (itemEntityList == null || itemEntityList.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            var id = 0;
            itemEntityList.ForEach((item) =>
            {
                PtypeStockDto ps = new PtypeStockDto();
                if (item.ID == 0)
                    item.ID = id;
                // The counter advances for every product, not only those with ID 0, so a zero ID
                // always becomes the row's position.
                id++;
                item.KID = dto.KID;
                ps.__rowIndex = item.ID;
                ps.PID = item.PID;
                ps.BillType = dto.BillType;
                ps.SID = dto.SID;
                ps.KID = dto.KID;
                // Requests are made per product and base unit only, with no cargo, batch dates or
                // second unit, since MUID is set to the base UID.
                ps.CargoID = 0;
                ps.ProduceDate = "";
                ps.ValidDate = "";
                ps.BaseUnitID = item.UID;
                ps.MUID = item.UID;
                ps.IsProduct = true;
                // Overrides the header BillType set a few lines earlier. The stock query always
                // runs as the self-made-profit type.
                ps.BillType = BillType.SELFMADEPROFIT;
                plist.Add(ps);
            });
            // A positive header KID asks for stock in that one stock. 0 or below asks for totals
            // across all stocks.
            if (dto.KID > 0)
            {
                return appService.MultGoodsStocksQTYAndVirtualStockQty(plist).ToDictionary(keydata => keydata.__rowIndex, keydata => keydata);
            }
            else
            {
                return appService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist).ToDictionary(keydata => keydata.__rowIndex, keydata => keydata);
            }

        }
        #endregion


        /// <summary>
        /// 更新预估毛利最新预估时间
        /// </summary>
        /// <param name="billnumberID"></param>
        public void UpdateLastEstimateTime(long billnumberID)
        {
            // Stamps one current time on the header, products, materials and procedure flows of
            // the bill in a single batch, so all four tables end with the same lastestimatetime.
            using (IDbContext db = this.IocManager.Resolve<IDbContextFactory>().Create())
            {
                var inParmas = new SqlDbParameters();
                inParmas.Add("@now", DateTime.Now);
                inParmas.Add("@billnumberid", billnumberID);

                string sql = @"update bill_selfmadeprofitindex set lastestimatetime = @now where billnumberid = @billnumberid;
                               update bill_selfmadeprofitbill_product set lastestimatetime = @now where billnumberid = @billnumberid;
                               update Bill_SelfMadeProfitBill set lastestimatetime = @now where billnumberid = @billnumberid;
                               update Bill_SelfMadeProfitBill_ProcedureFlow set lastestimatetime = @now where billnumberid = @billnumberid;";
                db.Execute(sql, inParmas);
            }
        }

        /// <summary>
        /// Expands a product's BOM into material rows down to the given level. BomType 1 reads the
        /// standard BOM and BomType 2 reads the order BOM. Any other type returns an empty list
        /// without touching the database. Configured user-define columns are appended to the SELECT
        /// as billdiy_ aliases. A failed query is rethrown as a circular-reference message.
        /// </summary>
        public  List<SelfMadeProfitBillDetail_LoadBillDto> GetMaterialsByBomID(int PID, int BomID, int BomType, int level, IDbContext db)
        {
            SqlDbParameters inParams = new SqlDbParameters();
            inParams.Add("@BomID", BomID);
            inParams.Add("@level", level);
            inParams.Add("@PID", PID);
            // This flag picks how the recursive query finds child rows. When it is 1, children are
            // found through the parent row's MaterialBomID. When it is 0, they are found through
            // ParPID equal to the parent's PID.
            inParams.Add("@BOMVERSIONENABLE", UserConfigSetting.EnableBomVersion);
            string sql = "";
            // The list of material-grid user-define columns. Its names are put straight into the
            // SQL text, both here and in BindUserDefineSaleOrder.
            var userDefineCloumns1 = appService.QueryUserDefineColumnConfig(db, 2, "2,3", 1);
            string userDefineFields = "";
            foreach (var item in userDefineCloumns1)
            {
                userDefineFields += ",bu." + item.UserDefineColumnName + " as billdiy_" + item.UserDefineColumnName + "";
            }
            if (BomType == 1)
            {
                // A recursive CTE walks Bas_BomDetail from the root BOM, and cte1 adds a level-0
                // root row for the product with Qty 1. Rows get a DetailID ordered by level and
                // showorder, and ParDetailID links each row to its parent through parid and the
                // strparid path. The loop then walks DetailIDs in order, scaling each child's qty
                // to Qty / bomqty × the parent's RequireQty and adding loss into RequireQty. The
                // final select multiplies by the root BOM quantity, keeps rows at @level plus
                // leaves above it, and drops the temp table.
                sql = @"WITH cte AS
                                (SELECT  ID
                                        ,CASE WHEN ParPID = @PID THEN 0 ELSE id END AS parid
			                            ,Cast(CASE WHEN ParPID = @PID THEN 0 ELSE id END  AS NVARCHAR) strparid
                                        ,PID
                                        ,ParPID
                                        ,Qty
                                        ,LossRate
                                        ,RequireQty
                                        ,Remarks
                                        ,1 AS level
                                        ,MaterialBomID
		                                ,BomID
		                                ,ItemID
		                                ,ProcedureID
		                                ,ShowOrder
                                FROM  dbo.Bas_BomDetail
                                WHERE BomID = @BomID
                                UNION ALL
                                SELECT  a.ID
                                        ,b.ID
		                                ,Cast(Cast(b.strparid AS NVARCHAR) +','+ Cast(b.id AS NVARCHAR) AS NVARCHAR)
                                        ,a.PID
                                        ,a.ParPID
                                        ,a.Qty
                                        ,a.LossRate
                                        ,a.RequireQty
                                        ,a.Remarks
                                        ,b.level + 1
                                        ,a.MaterialBomID
		                                ,a.BomID
		                                ,a.ItemID
		                                ,A.ProcedureID
		                                ,a.ShowOrder
                                FROM  dbo.Bas_BomDetail a
                                        JOIN cte b ON (@BOMVERSIONENABLE = 1 and a.BomID = b.MaterialBomID) OR (@BOMVERSIONENABLE = 0 AND a.ParPID = b.PID))
                                ,cte1 AS (SELECT  0 id, 0 AS parid,'0' as strparid, @PID PID, 0 ParPID, 1 Qty, 0 LossRate, 0 RequireQty, '' Remarks, 0 AS level, 1 MaterialBomID,0 bomid,0 itemid,0 ProcedureID,0 showorder)
                            SELECT  ROW_NUMBER( ) OVER (ORDER BY a.level,a.showorder) AS DetailID
                                    ,0 AS ParDetailID
	                                ,a.strparid
                                    ,a.Level level
                                    ,a.PID
                                    ,CONVERT( NVARCHAR (800), '' ) fullname
                                    ,b.UserCode 
                                    ,b.FullName name
                                    ,a.Qty
                                    ,a.LossRate
                                    ,a.RequireQty
                                    ,b.Standard
                                    ,b.Type
                                    ,a.Remarks
                                    ,a.ParPID
                                    ,a.id
                                    ,a.parid
                                    ,CONVERT( NUMERIC (28, 8), 0 ) AS parqty
                                    ,ISNULL( c.Qty, 1 ) AS bomqty
                                    ,a.BomID
	                                ,a.ItemID
                                    ,u.FullName ufullname
	                                ,a.RequireQty/c.Qty bomrefrate
	                                ,a.ProcedureID
                            INTO  #reslt
                            FROM  (SELECT * FROM  cte UNION ALL SELECT  * FROM  cte1) a
                                    LEFT JOIN dbo.Bas_BomIndex c ON a.BomID = c.BomID
                                    JOIN dbo.Bas_PType b ON a.PID = b.PID join Bas_PType_Unit u on b.BaseUnitId = u.UId
	                                where (c.IfAudit = 1 or c.IfAudit is null);
  
                            UPDATE  a SET ParDetailID = b.DetailID FROM #reslt a, #reslt b WHERE a.parid = b.id AND a.id <> 0 AND a.level - 1 = b.level and a.strparid like b.strparid + '%';

                            DECLARE @count INT = 0
                                    ,@i INT = 0
                                    ,@curqty NUMERIC (28, 8)
                                    ,@RequireQty NUMERIC (28, 8)  
                                    ,@curdetailid INT = 1
                                    ,@bomqty NUMERIC (28, 8) = 0;
                            SELECT  @count = COUNT( 1 ) FROM  #reslt;
                            SELECT  @bomqty = Qty FROM  dbo.Bas_BomIndex WHERE BomID = @BomID;

                            set	@i = 1
	                            WHILE @i <= @count
	                            BEGIN
	                            if(@i = 1)
		                            SELECT  @curqty = qty,@RequireQty=qty, @curdetailid = DetailID FROM #reslt WHERE DetailID = @i;
	                            else
		                            SELECT  @curqty = qty,@RequireQty=RequireQty, @curdetailid = DetailID FROM #reslt WHERE DetailID = @i;
                                UPDATE  #reslt SET parqty = @curqty WHERE ParDetailID = @curdetailid;
	
	                            UPDATE  #reslt SET qty = Qty / bomqty  * @RequireQty WHERE ParDetailID = @curdetailid;
                                UPDATE  #reslt SET RequireQty = qty +(qty * (LossRate/100)) WHERE ParDetailID = @curdetailid;
                                SET @i = @i + 1;
                                END;
                            select A.Qty*@bomqty Qty,A.RequireQty*@bomqty AS UseQty,A.PID,A.level,A.LossRate,B.FullName,B.UserCode,1 AS BomType,U.UId,U.FullName AS Unit,ParPID" + userDefineFields + @" 
                            from #reslt a 
                            INNER JOIN BAS_PTYPE B ON A.PID = B.PID
                            INNER JOIN Bas_PType_Unit U ON B.BaseUnitId = U.UId
                            INNER JOIN Bas_BomIndex BB ON A.BomID = BB.BomID
                            left join Bas_Bom_UserDefine bu on a.BomID = bu.BomID and a.ID = bu.DetailID and bu.DataType = 1
                            where a.[level] = @level or(a.level <> 0 AND a.[level] < @level and a.DetailID not IN(select ParDetailID from #reslt))
	                            ORDER BY a.level,a.DetailID;
                            DROP TABLE #reslt;";
            }
            else if(BomType == 2)
            {
                // Order BOMs are already stored with levels, so no recursion is needed. The query
                // returns audited order-BOM rows from level 1 to @level that have no child within
                // that depth, which gives the leaves at the cut-off. RequireQty is returned as
                // UseQty.
                sql = @"select A.BomID,2 AS BOMType,A.PID,A.Qty,A.LossRate,A.Level,P.FullName,P.UserCode,U.UId,U.FullName AS Unit,A.RequireQty AS UseQty
	                                          " + userDefineFields + @"
                                        FROM 
                                        Bas_OrderBomDetail A
                                        inner join Bas_PType P on a.PID = P.PID
                                        INNER JOIN dbo.Bas_OrderBomIndex I ON A.BomID = I.BomID
                                        INNER JOIN Bas_PType_Unit U ON P.BaseUnitId = U.UId
                                        left join Bas_OrderBom_UserDefine bu on a.BomID = bu.BomID and bu.DataType = 1 and bu.DetailID=a.id
                                        WHERE A.BomID = @BomID AND A.Level <= @level AND I.ifaudit = 1 AND A.Level > 0 AND I.IfAudit = 1
                                        and not exists (select 1 from Bas_OrderBomDetail b where b.ParDetailID = a.DetailID and b.bomid = a.bomid and b.Level <= @level)
                                        order by Level";
            }


            
          // Both known BOM types set sql, so the empty-string branch only serves other BomType
          // values.
          if (!string.IsNullOrEmpty(sql))
            {
                List<SelfMadeProfitBillDetail_LoadBillDto> data;
                try
                {
                    data = db.Query<SelfMadeProfitBillDetail_LoadBillDto>(sql, inParams).ToList();
                }
                catch (Exception)
                {

                    // Any query failure is replaced by the circular-reference message, and the
                    // original exception is not kept.
                    throw new Exception("产成品物料存在循环引用！");
                }
                return data;
            }
            else { return new List<SelfMadeProfitBillDetail_LoadBillDto>(); }
        }
        /// <summary>
        /// For products that came from a sale order, copies product-level custom fields. The
        /// audited order BOM's header row (datatype 0) is used when one exists for that order row.
        /// Otherwise the order row's own user-define record is used. Products from any other bill
        /// type are left unchanged.
        /// </summary>
        public void BindUserDefineSaleOrder(List<SelfMadeProfitBillProduct_LoadBillDto> Products, IDbContext db)
        {
            if (Products != null)
            {
                var userDefineCloumns1 = appService.QueryUserDefineColumnConfig(db, 2, "2,3", 1);
                string userDefineFields = "";
                foreach (var item in userDefineCloumns1)
                {
                    userDefineFields += ",bu." + item.UserDefineColumnName + " as billdiy_" + item.UserDefineColumnName + "";
                }
                // The fallback for order rows reads a wider set of column groups than the BOM path
                // does.
                var userDefineCloumns2 = appService.QueryUserDefineColumnConfig(db, 2, "2,3,4,6,7,8,9,10,11,12", 1);
                string userDefineFields2 = "";
                foreach (var item in userDefineCloumns2)
                {
                    userDefineFields2 += ",bu." + item.UserDefineColumnName + " as billdiy_" + item.UserDefineColumnName + "";
                }
                foreach (var item in Products)
                {
                    if (item.FromBillType == (int)BillType.SALEORDER_VCHTYPE)
                    {
                        var inParams = new SqlDbParameters();
                        inParams.Add("@id", item.FromBillID);
                        // Looks for an audited order BOM for this order row with order bill type
                        // 300. If none is found, the result is 0.
                        var bomid = db.QueryFirstOrDefault<int>(@"select a.BomID from bas_orderbomindex a where a.ifaudit=1 and a.orderbillid=@id and a.orderbilltype=300 " , inParams);
                        if (bomid > 0)//产成品物料参考销售订单结算BOM
                        {
                            // @id is still in the parameter set, so the fallback query below can
                            // use it too.
                            inParams.Add("@orderbomid", bomid);
                            var detailItem1 = db.QueryFirstOrDefault<UserDefineBillDetailDto>(@"select 1 " + userDefineFields + @" from Bas_OrderBom_UserDefine bu where bomid = @orderbomid and datatype = 0 ", inParams);
                            if (detailItem1 != null)
                            {
                                // Copies the BOM header's custom values onto the product. A
                                // missing row leaves the product as it was.
                                appService.PacketDetailUserDefine1(item, detailItem1, false);
                            }
                        }
                        else//产成品物料参考单据类型为销售订单的自定义栏位
                        {
                            // Reads the order row's custom fields by id with bill type 300, using
                            // the second, wider column list.
                            var detailItem2 = db.QueryFirstOrDefault<UserDefineBillDetailDto>(@"select 1 " + userDefineFields2 + @" from Bill_OrderBill_UserDefine bu where id = @id and billtype = 300 ", inParams);
                            if (detailItem2 != null)
                            {
                                appService.PacketDetailUserDefine1(item, detailItem2, false);
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Builds a new draft from selected products and BOMs. Products and procedures come from
        /// stored procedures fed by the BomTypes table. Each product's materials are expanded to
        /// the configured depth, and its procedures are copied and costed. Materials are priced
        /// through GetProfitCostPrice, then costs and stock are filled in. The first entry's
        /// bomtype sets ImportType and MaterialSource.
        /// </summary>
        public SelfMadeProfitBillIndex_LoadBillDto LoadBillByBom(List<BomProfitParams> BomTypes, int OperatorID)
        {
            var bill_detail = new InSearchPTypeDto();
            var bill_Base = this.appService.NewBill(BillType.SELFMADEPROFIT);
            // The new-bill defaults are mapped onto the DTO, which gives it code, date, maker,
            // SID, tax and discount before any products exist.
            var data = mapper.Map<SelfMadeProfitBillIndex_LoadBillDto>(bill_Base);
            data.Draft = true;
            using (var db = IocManager.Resolve<IDbContextFactory>().Create())
            {
                var inParams = new SqlDbParameters();
                inParams.Add("@PTypeList", BomTypes.ToDataTable());
                inParams.Add("@intOperatorID", OperatorID);
                inParams.Add("@BillType", BillType.SELFMADEPROFIT.ToInt());
                // The same parameter set feeds both stored procedures, so products and procedures
                // come from the same BomTypes table.
                data.Products = db.Query<SelfMadeProfitBillProduct_LoadBillDto>("Web_SearchPType_Bom", inParams).ToList();
                var procedures = db.Query<SelfMadeProfitBillProcedureFlow_LoadBillDto>("Web_SearchPType_Procedures_Bom", inParams).ToList();
                data.ProcedureFlows = new List<SelfMadeProfitBillProcedureFlow_LoadBillDto>();
                data.Details = new List<SelfMadeProfitBillDetail_LoadBillDto>();
                var now = DateTime.Now;
                data.LastEstimateTime = now;
                foreach (var itemProduct in data.Products)
                {
                    itemProduct.ID = 0;
                    // Only standard-BOM products (BomType 1) take the header default tax and
                    // discount. Other types keep the values returned by the procedure.
                    if(itemProduct.BomType==1)
                    {
                        itemProduct.Tax = bill_Base.Tax;
                        itemProduct.Discount = bill_Base.Discount;
                    }
                    
                    itemProduct.SID = bill_Base.SID;//赋值SID

                    itemProduct.LastEstimateTime = now;
                    // The position of the product in the list becomes its ShowOrder, __RowIndex
                    // and RelativeProductRowID. Materials and procedures created below reuse that
                    // RelativeProductRowID to point back at this product.
                    itemProduct.ShowOrder = data.Products.IndexOf(itemProduct);
                    itemProduct.__RowIndex = itemProduct.ShowOrder;
                    itemProduct.RelativeProductRowID = itemProduct.ShowOrder;
                    #region 自动展开物料
                    // The expansion depth is read from user config for each product. A value of 0,
                    // or no row at all, is treated as 100 levels.
                    var expandlevel = db.QueryFirstOrDefault<int>("select value from sys_userconfig where configname = 'materialexpandlevel'"); //物料展开层级
                    if (expandlevel == 0)
                        expandlevel = 100;
                    var materials = GetMaterialsByBomID(itemProduct.PID, itemProduct.BomID, itemProduct.BomType, expandlevel, db);
                    foreach (var itemDetail in materials)
                    {
                        itemDetail.ID = 0;
                        itemDetail.RelativeProductRowID = itemProduct.RelativeProductRowID;
                        itemDetail.LastEstimateTime = now;
                        itemDetail.PUserCode = itemProduct.UserCode;
                        itemDetail.PFullName = itemProduct.FullName;
                        itemDetail.SID = bill_Base.SID;
                        // ParBomQty stores the product quantity. BomQty keeps the unrounded UseQty
                        // from the BOM before it is rounded below.
                        itemDetail.ParBomQty = itemProduct.Qty;
                        itemDetail.BomQty = itemDetail.UseQty;
                        // The net quantity strips loss from the gross usage. For example, UseQty
                        // 105 with LossRate 5 gives 105 / 1.05 = 100.
                        itemDetail.Qty = itemDetail.UseQty / ((decimal)itemDetail.LossRate / 100 + 1);
                        itemDetail.Qty = itemDetail.Qty.ToQty();
                        itemDetail.UseQty = itemDetail.UseQty.ToQty();
                    }
                    #endregion
                    data.Details.AddRange(materials);
                    // Procedures are taken from the product's BOM when any exist. Otherwise the
                    // product's own procedure flows (ProcedureFlowID > 0) are used, ordered by
                    // ShowOrder.
                    var fp = procedures.Where(t => t.BomID == itemProduct.BomID && t.BomType == itemProduct.BomType).OrderBy(t => t.ShowOrder).ToList();
                    if (fp.Count <= 0)
                        fp = procedures.Where(t => t.PID == itemProduct.PID && t.ProcedureFlowID>0).OrderBy(t => t.ShowOrder).ToList();
                    foreach (var itemProdure in fp)
                    {
                        // Each procedure is cloned, so one procedure row used by several products
                        // becomes a separate row for each, with that product's quantity and row
                        // link.
                        SelfMadeProfitBillProcedureFlow_LoadBillDto newPro = ObjectClone.Clone<SelfMadeProfitBillProcedureFlow_LoadBillDto>(itemProdure);
                        newPro.ID = 0;
                        newPro.RelativeProductRowID = itemProduct.RelativeProductRowID;
                        // Procedure row numbers run across the whole bill, so the first product's
                        // procedures take 0, 1 and so on, and the next product's procedures
                        // continue from there.
                        newPro.__RowIndex = data.ProcedureFlows.Count;
                        newPro.ShowOrder = newPro.__RowIndex;
                        newPro.Qty = itemProduct.Qty;
                        newPro.LastEstimateTime = now;
                        newPro.SID = bill_Base.SID;//赋值SID
                                                //  原始预估数=标准加工工时*单位加工工价*原始预估数
                        if (newPro.PricingType == (int)ProcedurePricingType.PRODUCTION)
                        {
                            newPro.CostTotal = newPro.Hour * newPro.CostPrice * newPro.Qty;
                        }
                        else
                        {
                            newPro.Hour = null;
                            newPro.CostTotal = newPro.CostPrice * newPro.Qty;
                        }
                        if (newPro.CostTotal != null)
                            newPro.CostTotal = newPro.CostTotal.Value.ToTotal();
                        data.ProcedureFlows.Add(newPro);
                    }
                }
                #region 价格来源
                // Asks the public service for cost prices for every material's PID and UID at
                // once. The results are matched back on PID and UID.
                var materialPriceList = data.Details.Select(t => new PtypeCostPriceDto { PID = t.PID, UID = t.UID, CostPrice = null }).ToList();
                materialPriceList = appService.GetProfitCostPrice(materialPriceList);
                foreach (var material in data.Details)
                {
                    // Materials with no price entry keep their CostPrice, CostTotal and
                    // PriceSource unchanged.
                    var price = materialPriceList.Find(t => t.PID == material.PID && t.UID == material.UID);
                    if (price != null)
                    {
                        material.CostPrice = price.CostPrice;
                        // The cost uses the rounded gross usage: UseQty 105 × price 2 gives 210.
                        material.CostTotal = material.UseQty * material.CostPrice;
                        if (material.CostTotal != null)
                            material.CostTotal = material.CostTotal.Value.ToTotal();
                        material.PriceSource = price.PriceSource;
                    }
                }
                #endregion
                // Runs after material pricing and procedure costing, because it sums those
                // CostTotals into each product.
                CalcProductCostPrice(data);
                // All product IDs are 0 at this point, so MultGoodsStocksQTYAndVirtualStockQty
                // numbers them 0..n-1 and keys the stock map by those numbers.
                var product_stockData = this.MultGoodsStocksQTYAndVirtualStockQty(data);
                data.Products.ForEach(item =>
                {
                    item.InOrOut = 0;
                    PtypeStockDto stockData;
                    if (product_stockData.TryGetValue(item.ID, out stockData))
                    {
                        item.AccountQty = stockData.AccountQTY;
                    }
                });
                data.Products.ForEach(item =>
                {
                    // IDs are reset after the stock lookup so the products save as new rows.
                    item.ID = 0;
                });
                if (BomTypes != null && BomTypes.Count > 0)
                {
                    //处理来源
                    var type = BomTypes[0].bomtype;
                    // A first entry of type 1 marks the draft with ImportType -887 and the
                    // standard-BOM source on every material.
                    if (type == 1)
                    {
                        data.ImportType = -887;
                        data.Details.ForEach(item =>
                        {
                            item.MaterialSource = "标准BOM";
                        });
                    }
                    // A first entry of type 2 takes the currency and exchange rate from the first
                    // product, sets ImportType -886, and labels the materials with the order-BOM
                    // source.
                    if (type == 2)
                    {
                        //设置汇率、往来币别
                        data.CID = data.Products[0].CID;
                        data.Rate = data.Products[0].Rate;
                        data.ImportType = -886;
                        data.Details.ForEach(item =>
                        {
                            item.MaterialSource = "订单BOM";
                        });
                    }
                }
                return data;
            }
        }
        #endregion
        #region 计算产品成本价
        /// <summary>
        /// Recomputes each product's cost and profit from the material and procedure rows that
        /// share its RelativeProductRowID. CostTotal is material total plus procedure total, and it
        /// is null only when both are null. Unit costs are totals divided by Qty and skipped when
        /// Qty is 0. Profit is DiscountTotal minus CostTotal, and ProfitRate is Profit /
        /// DiscountTotal × 100. For example, materials 300 plus procedures 100 give 400; with Qty
        /// 20 the CostPrice is 20; with DiscountTotal 500 the Profit is 100 and the rate is 20.
        /// </summary>
        public void CalcProductCostPrice(SelfMadeProfitBillIndex_LoadBillDto dto)
        {
            foreach (var item in dto.Products)
            {
                var relativeid = item.RelativeProductRowID;
                // Summing happens only when at least one material in the whole bill has a cost. A
                // product with no materials of its own then gets a sum of 0 rather than null.
                if (dto.Details.Exists(t => t.CostTotal != null))
                {
                    item.MaterialCostTotal = dto.Details.Where(t => t.RelativeProductRowID == relativeid).Sum(t => t.CostTotal);
                }
                else
                {
                    item.MaterialCostTotal = null;
                    item.MaterialCostPrice = null;
                    if (item.Qty != 0)
                    {
                        if (item.MaterialCostTotal != null)
                        {
                            item.MaterialCostPrice = item.MaterialCostTotal / item.Qty;
                            item.MaterialCostPrice = ((decimal)item.MaterialCostPrice).ToQty();
                        }
                    }
                }
                // Procedure totals follow the same rule: they are summed when any procedure in the
                // bill has a cost, and are null for every product otherwise.
                if (dto.ProcedureFlows.Exists(t => t.CostTotal != null))
                {
                    item.ProcedureCostTotal = dto.ProcedureFlows.Where(t => t.RelativeProductRowID == relativeid).Sum(t => t.CostTotal);
                    if (item.Qty != 0)
                    {
                        if (item.ProcedureCostTotal != null)
                        {
                            item.ProcedureCostPrice = item.ProcedureCostTotal / item.Qty;
                            item.ProcedureCostPrice = ((decimal)item.ProcedureCostPrice).ToQty();
                        }
                    }
                }
                else
                {
                    item.ProcedureCostTotal = null;
                    item.ProcedureCostPrice = null;
                }
                // A missing part counts as 0 here. The next line restores null when both parts are
                // missing, so a product with no cost data keeps a null CostTotal.
                item.CostTotal = (item.MaterialCostTotal ?? 0) + (item.ProcedureCostTotal ?? 0);//目标成本总额(原始预估) = 	物料价格预估总计 + 加工费预估总计
                if (item.MaterialCostTotal == null && item.ProcedureCostTotal == null)
                    item.CostTotal = null;
                // A Qty of 0 skips every unit-cost division, and the unit costs keep whatever
                // values they had.
                if (item.Qty != 0)
                {
                    if (item.MaterialCostTotal != null)
                    {
                        item.MaterialCostPrice = item.MaterialCostTotal / item.Qty;
                        item.MaterialCostPrice = ((decimal)item.MaterialCostPrice).ToQty();//精度丢失导致金额出现差异
                    }
                    if (item.ProcedureCostTotal != null)
                    {
                        item.ProcedureCostPrice = item.ProcedureCostTotal / item.Qty;
                        item.ProcedureCostPrice = ((decimal)item.ProcedureCostPrice).ToQty();
                    }
                    if (item.CostTotal != null)
                    {
                        // The unit cost is rounded with ToQty, so CostPrice × Qty can differ
                        // slightly from CostTotal.
                        item.CostPrice = item.CostTotal / item.Qty;//目标成本单价(原始预估) = 目标成本总额(原始成本) / 原始预估数
                        item.CostPrice = ((decimal)item.CostPrice).ToQty();//精度丢失导致金额出现差异
                    }
                }
                // A null CostTotal counts as 0, so a product with no cost data shows its whole
                // DiscountTotal as profit.
                item.Profit = item.DiscountTotal -(item.CostTotal??0);//毛利金额 = 含折扣总计-目标成本总额(原始预估)
                item.Profit = item.Profit.ToTotal();
                //毛利率 = 毛利金额/含折扣总计*100
                if (item.DiscountTotal != 0)
                    item.ProfitRate = item.Profit / item.DiscountTotal * 100;
                else
                    item.ProfitRate = 0;
                // A DiscountTotal of 0 gives a rate of 0 instead of a division by zero. The rate
                // is then rounded with ToTranslateRateDecimal.
                item.ProfitRate = item.ProfitRate.ToTranslateRateDecimal();
            }
        }
        #endregion
    }
}
