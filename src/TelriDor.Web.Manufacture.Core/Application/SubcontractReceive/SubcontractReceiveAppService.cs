/*
 * Loads a document's header, material rows and product rows through three stored procedures, then
 * fills in user-defined fields, multi-account details, serial columns and per-row quantities from
 * other services. LoadBill does this for one document and also copies receivable and payable
 * balances onto it. BacthPrintBill repeats the sequence for a list of IDs on one shared
 * connection, with the document type fixed. The two private helpers turn the material or product
 * rows into PtypeStockDto requests for PublicAppService. Each returns a dictionary keyed by the
 * row's ID, which the load methods match against each row.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Serial;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    /// <summary>
    /// 外协收货 业务处理类
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_RECEIVEBILL_VCHTYPE")]
    public partial class SubcontractReceiveAppService : BillBaseAppProvider, ISubcontractReceiveAppService
    {
        /// <summary>
        /// Domain service whose FillInfo completes the product rows on the caller's open connection
        /// before they are attached to the document.
        /// </summary>
        protected readonly ISubcontractReceiveDoMainService domainService;

        protected BillAppUtils billAppUtils;  //单据通用处理类

        public IPublicAppService PublicAppService;

        private PTypeAsBillAppService ptypeAsBillApp;


        protected IGalbeniaObjectMapper _mapper;

        private SubContract_ReceiveBillSavePassProvider savePassProvider;

        /// <summary>
        /// Every load method opens its connection through this factory. It is set from the
        /// configuration in the constructor, but its public setter lets it be replaced afterwards.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        public SubcontractReceiveAppService(IBillAppConfiguration configuration, ISubcontractReceiveDoMainService domainService, IPublicAppService publicAppService, SubContract_ReceiveBillSavePassProvider savePassProvider)
            : base(configuration)
        {
            // Must be assigned before BillAppUtils is built on the next lines, because that helper
            // receives the factory in its constructor.
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            this.billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
            this.PublicAppService = publicAppService;

            this.savePassProvider = savePassProvider;

            // Taken from the container rather than from the constructor parameters, so its
            // registration must exist when this service is built.
            this.ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();


            _mapper = IocInstance.Resolve<IGalbeniaObjectMapper>();
        }

        /// <summary>
        ///  载入单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SubcontractReceiveBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            var bill = new SubcontractReceiveBillIndex_LoadBillDto();
            using (var db = dbFactory.Create())
            {
                // The header procedure takes Id and BillType, while the two row procedures below
                // take the same ID as FID.
                string sql = "[Web_SubcontractIndexQuery_Receive]";
                // FirstOrDefault returns null when no header row matches. That case is reported as
                // a missing document, so the ID and type must name an existing document.
                bill = db.Query<SubcontractReceiveBillIndex_LoadBillDto>(sql, new { Id = input.BillNumberID, BillType = (int)input.BillType }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (bill == null)
                    throw new FatalException("单据不存在！");
                // Out-of-range warning days are cleared. For example, 9999 becomes null, -3
                // becomes null, and 5 stays 5.
                bill.AlertDay = bill.AlertDay == 9999 || bill.AlertDay < 0 ? null : bill.AlertDay;
                sql = "[Web_SubcontractReceiveDetailsQuery]";
                var materiallist = db.Query<SubcontractReceiveBill_Material_LoadBillDto>(sql, new { FID = input.BillNumberID, BillType = (int)input.BillType }, commandType: CommandType.StoredProcedure).ToList();
                bill.details = materiallist;
                sql = "[Web_SubcontractReceiveProductsQuery]";
                var p_list = db.Query<SubcontractReceiveBill_Product_LoadBillDto>(sql, new { FID = input.BillNumberID, BillType = (int)input.BillType }, commandType: CommandType.StoredProcedure).ToList();
                // FillInfo works on the product list in place, using the same connection, before
                // the list is attached to the document.
                this.domainService.FillInfo(db, p_list);
                bill.products = p_list;
                bill.details = materiallist;
                bill.products = p_list;

                // The grid mode comes from the current user's configuration, not from the stored
                // document.
                bill.GridType = this.userConfig.Gridtype; //单据数据网格模式


                //自订义项数据绑定
                var queryUserDefineData = new QueryBillUserDefineDataProvider();
                // The selector is built from the header's own IDs, so UserDefineIndexDataBind can
                // write the header-level user-defined values back onto the same document object.
                QueryBillSelectorIndexDto dto = new QueryBillSelectorIndexDto()
                {
                    BillNumberId = bill.BillNumberID,
                    BillType = bill.BillType,
                    DId = bill.DID,
                    EId = bill.EID,
                    KId = bill.KInId,
                    BId = bill.Bid,
                    DealBId = bill.DealBid
                };
                queryUserDefineData.UserDefineIndexDataBind(dto, bill);

                // 多账户
                var multAccountQueryParams = new MultipleAccountQueryParams
                {
                    AId = bill.AId,
                    BillnumberId = bill.BillNumberID,
                    BillType = (int)bill.BillType,
                    IfMulAccount = bill.IfMulAccount == true ? 1 : 0
                };
                // A null or false IfMulAccount is sent as 0 and only true is sent as 1. The
                // service is resolved on every call.
                bill.MultAType = this.IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(db, multAccountQueryParams);

                //---往来欠款信息---
                var appliAmountDto = PublicAppService.GetBtypeArapInfo(bill.Bid, bill.SID, bill.Cid, base.Configuration.BillType);
                bill.ARTotal = appliAmountDto.ARTotal;
                bill.APTotal = appliAmountDto.APTotal;
                bill.PreARTotal = appliAmountDto.PreARTotal;
                bill.PreAPTotal = appliAmountDto.PreAPTotal;
                bill.AparBalance = appliAmountDto.AparBalance;

                //自订义项处理---获取完整的自订义项
                var queryUserDefineDetailsData = new QueryBillUserDefineDetailsDto();
                queryUserDefineDetailsData.BillNumberId = bill.BillNumberID;
                queryUserDefineDetailsData.BillType = bill.BillType;
                // This overload is called without the open connection, whereas the batch path
                // passes db to GetDetailsDataList.
                IList<BillUserDefineEntity> getDetails = queryUserDefineData.GetDetailsData(queryUserDefineDetailsData);

                //获取序列号
                var serPro = new SerialProvider();
                // The serial lookup takes the document ID as a string and the type from the input.
                var serialList = serPro.GetSerialColumns(new SerialProvider_InParams { BillNumberId = input.BillNumberID.ToString(), billtype = input.BillType });
                //获取多商品外协数量
                var material_stockData = MultGoodsSubcontractQty(bill, false);
                bill.details.ForEach(item =>
                {
                    // Materials are marked 1 and products 0. The same flag is passed to
                    // SetSerialColumns, so serial columns are bound to the matching side.
                    item.InOrOut = 1;
                    SetUserDefineDetailsDataBinder(getDetails, item);
                    serPro.SetSerialColumns(serialList, item, 1);
                    PtypeStockDto keydata;
                    // A row with no entry in the result keeps whatever SubcontractQty the
                    // procedure returned.
                    if (material_stockData.TryGetValue(item.ID, out keydata))
                    {
                        item.SubcontractQty = keydata.SubcontractQty.Value;
                    }
                });

                //获取 多商品账面量
                var product_stockData = MultGoodsStocksQTYAndVirtualStockQty(bill);
                bill.products.ForEach(item =>
                {
                    item.InOrOut = 0;
                    SetUserDefineDetailsDataBinder(getDetails, item);
                    serPro.SetSerialColumns(serialList, item, 0);
                    PtypeStockDto keydata;
                    // A product row with no matching key keeps its loaded AccountQty.
                    if (product_stockData.TryGetValue(item.ID, out keydata))
                    {
                        item.AccountQty = keydata.AccountQTY;
                    }
                });
                return bill;
            }
        }

        /// <summary>
        ///  批量打印载入单据
        /// </summary>
        /// <param name="billNumberIDList"></param>
        /// <returns></returns>
        public List<SubcontractReceiveBillIndex_LoadBillDto> BacthPrintBill(BillNumberIdDto billNumberIDList)
        {
            var list = new List<SubcontractReceiveBillIndex_LoadBillDto>();
            // The input carries only IDs, so every document in the batch is queried with this one
            // fixed type.
            var iBillType = 804;
            using (var db = dbFactory.Create())
            {
                // Each ID is loaded in order on one shared connection. If an ID has no header row,
                // the whole batch fails as a missing bill, and no partial list is returned.
                for (int i = 0; i < billNumberIDList.BillNumerId.Count; i++)
                {
                    var billNumberID = billNumberIDList.BillNumerId[i];
                    var bill = new SubcontractReceiveBillIndex_LoadBillDto();
                    string sql = "[Web_SubcontractIndexQuery_Receive]";
                    bill = db.Query<SubcontractReceiveBillIndex_LoadBillDto>(sql, new { Id = billNumberID, BillType = iBillType }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                    if (bill == null)
                        throw new FatalException("单据不存在！");
                    // Same clearing of warning days as in LoadBill: 9999 or any negative value
                    // becomes null.
                    bill.AlertDay = bill.AlertDay == 9999 || bill.AlertDay < 0 ? null : bill.AlertDay;
                    sql = "[Web_SubcontractReceiveDetailsQuery]";
                    var materiallist = db.Query<SubcontractReceiveBill_Material_LoadBillDto>(sql, new { FID = billNumberID, BillType = iBillType }, commandType: CommandType.StoredProcedure).ToList();
                    bill.details = materiallist;
                    sql = "[Web_SubcontractReceiveProductsQuery]";
                    var p_list = db.Query<SubcontractReceiveBill_Product_LoadBillDto>(sql, new { FID = billNumberID, BillType = iBillType }, commandType: CommandType.StoredProcedure).ToList();
                    this.domainService.FillInfo(db, p_list);
                    bill.products = p_list;
                    bill.details = materiallist;
                    bill.products = p_list;
                    // Unlike LoadBill, this path does not look up receivable and payable balances,
                    // so ARTotal and the related fields keep what the header query returned.
                    bill.GridType = this.userConfig.Gridtype; //单据数据网格模式

                    //自订义项数据绑定
                    var queryUserDefineData = new QueryBillUserDefineDataProvider();
                    QueryBillSelectorIndexDto dto = new QueryBillSelectorIndexDto()
                    {
                        BillNumberId = bill.BillNumberID,
                        BillType = bill.BillType,
                        DId = bill.DID,
                        EId = bill.EID,
                        KId = bill.KInId,
                        BId = bill.Bid,
                        DealBId = bill.DealBid
                    };
                    queryUserDefineData.UserDefineIndexDataBind(dto, bill);

                    // 多账户
                    var multAccountQueryParams = new MultipleAccountQueryParams
                    {
                        AId = bill.AId,
                        BillnumberId = bill.BillNumberID,
                        BillType = (int)bill.BillType,
                        IfMulAccount = bill.IfMulAccount == true ? 1 : 0
                    };
                    bill.MultAType = this.IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(db, multAccountQueryParams);

                    //自订义项处理---获取完整的自订义项
                    var queryUserDefineDetailsData = new QueryBillUserDefineDetailsDto();
                    queryUserDefineDetailsData.BillNumberId = bill.BillNumberID;
                    queryUserDefineDetailsData.BillType = bill.BillType;
                    // The shared connection is passed in, so the user-defined lookup for each
                    // document runs on the batch's connection.
                    IList<BillUserDefineEntity> getDetails = queryUserDefineData.GetDetailsDataList(queryUserDefineDetailsData, db);

                    //获取序列号
                    var serPro = new SerialProvider();
                    // The fixed type is cast to BillType for the serial provider, and the open
                    // connection is reused here too.
                    var serialList = serPro.GetSerialColumns(new SerialProvider_InParams { BillNumberId = billNumberID.ToString(), billtype = (BillType)iBillType }, db);

                    //获取多商品外协数量
                    var material_stockData = MultGoodsSubcontractQty(bill, false);
                    bill.details.ForEach(item =>
                    {
                        item.InOrOut = 1;
                        SetUserDefineDetailsDataBinder(getDetails, item);
                        serPro.SetSerialColumns(serialList, item, 1);
                        PtypeStockDto keydata;
                        if (material_stockData.TryGetValue(item.ID, out keydata))
                        {
                            item.SubcontractQty = keydata.SubcontractQty.Value;
                        }
                    });

                    //获取 多商品账面量
                    var product_stockData = MultGoodsStocksQTYAndVirtualStockQty(bill);
                    bill.products.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        SetUserDefineDetailsDataBinder(getDetails, item);
                        serPro.SetSerialColumns(serialList, item, 0);
                        PtypeStockDto keydata;
                        if (product_stockData.TryGetValue(item.ID, out keydata))
                        {
                            item.AccountQty = keydata.AccountQTY;
                        }
                    });

                    // A document is added only after all its enrichment succeeded. Any exception
                    // in a later ID discards the whole list.
                    list.Add(bill);
                }
            }
            return list;
        }

        /// <summary>
        /// 获取多商品账面量 ，序列号多单位
        /// </summary>
        /// <param name="dto"></param>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SubcontractReceiveBillIndex_LoadBillDto dto)
        {
            // An empty dictionary makes every TryGetValue in the callers miss, so rows keep their
            // loaded quantities.
            if (dto == null)
                return new Dictionary<int, PtypeStockDto>();

            var qtyList = dto.products;
            if (qtyList == null || qtyList.Count <= 0)
                return new Dictionary<int, PtypeStockDto>();


            var plist = new List<PtypeStockDto>();
            qtyList.ForEach(item =>
            {
                PtypeStockDto dtoitem = new PtypeStockDto();
                // The row ID is stored as the request's row index, and PublicAppService returns it
                // so results can be matched back to rows.
                dtoitem.__rowIndex = item.ID;
                dtoitem.PID = item.PID;
                dtoitem.BillType = dto.BillType;
                dtoitem.SID = dto.SID;
                // Products send their own warehouse and cargo IDs per row, while the
                // document-level BillType and SID are copied onto every request.
                dtoitem.KID = item.KID;
                dtoitem.ItemID = item.ItemID;
                dtoitem.ProduceDate = item.ProduceDate;
                dtoitem.ValidDate = item.ValidDate;
                dtoitem.CargoID = item.CargoId;
                dtoitem.GoodsNumber = item.GoodsNumber;
                dtoitem.BaseUnitID = item.Uid;
                plist.Add(dtoitem);
            });
            // ToDictionary throws if two results share a row index, so product row IDs must be
            // unique within the document.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// 获取多商品 外协数量
        /// 序列号多单位
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="isloadtask">是 单据载入，工单载入任务补料  是载入任务的时候 key行号 使用 物料列表下标</param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsSubcontractQty(SubcontractReceiveBillIndex_LoadBillDto dto, bool isloadtask = false)
        {
            if (dto == null)
                return new Dictionary<int, PtypeStockDto>();

            var qtyList = dto.details;
            if (qtyList == null || qtyList.Count <= 0)
                return new Dictionary<int, PtypeStockDto>();


            // With isloadtask true, keys are list positions instead of IDs. For example, rows with
            // IDs 10, 11 and 12 give keys 0, 1 and 2, and callers must then look up rows by index.
            var plist = qtyList.Select((item, index) => new PtypeStockDto
            {
                __rowIndex = isloadtask ? index : item.ID, // 是载入任务的时候 key行号 使用 物料列表下标
                PID = item.PID,
                BillType = dto.BillType,
                SID = dto.SID,
                DealBID = dto.DealBid,
                ItemID = item.ItemID,
                ProduceDate = item.ProduceDate,
                ValidDate = item.ValidDate,
                CargoID = 0,
                GoodsNumber = item.GoodsNumber,
                BaseUnitID = item.UID,
                MUID = item.MUID
            }).ToList();
            // As with products, duplicate row indexes in the result make ToDictionary throw. When
            // keys are IDs, material row IDs must therefore be unique.
            return PublicAppService.MultGoodsSubcontractQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);


        }

    }

}
