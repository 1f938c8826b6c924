/*
 * Builds the transfer bill service and loads bills for display. The constructor resolves the
 * domain service, calculator and assistant-unit service from the container and takes the mapper
 * from the configuration; together with billAppUtils, these are the shared state the saving and
 * auditing methods use. LoadBill maps the domain entity to an output DTO, then enriches each
 * detail row with user-defined fields, serial columns, custom assistant units and stock
 * quantities. LoadAllotApplyBill does the same for application rows selected by order ids, without
 * serial or stock data. RedWord only forwards to BillAuditRedWord.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Core.Billings;
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos;
using Castle.Core;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBill
{
    /// <summary>
    /// 通用调拨单
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public partial class AllotBillAppService : BillBaseAppService, IAllotBillAppService
    {
        #region 声明 
        /// <summary>
        /// Supplies custom assistant units per product and converts a row quantity into them for
        /// each loaded detail row.
        /// </summary>
        PTypeAsBillAppService ptypeAsBillApp;
        /// <summary>
        /// Built in the constructor from the base class's logger, define manager, database factory
        /// and session; Auditing uses it to copy user-defined data into the audit request.
        /// </summary>
        protected BillAppUtils billAppUtils;
        public IAllotBillDomainService AllotBillDomainService { get; }
        public ICreateMapper mapper { get; set; }
        /// <summary>
        /// 通用计算器
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造基类
        /// </summary>
        /// <param name="configuration"></param>
        public AllotBillAppService(IBillAppConfiguration configuration)
            : base(configuration)
        {
            AllotBillDomainService = IocManager.Resolve<IAllotBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();

            // The mapper comes from the configuration passed to the base constructor, so every
            // method of this service maps through the same instance.
            mapper = Configuration.Maper;
            billAppUtils = new BillAppUtils(this.Logger, this.defineManager, Configuration.DBFactory, this.session);
        }
        #endregion

        #region 加载单据
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public AllotBillOutput LoadBill(long billNumberID)
        {
            AllotBillOutputEntity entity = this.AllotBillDomainService.LoadBill(billNumberID);
            AllotBillOutput dto = mapper.Map<AllotBillOutput>(entity);

            //加载自定义项
            var produceViewItems = dto.Details;
            //加载自定义项
            QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
            // Index-level user-defined data is bound inside a database context scope that is
            // disposed right after; the header's department, employee and outbound warehouse ids
            // are passed with the bill number and type.
            using (IocManager.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                QueryBillSelectorIndexDto indexDto = new QueryBillSelectorIndexDto
                {
                    BId = 0,
                    BillNumberId = dto.BillNumberID,
                    BillType = dto.BillType,
                    DealBId = 0,
                    DId = dto.DID,
                    EId = dto.EID,
                    KId = dto.KOutID
                };
                provider.UserDefineIndexDataBind<AllotBillOutput>(indexDto, dto);
            }

            var detailDto = new QueryBillUserDefineDetailsDto
            {
                BillNumberId = dto.BillNumberID,
                BillType = dto.BillType
            };
            // Detail user-defined values and serial columns are fetched once for the whole bill,
            // then matched to each row inside the loop.
            IList<BillUserDefineEntity> getDetails = provider.GetDetailsData(detailDto);

            var serPro = new SerialProvider();
            IList<Models.Serial.SerialDto> serialList = serPro.GetSerialColumns(new SerialProvider_InParams
            {
                BillNumberId = dto.BillNumberID.ToString(),
                billtype = dto.BillType
            });

            // With no detail rows, the stock, assistant and per-row binding steps are skipped, and
            // the DTO is returned with only header data enriched.
            if (produceViewItems.Count > 0)
            {
                // Stock figures are keyed by detail row ID and assistant units by product id, so
                // several rows of one product share the same assistant units.
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(dto);
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, (int)BillType.ALLOT_VCHTYPE);
                produceViewItems.ForEach(item =>
                {
                    provider.SetUserDefineDetailsDataBinder<AllotBillDetailOutput>(getDetails, item);
                    serPro.SetSerialColumns(serialList, item);

                    var detailAsssitant = new List<Assistant>();
                    // Rows whose product has no custom assistant units keep their mapped values;
                    // when units are found, Qty is also converted into those units for display.
                    if (assistant.TryGetValue(item.PID, out detailAsssitant))
                    {
                        item.CustomAssistantUnits = detailAsssitant;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, detailAsssitant);
                    }
                    PtypeStockDto stock;
                    // Rows without a stock entry keep whatever VirtualstockQty and AccountQty the
                    // mapping gave them.
                    if (stockData.TryGetValue(item.ID, out stock))
                    {
                        item.VirtualstockQty = stock.VirtualStockQTY;
                        item.AccountQty = stock.AccountQTY;
                    }
                });
            }
            return dto;


        }
        /// <summary>
        /// 获取商品批次库存数量、可销售数量  
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(AllotBillOutput dto)
        {
            // A null DTO or an empty detail list returns an empty dictionary without calling the
            // stock service.
            if (null == dto) return new Dictionary<int, PtypeStockDto>();
            var details = dto.Details;
            if (null == details || details.Count <= 0) return new Dictionary<int, PtypeStockDto>();
            var plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                var pm = new PtypeStockDto();

                // The row ID travels as __rowIndex so each result can be keyed back to its row;
                // KOutID and OutCargoID mean stock is requested for the outbound side of the
                // transfer.
                pm.__rowIndex = item.ID;
                pm.PID = item.PID;
                pm.BillType = dto.BillType;
                pm.SID = dto.SID;
                pm.KID = item.KOutID;
                pm.ItemID = item.ItemID;
                pm.ProduceDate = item.ProduceDate;
                pm.ValidDate = item.ValidDate;
                pm.CargoID = item.OutCargoID;
                pm.GoodsNumber = item.GoodsNumber;
                pm.BaseUnitID = item.UID;
                pm.MUID = item.MUID;
                pm.GoodsCostPrice = item.GoodsCostPrice;
                plist.Add(pm);
            });
            // ToDictionary throws on a repeated __rowIndex, so each detail ID must appear only
            // once among the returned results.
            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }
        #endregion

        #region 从出库通知生通用调拨单
        /// <summary>
        /// 从出库通知生通用调拨申请单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        [FrameWorks.Runtime.Validation.DataAnnotaions.IgnoreValidation]
        public AllotBillOutput LoadAllotApplyBill(long billNumberID, List<int> OrderIds)
        {
            // Same enrichment as LoadBill, but the user-defined index data is bound with the given
            // billNumberID and the application bill type instead of the loaded DTO's values.
            AllotBillOutputEntity entity = this.AllotBillDomainService.LoadAllotApplyBill(billNumberID, OrderIds);
            AllotBillOutput dto = mapper.Map<AllotBillOutput>(entity);

            //加载自定义项
            var produceViewItems = dto.Details;
            //加载自定义项
            QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
            using (IocManager.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                QueryBillSelectorIndexDto indexDto = new QueryBillSelectorIndexDto
                {
                    BId = 0,
                    BillNumberId = billNumberID,
                    BillType = BillType.ALLOT_APPLY_VCHTYPE,
                    DealBId = 0,
                    DId = dto.DID,
                    EId = dto.EID,
                    KId = dto.KOutID
                };
                provider.UserDefineIndexDataBind<AllotBillOutput>(indexDto, dto);
            }
            if (produceViewItems.Count > 0)
            {
                // Detail user-defined data is selected by OrderIds with BillNumberId 0, so it
                // follows the chosen application rows rather than a single bill.
                var detailDto = new QueryBillUserDefineDetailsDto
                {
                    BillNumberId = 0,
                    BillType = BillType.ALLOT_APPLY_VCHTYPE,
                    Ids = OrderIds
                };
                IList<BillUserDefineEntity> getDetails = provider.GetDetailsData(detailDto);
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, (int)BillType.ALLOT_APPLY_VCHTYPE);
                produceViewItems.ForEach(item =>
                {
                    provider.SetUserDefineDetailsDataBinder<AllotBillDetailOutput>(getDetails, item);
                    var detailAsssitant = new List<Assistant>();
                    if (assistant.TryGetValue(item.PID, out detailAsssitant))
                    {
                        item.CustomAssistantUnits = detailAsssitant;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, detailAsssitant);
                    }
                });
            }
            return dto;
        }
        #endregion

        #region 单据类型标志-红字条
        /// <summary>
        /// 单据类型标志-红字条
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <param name="skipconfirm">如果为true,则不强制用户操作</param>
        /// <returns></returns>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // A new BillAuditRedWord handles each call; skipconfirm is passed through unchanged
            // and its result is returned as is.
            return new BillAuditRedWord().RedWord(redWordParamsInput, skipconfirm);
        }
        #endregion
    }
}
