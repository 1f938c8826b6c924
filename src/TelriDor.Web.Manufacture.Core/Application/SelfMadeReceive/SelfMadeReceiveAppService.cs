/*
 * Loads self-made receive bills for viewing or batch printing, and also issues bill codes and
 * reads a product's fixed cost price. Each bill load opens one DbContext, reads the header,
 * material rows and product rows through three stored procedures, then fills each row with
 * workshop quantity, user-defined field values, serial columns and, for products, stock quantity.
 * Stock and workshop lookups build a PtypeStockDto list in which each row's ID goes into
 * __rowIndex. The returned results are then matched back to their rows by that ID. LoadBill and
 * BacthPrintBill repeat the same sequence, so a change to one usually belongs in both.
 */
using SerialDto = TelriDor.Web.Models.Serial.SerialDto;
using WebBillPublicService = TelriDor.Web.BillPublicService;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WebCore = TelriDor.Web.Core;
using Galbenia.Web.Script;
using GalbeniaDapper = TelriDor.DbConnection.CustomDapperExtensions;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using WebFrame = TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Models.Serial;
using Galbenia.Dependency;
using Galbenia.AutoMappers;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    /// <summary>
    /// 自制件入
    /// </summary>
    [IocServiceNamed("SELFMADE_RECEIVEBILL_VCHTYPE")]
    public partial class SelfMadeReceiveAppService : BillBaseAppProvider
        , ISelfMadeReceiveAppService
    {

        /// <summary>
        /// 数据操作
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        /// <summary>
        /// 数据操作领域
        /// </summary>
        protected readonly ISelfMadeReceiveDoMainService domainService;

        /// <summary>
        /// 工具类
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// 公用服务
        /// </summary>
        public IPublicAppService PublicAppService;

        /// <summary>
        /// 保存单据提交审核
        /// </summary>
        private ReceiveBillSavePassProvider savePassProvider;

        /// <summary>
        /// 对象映射
        /// </summary>
        protected IGalbeniaObjectMapper _mapper;

        /// <summary>
        /// Logger, defineManager, session and userConfig are not declared in this class; they come
        /// from the base type, which is built from the configuration first.
        /// </summary>
        public SelfMadeReceiveAppService(IBillAppConfiguration configuration,
            ISelfMadeReceiveDoMainService domainService, IPublicAppService publicAppService,
            ReceiveBillSavePassProvider savePassProvider)
            : base(configuration)
        {
            // The factory must be assigned before BillAppUtils is built below, because it is
            // passed into that constructor.
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            billAppUtils=new BillAppUtils(Logger,defineManager,dbFactory,session);
            this.savePassProvider = savePassProvider;
            this.PublicAppService = publicAppService;
            // The mapper is taken from the IoC container by an empty name rather than injected
            // through the constructor.
            _mapper = WebFrame.IocInstance.Resolve<IGalbeniaObjectMapper>("");
        }

        /// <summary>
        /// 获取编号
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetBillCode(GetBillCodeEntity code)
        {
            // Code generation is delegated entirely to the BillCodeManager held by billAppUtils.
            return billAppUtils.BillCodeManager.AlwaysGetBillCode(code);
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SelfMadeReceiveBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            SelfMadeReceiveBillIndex_LoadBillDto rtn;
            // Every query for this bill runs on this one context, which is disposed when the block
            // ends.
            using (IDbContext dbcontext = dbFactory.Create())
            {
                // FirstOrDefault yields null when no header row matches, and the steps below write
                // into rtn without a check, so the bill must exist.
                rtn = dbcontext.Query<SelfMadeReceiveBillIndex_LoadBillDto>("[Web_SelfMadeIndexQuery_Receive]"
                    , new { BNumberID = input.BillNumberID, vclasstype = (int)input.BillType },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();

                //查询单据主体
                List<SelfMadeReceiveBill_Material_LoadBillDto> details =
                dbcontext.Query<SelfMadeReceiveBill_Material_LoadBillDto>("[Web_SelfMadeReceiveDetailsQuery]",
                   new { BNumberID = input.BillNumberID, vclasstype = (int)input.BillType },
                commandType: CommandType.StoredProcedure).ToList();
                // Sets WorkShopQty on the material rows before they are attached to rtn.
                MultGoodsWorkShopsQTY(details);

                List<SelfMadeReceiveBill_Product_LoadBillDto> products =
       dbcontext.Query<SelfMadeReceiveBill_Product_LoadBillDto>("[Web_SelfMadeReceiveProductsQuery]",
              new { BNumberID = input.BillNumberID, vclasstype = (int)input.BillType },
       commandType: CommandType.StoredProcedure).ToList();

                // The domain service receives the same open context to add extra data to the
                // product rows.
                domainService.FillInfo(dbcontext, products);

                rtn.details = details;
                rtn.products = products;

                rtn.GridType = userConfig.Gridtype;

                //自定义字段绑定
                var iQueryBillUserDefineDataProvider = new QueryBillUserDefineDataProvider();
                QueryBillSelectorIndexDto billUserDefineDto = new QueryBillSelectorIndexDto();
                billUserDefineDto.BillNumberId = rtn.BillNumberID;
                billUserDefineDto.BillType = rtn.BillType;
                billUserDefineDto.DId = rtn.DID;
                billUserDefineDto.EId = rtn.EID;
                billUserDefineDto.KId = rtn.KInId;
                // Header-level user-defined fields are keyed by the IDs read from the loaded
                // header, not by the input values.
                iQueryBillUserDefineDataProvider.UserDefineIndexDataBind(billUserDefineDto, rtn);

                QueryBillUserDefineDetailsDto billUserDefineDetailsDto = new QueryBillUserDefineDetailsDto();
                billUserDefineDetailsDto.BillNumberId = rtn.BillNumberID;
                billUserDefineDetailsDto.BillType = rtn.BillType;
                // Detail-level user-defined data is fetched once per bill and reused for both
                // material and product rows below.
                var getDetails = iQueryBillUserDefineDataProvider.
                    GetDetailsData(billUserDefineDetailsDto);
                #region 序列号

                SerialProvider serPro = new SerialProvider();
                // Serial columns are loaded once for the whole bill; this call gets no context,
                // unlike the batch version.
                IList<SerialDto> serialList = serPro.GetSerialColumns(new SerialProvider_InParams()
                {
                    BillNumberId = input.BillNumberID.ToString(),
                    billtype = input.BillType
                });
                #endregion

                //查询物料表单体的自定义字段信息
                rtn.details.ForEach(item =>
                {
                    // Material rows are flagged 1 and product rows 0, and the same flag goes to
                    // SetSerialColumns so each row gets the serial data for its side.
                    item.InOrOut = 1;
                    #region 自定义字段绑定明细赋值
                    SetUserDefineDetailsDataBinder(getDetails, item);
                    #endregion

                    #region 序列号
                    serPro.SetSerialColumns(serialList, item, 1);
                    #endregion
                });

                // Must run after rtn.products is assigned above, since the helper reads the
                // product list from the bill object.
                Dictionary<int, PtypeStockDto> product_stockData = MultGoodsStocksQTYAndVirtualStockQty(rtn);

                //查询产品表单体的自定义字段信息
                rtn.products.ForEach(item =>
                {
                    item.InOrOut = 0;
                    #region 自定义字段绑定明细赋值
                    SetUserDefineDetailsDataBinder(getDetails, item);
                    #endregion

                    #region 序列号
                    serPro.SetSerialColumns(serialList, item, 0);
                    #endregion


                    PtypeStockDto keydata;
                    // Product rows with no stock result keep whatever AccountQty they were loaded
                    // with.
                    if (product_stockData.TryGetValue(item.ID, out keydata))
                    {
                        item.AccountQty = keydata.AccountQTY;
                    }
                });
            }
            return rtn;
        }

        /// <summary>
        /// 批量打印单据
        /// </summary>
        /// <param name="billNumberIDList"></param>
        /// <returns></returns>
        public List<SelfMadeReceiveBillIndex_LoadBillDto> BacthPrintBill(BillNumberIdDto billNumberIDList)
        {
            // The bill type is fixed here, whereas LoadBill takes it from its input.
            int billType = (int)TelriDor.Web.Models.BillType.SELFMADE_RECEIVEBILL_VCHTYPE;

            List<SelfMadeReceiveBillIndex_LoadBillDto> rtn = new List<SelfMadeReceiveBillIndex_LoadBillDto>();

            using (IDbContext dbcontext = dbFactory.Create())
            {
                // One result is added per ID, in input order; an empty ID list returns an empty
                // list after opening and closing the context.
                for (int i = 0; i < billNumberIDList.BillNumerId.Count; i++)
                {
                    // This new instance is replaced at once by the query result, which is null if
                    // the ID has no header row.
                    SelfMadeReceiveBillIndex_LoadBillDto rtnitem = new SelfMadeReceiveBillIndex_LoadBillDto();
                    var BillNumberID = billNumberIDList.BillNumerId[i];

                    rtnitem = dbcontext.Query<SelfMadeReceiveBillIndex_LoadBillDto>("[Web_SelfMadeIndexQuery_Receive]"
                        , new { BNumberID = BillNumberID, vclasstype = billType },
                        commandType: CommandType.StoredProcedure).FirstOrDefault();

                    //查询单据主体
                    List<SelfMadeReceiveBill_Material_LoadBillDto> details =
                    dbcontext.Query<SelfMadeReceiveBill_Material_LoadBillDto>("[Web_SelfMadeReceiveDetailsQuery]",
                       new { BNumberID = BillNumberID, vclasstype = billType },
                    commandType: CommandType.StoredProcedure).ToList();
                    MultGoodsWorkShopsQTY(details);

                    List<SelfMadeReceiveBill_Product_LoadBillDto> products =
dbcontext.Query<SelfMadeReceiveBill_Product_LoadBillDto>("[Web_SelfMadeReceiveProductsQuery]",
       new { BNumberID = BillNumberID, vclasstype = billType },
commandType: CommandType.StoredProcedure).ToList();

                    domainService.FillInfo(dbcontext, products);

                    rtnitem.details = details;
                    rtnitem.products = products;

                    rtnitem.GridType = userConfig.Gridtype;

                    //自定义字段绑定
                    var iQueryBillUserDefineDataProvider = new QueryBillUserDefineDataProvider();
                    QueryBillSelectorIndexDto billUserDefineDto = new QueryBillSelectorIndexDto();
                    billUserDefineDto.BillNumberId = rtnitem.BillNumberID;
                    billUserDefineDto.BillType = rtnitem.BillType;
                    billUserDefineDto.DId = rtnitem.DID;
                    billUserDefineDto.EId = rtnitem.EID;
                    billUserDefineDto.KId = rtnitem.KInId;
                    iQueryBillUserDefineDataProvider.UserDefineIndexDataBind(billUserDefineDto, rtnitem);

                    QueryBillUserDefineDetailsDto billUserDefineDetailsDto = new QueryBillUserDefineDetailsDto();
                    billUserDefineDetailsDto.BillNumberId = rtnitem.BillNumberID;
                    billUserDefineDetailsDto.BillType = rtnitem.BillType;
                    // Unlike LoadBill, the detail data and the serial columns below are read with
                    // the open context passed in.
                    var getDetails = iQueryBillUserDefineDataProvider.GetDetailsDataList(billUserDefineDetailsDto,
                        dbcontext);
                    #region 序列号

                    SerialProvider serPro = new SerialProvider();
                    IList<SerialDto> serialList = serPro.GetSerialColumns(new SerialProvider_InParams()
                    {
                        BillNumberId = BillNumberID.ToString(),
                        billtype = (TelriDor.Web.Models.BillType)billType
                    }, dbcontext);
                    #endregion

                    //查询物料表单体的自定义字段信息
                    rtnitem.details.ForEach(item =>
                    {
                        item.InOrOut = 1;

                        #region 自定义字段绑定明细赋值
                        SetUserDefineDetailsDataBinder(getDetails, item);
                        #endregion
                        #region 序列号
                        serPro.SetSerialColumns(serialList, item, 1);
                        #endregion
                    });

                    // Called after rtnitem.products is set, because the helper reads the products
                    // from the bill object.
                    Dictionary<int, PtypeStockDto> product_stockData = MultGoodsStocksQTYAndVirtualStockQty(rtnitem);

                    //查询产品表单体的自定义字段信息
                    rtnitem.products.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        #region 自定义字段绑定明细赋值
                        SetUserDefineDetailsDataBinder(getDetails, item);
                        #endregion

                        #region 序列号
                        serPro.SetSerialColumns(serialList, item, 0);
                        #endregion

                        PtypeStockDto keydata;
                        if (product_stockData.TryGetValue(item.ID, out keydata))
                        {
                            item.AccountQty = keydata.AccountQTY;
                        }
                    });

                    // Each bill is added only after all its rows have been filled.
                    rtn.Add(rtnitem);

                }
            }

            return rtn;
        }

        /// <summary>
        /// 根据 受托方ID（产品）查询单位的所有仓库的库存数、受托方所有仓库的在领数
        /// </summary>
        /// <param name="dto">单据（含产品列表）</param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SelfMadeReceiveBillIndex_LoadBillDto dto)
        {
            // A null bill or one with no products yields an empty dictionary, so callers never get
            // null.
            if (null == dto)
                return new Dictionary<int, PtypeStockDto>();

            List<SelfMadeReceiveBill_Product_LoadBillDto> products = dto.products;
            if (null == products || products.Count <= 0)
                return new Dictionary<int, PtypeStockDto>();

            List<PtypeStockDto> plist = new List<PtypeStockDto>();

            // Each product row becomes one request entry. It carries the row's goods, batch, date,
            // cargo and number fields, together with the header's bill type and SID. For example,
            // product rows with IDs 5 and 9 give two entries with __rowIndex 5 and 9.
            products.ForEach(item =>
            {
                PtypeStockDto dtoitem = new PtypeStockDto();
                dtoitem.__rowIndex = item.ID;
                dtoitem.PID = item.PID;
                dtoitem.BillType = dto.BillType;
                dtoitem.SID = dto.SID;  //受托方ID（产品)
                dtoitem.KID = item.KID;
                dtoitem.ItemID = item.ItemID;
                dtoitem.ProduceDate = item.ProduceDate;
                dtoitem.ValidDate = item.ValidDate;
                dtoitem.CargoID = item.CargoId;
                dtoitem.GoodsNumber = item.GoodsNumber;
                plist.Add(dtoitem);
            });
            // Results are keyed by __rowIndex, so the rows 5 and 9 above come back under keys 5
            // and 9; duplicate row IDs would make ToDictionary throw an ArgumentException.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(plist, false)
                 .ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// 取出固定成本价
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public decimal GetFixedCost(int pid)
        {
            using (IDbContext dbcontext = dbFactory.Create())
            {
                // The product ID is passed as a query parameter, and only the first row is read.
                IHashObject hashobject = dbcontext.SelectFirstRow(
                    @"SELECT FixedCostPrice FROM dbo.Bas_PType WHERE PID = @pid", new
                    {
                        pid = pid,
                    });
                //没有找到的话返回0
                if (hashobject == null)
                    hashobject = new HashObject();

                // Reads the price under the lowercase key from the returned row or from the empty
                // fallback object.
                return hashobject.GetValue<decimal>("fixedcostprice");
            }
        }

        /// <summary>
        /// 多货品车间库存数
        /// </summary>
        /// <param name="details"></param>
        public void MultGoodsWorkShopsQTY(List<SelfMadeReceiveBill_Material_LoadBillDto> details)
        {
            // The list is used without a null check, so callers must pass a list; an empty list
            // yields an empty request and no changes.
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            foreach (SelfMadeReceiveBill_Material_LoadBillDto item in details)
            {
                // Unlike the product helper, each entry takes WID and SID from its own row, not
                // from the bill header.
                PtypeStockDto pdto = new PtypeStockDto()
                {
                    ItemID = item.ItemID,
                    GoodsNumber = item.GoodsNumber,
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    WID = item.WID,
                    SID = item.SID,
                    PID = item.PID,
                    __rowIndex = item.ID
                };
                plist.Add(pdto);
            }

            // Results are indexed by the row ID placed in __rowIndex; two rows with the same ID
            // would make ToDictionary throw.
            var stockData = PublicAppService.MultGoodsWorkShopsQTY(plist)
                .ToDictionary(key => key.__rowIndex, keydata => keydata);

            details.ForEach(item =>
            {
                PtypeStockDto keydata;
                // Rows with no matching result keep their existing WorkShopQty.
                if (stockData.TryGetValue(item.ID, out keydata))
                {
                    item.WorkShopQty = keydata.WorkShopQty;
                }
            });
        }
    }
}
