using System.Collections.Generic;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using AutoMapper;
using System.ComponentModel.DataAnnotations;
using TelriDor.WCF.ClientProxyService;
using TelriDor.WCF.Extensions;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using TelriDor.WCF.Attribute;
using TelriDor.WCF;
using System.Web;
using TelriDor.Web.CommonModules;//读缓存 
using System.Data;
using TelriDor.Web.CommonModules.Applications.Bill.Service.BillDataCommon;
using TelriDor.Web.Core;
using TelriDor.Versions;
using TelriDor.WCF.PropertyMetadata;
using TelriDor.Web.CoreModules.Application.Retail;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Helpers;
using Galbenia.Extensions;
using Galbenia;
using TelriDor.Web.CommonModules.Applications.System.Service.PriceName;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Application.Common
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public interface IPublicAppService 
    {
        /// <summary>
        /// This flag is part of the contract, so it is settable state on the service instance, not
        /// a per-call argument. The NewBill(billtype, ifini) overload and GetLastOrNextBillInfo
        /// take the opening-balance choice explicitly instead, so callers of those should not rely
        /// on this property.
        /// </summary>
        bool _IsIni { get; set; }


        /// <summary>
        /// Both arguments are plain ints, and billType here is not the BillType enum used elsewhere
        /// in this interface. Swapping sid and billType still compiles, so keep the order.
        /// </summary>
        ACBillAtypeDto GetAtypeInfo(int sid, int billType);

        /// <summary>
        /// Takes no arguments, so the result cannot depend on bill type, partner or user input. Any
        /// filtering is left to the implementation or the caller.
        /// </summary>
        List<InvoiceModeDto> GetInvoiceMode();

        /// <summary>
        /// BID is the only input, so the tracking setting is resolved per partner id.
        /// </summary>
        int GetPriceTrackEnable(int BID);

        /// <summary>
        /// The date is passed as a string, and the other eight arguments are all ints. The compiler
        /// cannot catch a swapped SID, BID, DealBID, VIPID, PID, KID, UID or EID, so callers must
        /// keep this exact order. The result is an untyped hash, so callers read its keys by name.
        /// </summary>
        IHashObject GetPromotionPriceInfo(string BillDate, int SID, int BID, int DealBID, int VIPID, int PID, int KID, int UID, int EID);

        /// <summary>
        /// PID and DealBID are both ints, so swapping them compiles without error. Keep product
        /// first and dealing partner second.
        /// </summary>
        decimal GetBrandSaleDiscount(int PID, int DealBID);

        /// <summary>
        /// 根据往来单位获取往来账户信息
        /// </summary>
        /// <param name="bid">往来单位id</param>
        /// <returns></returns>
        YSYFTotalDto GetBtypeArapInfo(int bid,int sid,int cid,int billType);

        /// <summary>
        /// Same parameter list and return type as GetBtypeArapInfo, in the same order bid, sid,
        /// cid, billType. A change to one signature usually needs the matching change in the other.
        /// </summary>
        YSYFTotalDto GetBtypeNArapInfo(int bid,int sid,int cid,int billType);





        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        string GetBillCode(BillCodeDto bill);

        /// <summary>
        /// 根据往来单位获取默认员工信息
        /// </summary>
        /// <param name="bid">往来单位id</param>
        /// <returns></returns>
        EmployeeDto GetBtypeEmployeeInfo(int bid, int eid);

        /// <summary>
        /// 获取往来单位信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        BtypeDto GetBtypeInfo(int bid);

        /// <summary>
        /// 获取商品库位&商品&库房信息
        /// </summary>
        /// <param name="pid">商品</param>
        /// <param name="kid">库房</param>
        /// <returns></returns>
        CargoStockDto GetGoodsOnlyCargo(int pid, int kid,int itemid,BillType billtype= BillType.Undefined);

        /// <summary>
        /// Batch form of GetGoodsOnlyCargo. It takes a list of request objects and returns a list
        /// of output objects rather than one CargoStockDto per call. Unlike the single call, it has
        /// no bill type argument with a BillType.Undefined default.
        /// </summary>
        List<OutBatchGetGoodsOnlyCargoDto> BatchGetGoodsOnlyCargo(List<BatchGetGoodsOnlyCargoDto> dtos);

        #region 获取库存数量及工序数量
        /// <summary>
        /// 获取商品多个仓库实际库存数量&虚拟库存数量
        /// </summary>
        /// <param name="ptypeList">查询参数</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty
            (List<PtypeStockDto> ptypeList);

        /// <summary>
        /// This is the only stock-quantity query here that takes a DbContext. The caller supplies
        /// the connection and keeps ownership of it, so the lookup can run inside the caller's own
        /// unit of work. The sibling methods take only the list.
        /// </summary>
        List<PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty
           (List<PtypeStockDto> ptypeList, DbContext db);

        /// <summary>
        /// Same input and output types as MultGoodsStocksQTYAndVirtualStockQty. The two are
        /// distinguished only by name, so check which one a caller needs before swapping them.
        /// </summary>
        List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyAll
            (List<PtypeStockDto> ptypeList); 
        /// <summary>
        /// 批量查询库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsStocksQTY
            (List<PtypeStockDto> ptypeList);
        /// <summary>
        /// 批量查询期初库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsAllStocksQTY
            (List<PtypeStockDto> ptypeList);
        /// <summary>
        /// 批量查询存储期初库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsAllStocksQTYAndVirtualAllStockQty
            (List<PtypeStockDto> ptypeList);
        /// <summary>
        /// 获取多个仓库实际库存数量&虚拟库存数量--不根据日期取
        /// </summary>
        /// <param name="ptypeList">查询参数</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyNotDate
            (List<PtypeStockDto> ptypeList);
        /// <summary>
        /// 获取多个仓库实际库存数量&虚拟库存数量--不根据库位取
        /// </summary>
        /// <param name="ptypeList">查询参数</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyNotCargoID
            (List<PtypeStockDto> ptypeList);
        /// <summary>
        /// 获取多个仓库期初库存数量&虚拟库存数量--不根据日期取
        /// </summary>
        /// <param name="ptypeList">查询参数</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate
            (List<PtypeStockDto> ptypeList);

        /// <summary>
        /// 获取商品在车间的所有库存数量
        /// </summary>
        /// <param name="ptypeList">PID-商品编号 KID/WID-库房编号 BeginIniDate-期初库存-必填日期值</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsWorkShopsQTY
            (List<PtypeStockDto> ptypeList);
        /// <summary>
        /// 获取商品多个仓库虚拟库存数量
        /// </summary>
        /// <param name="ptypeList">查询参数</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsVirtualStockQty
            (List<PtypeStockDto> ptypeList);
        /// <summary>
        /// 获取商品多个仓库期初虚拟库存数量（期初库存只计算数量字段）
        /// </summary>
        /// <param name="ptypeList">查询参数</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsVirtualAllStockQty
            (List<PtypeStockDto> ptypeList);
        #endregion

        /// <summary>
        /// 根据系统参数-业务参数-获取员工信息
        /// </summary>
        /// <param name="eid">员工号</param>
        /// <returns></returns>
        EmployeeDto GetEmployeeInfo(int eid);

        /// <summary>
        /// 获取系统一天初
        /// </summary>
        /// <returns></returns>
        string GetOneDayBeginData();

        /// <summary>
        /// 获取多账户分配信息
        /// </summary>
        /// <param name="billnumberid">主单ID</param>
        /// <param name="billtype">单据类型</param>
        /// <returns>多账户分配信息</returns>
        List<ATypeDetailEntity> GetMultAtype(long billnumberid, int billtype);

        /// <summary>
        /// 获取商品附码数据源
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param);

       /// <summary>
       /// 获取结算账户中启用外币的账户详细信息
       /// </summary>
       /// <returns></returns>
        List<AcCurrencyDto> GetAccountCurrency();



        /// <summary>
        /// 获取商品价格方案
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        PriceStyleDto GetPriceStyle(int billType);

        /// <summary>
        /// 根据单据类型获取价格名称用于相应价格控制权限设置(不包含权限过滤)
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
       string GetPriceInfo(int billType);
        /// <summary>
        /// 得到价格方案中的销售价格名称
        /// </summary>
        /// <returns></returns>
       string GetAllSalePriceTypeList();
       /// <summary>
        /// 得到价格方案中已选择的销售价格名称，并且有权限查看的价格
        /// </summary>
        /// <returns></returns>
       string GetPriceTypeList();

       /// <summary>
       /// 得到价格方案中的购进价格名称
       /// </summary>
       /// <returns></returns>
       string GetAllBuyPriceTypeList();

       /// <summary>
       /// 得到价格方案中已选择的购进价格名称，并且有权限查看的价格
       /// </summary>
       /// <returns></returns>
       string GetBuyPriceTypeList();


        //获取科目是否被引用
        string GetAccounIsUse(string aids, string afullnames);

        /// <summary>
        /// 获取单据表头的自定义字段
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype);


        /// <summary>
        /// 获取基础资料标题数据(UD/UB/UPropert/SerType)
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        object GetBaseData(int typeid, string type);

        /// <summary>
        /// 业务初始化
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        BillHeaderDto NewBill(BillType billtype);

        /// <summary>
        /// 业务初始化
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="ifini">是否期初</param>
        /// <returns></returns>
        BillHeaderDto NewBill(BillType billtype,bool ifini);

        /// <summary>
        /// 重写业务初始化
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="billparams">单据默认初始值</param>
        /// <returns></returns>
        BillHeaderDto NewBill(BillType billtype, BillHeaderDto billparams);

        /// <summary>
        /// 单据类型列表
        /// </summary>
        /// <param name="excludeBillTypes">需要过滤的单据类型</param>
        /// <returns></returns>
        List<BillTypeDto> GetBillTypeList(List<BillType> excludeBillTypes = null);
        /// <summary>
        /// Takes one search input and returns a list, so a single choice can expand into several
        /// detail rows.
        /// </summary>
        List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType);




        /// <summary>
        /// 商品价格设置列表-成本价 货品-单件商品核算成本-成本价
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        decimal GetCostPrice(int PID, int KID, decimal Qty);
        /// <summary>
        /// 商品价格设置列表-成本价 货品-单件商品核算成本-成本价批量查询,用于列表模式提交
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        List<OutBatchGetCostPriceDto> BatchGetCostPrice(List<BatchGetCostPriceDto> dtos);
        /// <summary>
        /// 获取车间成本价-材料出库单-数量
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="WID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        decimal GetWorkShopCostPrice(int PID, int WID, decimal Qty);

        /// <summary>
        /// 获取商品单位信息(销售 零售 采购)
        /// </summary>
        /// <param name="pid">商品ID</param>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        PtypeUnitsDto GetPtypeUnitInfo(int pid, BillType billtype);

        /// <summary>
        /// Resolves the unit by its unit id (muid) instead of by bill type as GetPtypeUnitInfo
        /// does. Use this one when the exact unit is already known.
        /// </summary>
        PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid);

        /// <summary>
        /// List form of GetPtypeUnitInfo. One bill type applies to every pid in the list, so
        /// products needing different bill types need separate calls.
        /// </summary>
        List<PtypeUnitsDto> GetPtypeUnitInfoList(List<int> pidList, BillType billtype);


        /// <summary>
        /// Shares the query parameter type with GetPtypePrice, which returns a single
        /// PtypePriceDto. This one returns a list of price rows for the same query.
        /// </summary>
        List<PtypePriceDto> GetPtypePriceList(PtypePriceQueryParamsDto queryParam);

        /// <summary>
        /// 获取商品相关价格
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam);

        /// <summary>
        /// 加载订单单据信息
        /// </summary>
        /// <param name="orderIDs"></param>
        /// <returns></returns>
        List<OrderBillDto> LoadOrderBill(List<OrderBillIDDto> orderIDs, BillType billtype);

        /// <summary>
        /// 判断删除的操作员是否被使用
        /// </summary>
        /// <returns></returns>
        bool ValidEtypeIsDelete(int eid);

        /// <summary>
        /// 获取价格来源(0-系统价格,1-权限价格,2-往来价格,3-会员价格,4-品牌价格)
        /// </summary>
        /// <param name="priceSource">价格来源(int型)</param>
        /// <returns>价格来源(string型)</returns>
        string GetPriceSourceText(int priceSource);

        /// <summary>
        /// 获取价格来源(int型)
        /// </summary>
        /// <param name="priceSourceText">价格来源(0-系统价格,1-权限价格,2-往来价格,3-会员价格,4-品牌价格)</param>
        /// <returns>价格来源(int型)</returns>
        int GetPriceSourceText(string priceSourceText);


        /// <summary>
        /// 首次加载时取得所有隐藏控件的权限
        /// </summary>
        /// <param name="ModuleID">要检查的控件名称</param>
        /// <returns></returns>
        DataTable GetBillGridVisibleControlRight(string ModuleID, int EID);


        /// <summary>
        /// 首次加载时取得所有隐藏控件的权限
        /// </summary>
        /// <param name="ReportName">要检查的控件名称</param>
        /// <returns></returns>
        DataTable GetReportGridVisibleControlRight(string ReportName, int EID);

        /// <summary>
        /// 单据表格显示控制权限判断
        /// </summary>
        /// <param name="columname"></param>
        /// <returns></returns>
       bool GetBillGridVisibleControlAccurateRight(int BillType,string columname, int EID);
       


        #region 串号
        /// <summary>
        /// 获取串号动态列对象
        /// </summary>
        /// <param name="serialParam">查询参数</param>
        /// <returns></returns>
        List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam);

        /// <summary>
        /// 返回组合单的详细列表
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        List<CombinationDetailDto> QueryCombinationPtypeInfo(int pid);
        #endregion


        /// <summary>
        /// 往来单位收款天/付款天，往来票面到期天数，经销方式，售价方案
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        BtypeMonthDayDto GetBtypeMonthDay(int bid);


        /// <summary>
        /// 根据会员标识取会员信息
        /// </summary>
        /// <param name="vipid"></param>
        /// <returns></returns>
        VipCardInfoDto GetBillVIPInfo(int vipid);

        #region 日成本核算
        /// <summary>
        /// 日成本核算
        /// </summary>
        /// <returns></returns>
        bool AllowDateGoodsnumberCosting();
        /// <summary>
        /// 取库存成本价
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <param name="PriceDot"></param>
        /// <returns></returns>
        decimal GetStockCostPrice(int pid, int kid, int PriceDot);

        /// <summary>
        /// 获取价格
        /// </summary>
        /// <param name="param">参数parastr</param>
        /// <returns></returns>
        IHashObject GetRowPriceFormPriceRule(IHashObject param);
        #endregion

        #region 获取串号
        /// <summary>
        /// 获取串号
        /// </summary>
        /// <param name="kid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        string GetAllSerialInfos(int kid, int pid);
        #endregion

        #region 使用红字打印的情况下是否需要打印提示语
        /// <summary>
        /// 是否需要打印提示语
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="flag">1=检查红冲2=检查带批打印签字</param>
        /// <returns></returns>
        bool IsPrintTipRequired(int billtype, int flag);
        /// <summary>
        /// 单据金额计算，根据开关将单据从内存恢复到数据库
        /// </summary>
        /// <param name="data"></param>
        void SetBillPhysicalMemory(object data);

        /// <summary>
        /// 获取客户代码
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        IHashObject GetCustomerCode(int bid,int pid);

        /// <summary>
        /// 校验商品辅助单位的合法性
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="uid"></param>
        /// <returns></returns>
        IHashObject CheckPtypeUnit(int pid, int uid);
        /// <summary>
        /// 附码码输入验证
        /// </summary>
        /// <param name="inputCode">输入的码信息</param>
        /// <returns></returns>
        List<PtypeCodeDto> GetPTypeCode(string inputCode);

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        string GetBillCode(int billType,
           string szMonth, string szDay, string billdate,
           string szBillFlag, int sid, long billNumberId, string dfullname,
           string markerName = "", string dealBName = "", bool needUpdateCodeSeed = false);

        #endregion

        /// <summary>
        /// 检查折扣率
        /// </summary>
        /// <param name="discount"></param>
        /// <returns></returns>
        TelriDor.ResultInfo CheckDiscount(BillType billtype, decimal discount);

        /// <summary>
        /// 获取明细列表, 补货填价 客供料
        /// </summary>
        /// <param name="list">查询参数列表</param>
        /// <param name="param">单据主单信息</param>
        /// <param name="billtype">单据类型 如果当前单据入口是零售 传16 销售传6</param>
        /// <returns></returns>
        List<OutPtypePriceStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> list, BillHeaderDto param, int billtype = 0);

        /// <summary>
        /// 串号查询 不以匹配串号属性过滤  普通单据用
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin);
        /// <summary>
        /// Takes and returns the same BillAssist type. Callers should use the returned object
        /// rather than assume the argument was filled in place.
        /// </summary>
        BillAssist GetBillAssist(BillAssist billAssist);

        /// <summary>
        /// 补单检索
        /// </summary>
        /// <param name="billtype">当前单据类型</param>
        /// <param name="dealbid">往来标识</param>
        /// <param name="pid">商品</param>
        /// <param name="serial">串号</param>
        /// <returns>补单数据</returns>
        DataTable LoadBackBillRefer(int billtype, int dealbid, int pid, string serial);

        #region 依主仓库返回对应的第一个库位
        /// <summary>
        /// 依主仓库返回对应的第一个库位
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        CargoStockDto GetStockAndDefaultCargo(int kid);
        /// <summary>
        /// 依仓库返回对应的第一个库位
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        CargoStockDto GetDefaultCargo(int kid);
        #endregion


        #region 获取有效天数,近效期管理必用
        /// <summary>
        /// 获取有效天数
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        int GetPtypeUsefullifeday(int pid);
        #endregion

        /// <summary>
        /// 批量查询商品数量
        /// </summary>
        /// <param name="ptypeList">查询参数</param>
        /// <param name="hasAccountqty">是否查询账面库存</param>
        /// <param name="hasFactqty">是否查询实物库存</param>
        /// <param name="hasWorkshopqty">是否查询车间数量</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsQty(List<PtypeStockDto> ptypeList, bool hasAccountqty, bool hasFactqty, bool hasWorkshopqty);

        /// <summary>
        /// 获取主单最新信息
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="billNumberID">主单ID</param>
        /// <param name="flag">0-下一张 1-第一张 2-上一张 3-末一张</param>
        /// <param name="IsIni">true-期初单据 false-业务单据</param>
        /// <returns></returns>
        DataTable GetLastOrNextBillInfo(BillType billtype, long billNumberID, int flag, bool IsIni);

        /// <summary>
        /// 加载临时数据，已订未出，可用库存等
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto);

        /// <summary>
        /// 取差价科目和摘要
        /// </summary>
        /// <returns></returns>
        IHashObject GetTranspositionCost();
        /// <summary>
        /// 表体定制
        /// </summary>
        /// <param name="configid"></param>
        /// <returns></returns>
        HashObjectList GetBillDiyColumns(string configid, int datatype);

        /// <summary>
        /// 系统-价格名称
        /// </summary>
        /// <param name="db"> 没有传指定DB上下文对象,方法内部创建,传了就直接用传入的对象</param>
        /// <returns></returns>
        HashObjectList GetPriceNameAll(DbContext db = null);

        /// <summary>
        /// 根据价格字段名称查询价格名称
        /// </summary>
        /// <param name="filedNames">价格字段名称</param>
        /// <param name="db"> 没有传指定DB上下文对象,方法内部创建,传了就直接用传入的对象</param>
        /// <returns></returns>
        HashObjectList GetPriceNameByFiledName(List<string> filedNames, DbContext db = null);

        /// <summary>
        /// 根据主键ID查询价格名称
        /// </summary>
        /// <param name="ids">主键ID</param>
        /// <param name="db"> 没有传指定DB上下文对象,方法内部创建,传了就直接用传入的对象</param>
        /// <returns></returns>
        HashObjectList GetPriceNameById(List<string> ids, DbContext db = null);

        /// <summary>
        /// 删除打印暂存数据
        /// </summary>
        /// <param name="billguid"></param>
        /// <returns></returns>
        int deletePrintBill(string billguid);

        /// <summary>
        /// 库房列表
        /// </summary>
        /// <returns></returns>
        IHashObjectList GetStockList();

        /// <summary>
        /// 指定仓库是否允许负库存
        /// </summary>
        /// <param name="kid">仓库ID</param>
        /// <returns></returns>
        bool GetStockAllowNegativeStock(int kid);


        #region 高开单据下次进入恢复上次业务
        /// <summary>
        /// 高开单据下次进入恢复上次业务
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        BillHeaderDto GetBillPhysicalMemory(BillType billtype, int eid);
        #endregion

    }
}
