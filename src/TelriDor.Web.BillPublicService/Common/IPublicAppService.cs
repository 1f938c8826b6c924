using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.AuditDefine;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using Galbenia.Web;

namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    /// Shared lookup and setup contract used by the sales, purchase and production document
    /// services. Most members are keyed by entity IDs, such as bid for a trading partner, kid for a
    /// warehouse, pid for a product and eid for an employee, and they only read data unless an
    /// IDbContext or a Set method is passed in.
    /// </summary>
    public interface IPublicAppService
    {
        /// <summary>
        /// Flag read and written by callers alongside the IsIni / ifini parameters used elsewhere
        /// on this interface. It is instance state, so a shared instance carries the last value set
        /// into later calls.
        /// </summary>
        bool _IsIni { get; set; }
        /// <summary>
        /// 获取指定的往来-业务员信息
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        EmployeeDto GetBtypeEmployeeInfo(int bid, int eid);

        /// <summary>
        /// 获取指定的往来-仓管员信息
        /// </summary>
        /// <param name="wid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        EmployeeDto GetWtypeEmployeeInfo(int wid, int eid);

        /// <summary>
        /// 获取指定的往来单位信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        BtypeDto GetBtypeInfo(int bid);

        /// <summary>
        /// 查询所有仓库信息
        /// </summary>
        /// <returns></returns>
        List<StockDto> QueryStock();

        /// <summary>
        /// 获取商品的默认仓位
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <returns></returns>
        CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE);

        /// <summary>
        ///  批量获取商品库存数量和虚仓库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList, bool isSkipVirtualStock = false);

        /// <summary>
        /// 判断当前商品属性是否启动联动小计
        /// </summary>
        /// <returns></returns>
        int GetPriceTrackEnable(int BID);

        /// <summary>
        /// 获取单据信息 主要用在贸易往来单据上创建BillCode时候，自动往单据中插入字段
        /// billcode单据编号格式是： KP20181105006
        /// </summary>
        /// <returns></returns>
        IHashObject GetBillinfo(string billcode);

        /// <summary>
        /// 批量获取商品在各个仓库的数据
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList);

        /// <summary>
        /// 批量获取商品在各个生产车间数据
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsWorkShopsQTY(List<PtypeStockDto> ptypeList);

        /// <summary>
        /// 批量获取商品在各个委外加工商数据
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsSubcontractQty(List<PtypeStockDto> ptypeList);

        /// <summary>
        /// 是否启用检验
        /// </summary>
        /// <returns></returns>
        bool GetBuyQC();

        /// <summary>
        ///  批量获取商品虚仓库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList);

        /// <summary>
        ///  批量获取商品所有库存数量和所有虚仓库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsAllStocksQTYAndVirtualAllStockQty(List<PtypeStockDto> ptypeList);

        /// <summary>
        ///  批量获取商品所有库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsAllStocksQTY(List<PtypeStockDto> ptypeList);

        /// <summary>
        /// 获取委外仓库成本价
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="bid"></param>
        /// <returns></returns>
        decimal GetSubcontractStockCostPrice(int pid, int bid, int PriceDot);

        /// <summary>
        /// 查看员工信息
        /// </summary>
        /// <param name="eid">员工ID</param>
        /// <returns></returns>
        EmployeeDto GetEmployeeInfo(int eid);

        /// <summary>
        /// 获取今天凌晨0点的日期字符串
        /// </summary>
        /// <returns></returns>
        string GetOneDayBeginData();

        /// <summary>
        /// 打印页面判断当前帐户是否开启多币种
        /// </summary>
        /// <returns></returns>
        List<ATypeDetailEntity> GetMultAtype(long billnumberid, int billtype);

        /// <summary>
        /// 读取单据商品，为了显示商品编号维护的内容
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param);

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        string GetBillCode(BillCodeDto bill);

        /// <summary>
        /// 获取常用币种信息
        /// </summary>
        /// <returns></returns>
        List<AcCurrencyDto> GetAccountCurrency();

        /// <summary>
        /// 获取某个单据的折算方式信息
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        PriceStyleDto GetPriceStyle(int billType);

        /// <summary>
        /// 获取指定往来单位的单价，用于订单及看板录单时价格的获取
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        string GetPriceInfo(int billType);

        #region 获取选中价格
        /// <summary>
        /// 获取所有销售价格类别清单
        /// </summary>
        /// <returns></returns>
        string GetAllSalePriceTypeList();

        /// <summary>
        /// 获取销售价格类别清单
        /// </summary>
        /// <returns></returns>
        string GetPriceTypeList();

        /// <summary>
        /// 获取所有采购价格类别清单
        /// </summary>
        /// <returns></returns>
        string GetAllBuyPriceTypeList();

        /// <summary>
        /// 获取采购价格类别清单
        /// </summary>
        /// <returns></returns>
        string GetBuyPriceTypeList();
        #endregion

        /// <summary>
        /// 获取商品的单位信息
        /// </summary>
        /// <param name="pid">商品编号</param>
        /// <param name="uid">单位编号</param>
        /// <returns>1:单位数量控制 2:是否允许小数 0:所有信息</returns>
        IHashObject CheckPtypeUnit(int pid, int uid);

        /// <summary>
        /// 获取银行或币种是否被使用过的情况
        /// </summary>
        /// <param name="aids"></param>
        /// <returns></returns>
        string GetAccounIsUse(string aids, string afullnames);

        /// <summary>
        /// 读取当前用户可操作的头部自定义数据
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype);




        /// <summary>
        /// 获取基础资料
        /// </summary>
        /// <param name="typeid">是辅助资料（100）还是主辅资料（10000）
        /// <para>需要查看ModelProps.cs文件，如：辅助资料100，如果是其他则需要添加相应类型（typeid不能是0）</para>
        /// </param>
        /// <param name="type">列如：ktype、ptype等后台ModelProps.cs定义的资料数据类型</param>
        /// <returns></returns>
        object GetBaseData(int typeid, string type);

        /// <summary>
        /// 〖3筛查功能〗根据筛查条件获取商品的明细详情
        /// </summary>
        /// <param name="inSearchPType">输入参数</param>
        /// <returns></returns>
        List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType);


        /// <summary>
        /// 获取商品的价格：支持手机端
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam);


        /// <summary>
        /// 获取商品信息，需要windows\content的2级权限
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        PTypeInfoDto GetPTypeInfo(int PID);

        /// <summary>
        /// 获取单个商品的成本价
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <returns></returns>
        decimal GetCostPrice(int PID, int KID, decimal Qty);

        /// <summary>
        /// 批量获取成本价
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        IHashObjectList GetCostPriceBatch(List<PtypeKtypeDto> dto);

        /// <summary>
        /// 获取单个商品的生产成本价
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <returns></returns>
        decimal GetWorkShopCostPrice(int PID, int WID, decimal Qty);

        /// <summary>
        /// 批量获取生产成本价
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        IHashObjectList GetWorkShopCostPriceBatch(List<PtypeWtypeDto> dto);


        /// <summary>
        /// 获取单个商品的委外仓库成本价
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="BID"></param>
        /// <returns></returns>
        decimal GetSubcontractCostPrice(int PID, int BID, decimal Qty);

        /// <summary>
        /// 批量获取委外仓库成本价
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        IHashObjectList GetSubcontractCostPriceBatch(List<PtypeBtypeDto> dto);

        /// <summary>
        /// 获取单个商品的单位关系
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        PtypeUnitsDto GetPtypeUnitInfo(int pid, BillType billtype);

        /// <summary>
        /// 获取单个商品的单位关系
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="muid"></param>
        /// <returns></returns>
        PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid);

        /// <summary>
        /// 批量获取商品的单位关系
        /// </summary>
        /// <param name="pidList"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        List<PtypeUnitsDto> GetPtypeUnitInfoList(List<int> pidList, BillType billtype);

        /// <summary>
        /// 验证人员类型是否为离职:0是 false
        /// </summary>
        /// <param name="eid"></param>
        bool ValidEtypeIsDelete(int eid);

        /// <summary>
        /// 获取单据表格列的显示控制权限
        /// </summary>
        /// <param name="ModuleID"></param>
        /// <param name="EID"></param>
        /// <returns></returns>
        System.Data.DataTable GetBillGridVisibleControlRight(string ModuleID, int EID);

        /// <summary>
        /// 获取报表表格列的显示控制权限
        /// </summary>
        /// <param name="ReportName"></param>
        /// <param name="EID"></param>
        /// <returns></returns>
        System.Data.DataTable GetReportGridVisibleControlRight(string ReportName, int EID);

        /// <summary>
        /// 获取单据表格指定列的显示控制权限
        /// </summary>
        /// <param name="BillType"></param>
        /// <param name="columname"></param>
        /// <param name="EID"></param>
        /// <returns></returns>
        bool GetBillGridVisibleControlAccurateRight(int BillType, string columname, int EID);

        /// <summary>
        /// 获取序列号信息
        /// </summary>
        /// <param name="serialParam"></param>
        /// <returns></returns>
        List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam);

        /// <summary>
        /// 获取往来单位的月结日信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        BtypeMonthDayDto GetBtypeMonthDay(int bid);

        /// <summary>
        /// 是否允许按日期商品编号核算成本
        /// </summary>
        /// <returns></returns>
        bool AllowDateGoodsnumberCosting();

        /// <summary>
        /// 获取仓库成本价
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <returns></returns>
        decimal GetStockCostPrice(int pid, int kid, int PriceDot);

        /// <summary>
        /// 根据价格规则获取行价格
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        IHashObject GetRowPriceFormPriceRule(IHashObject param);

        /// <summary>
        /// 获取商品在仓库中的所有序列号
        /// </summary>
        /// <param name="kid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        string GetAllSerialInfos(int kid, int pid);

        /// <summary>
        /// 是否需要打印提示
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        bool IsPrintTipRequired(int billtype, int flag);

        /// <summary>
        /// 获取往来单位的商品编码
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        IHashObject GetCustomerCode(int bid, int pid);

        /// <summary>
        /// 根据输入的编码获取商品编码
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        List<PtypeCodeDto> GetPTypeCode(string inputCode);

        /// <summary>
        /// 获取往来单位的应收应付
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType);

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="szMonth"></param>
        /// <param name="szDay"></param>
        /// <param name="billdate"></param>
        /// <param name="szBillFlag"></param>
        /// <param name="sid"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        string GetBillCode(int billType, string szMonth, string szDay, string billdate, string szBillFlag, int sid, long billNumberId, string dfullname, string markerName = "", string dealBFullName = "", string WFullName = "", bool needUpdateCodeSeed = false);

        /// <summary>
        /// 获取单据辅助信息
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        BillAssist GetBillAssist(BillAssist billAssist);

        /// <summary>
        /// 加载退货单引用的单据
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="dealbid"></param>
        /// <param name="pid"></param>
        /// <param name="serial"></param>
        /// <returns></returns>
        System.Data.DataTable LoadBackBillRefer(int billtype, int dealbid, int pid, string serial);

        /// <summary>
        /// 获取仓库及默认仓位
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        CargoStockDto GetStockAndDefaultCargo(int kid);

        /// <summary>
        /// 获取仓库的默认仓位
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        CargoStockDto GetDefaultCargo(int kid);

        /// <summary>
        /// 获取商品的有效期天数
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        int GetPtypeUsefullifeday(int pid);

        /// <summary>
        /// 此方法提供给单据引用使用（从多个单据选择商品后指定多个仓库后，获取所有的库存数据）
        /// 【特别注意：此方法适合需要包含小计的比如报价单】
        /// </summary>
        /// <param name="ptypeList">只能是pid,kid,date三个字段，这样有利于提升效率</param>
        /// <param name="hasAccountqty">是否需要账面库存数据</param>
        /// <param name="hasFactqty">是否需要实际库存数据</param>
        /// <param name="hasWorkshopqty">是否需要生产车间数据</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsQty(List<PtypeStockDto> ptypeList, bool hasAccountqty, bool hasFactqty, bool hasWorkshopqty);

        /// <summary>
        /// 获取单据明细
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> list, BillHeaderDto param);

        /// <summary>
        /// 获取当前存在促销数据标识
        /// </summary>
        /// <returns></returns>
        bool GetExistPromotionData();


        /// <summary>
        /// 根据序列号查询序列号
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin);

        /// <summary>
        /// Takes the document ID and type and returns a long instead of a bool. Callers should test
        /// the actual value rather than assume it is only zero or one.
        /// </summary>
        long CkeackBillIfMonthProc(long BillNumberID, int BillType);

        /// <summary>
        /// 获取该单据最后一次记录;
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="flag">0 获取单据最后一次记录；1 获取单据上次记录</param>
        /// <returns></returns>
        System.Data.DataTable GetLastOrNextBillInfo(BillType billtype, long billNumberID, int flag, bool IsIni);

        #region 处理内存保存记录
        /// <summary>
        /// 获取单据内存数据；不存在则创建
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        BillHeaderDto GetBillPhysicalMemory(BillType billtype, int eid);

        /// <summary>
        /// 获取从生产商品单据生成的商品清单
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="billtype"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        IHashObject GetGeBillRecord(BillType billtype, string pageID, int eid);

        /// <summary>
        /// 获取其他出入库单据和入库调价单的出入库类型
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        IHashObject GetBillOtherInOutType(BillType billtype);


        /// <summary>
        /// 根据SID获取该账套ATYPE内存;缓存时间为一年
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        ACBillAtypeDto GetAtypeInfo(int sid, int billType);

        /// <summary>
        /// 获取销售单税金方式
        /// Gets the tax method.
        /// </summary>
        /// <returns><see cref="InvoiceModeDto"/></returns>
        List<InvoiceModeDto> GetInvoiceMode();
        #endregion


        /// <summary>
        /// 获取促销价格信息
        /// </summary>
        /// <returns></returns>
        IHashObject GetPromotionPriceInfo(string BillDate, int SID, int BID, int DealBID, int VIPID, int PID, int KID, int UID, int EID);

        /// <summary>
        /// 获取品牌折扣 只限销售订单、销货单
        /// </summary>
        /// <param name="PID">商品ID</param>
        /// <param name="DealBID">往来单位ID</param>
        /// <returns>品牌折扣</returns>
        decimal GetBrandSaleDiscount(int PID, int DealBID);

        /// <summary>
        /// 获取往来单位总的应收应付
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        YSYFTotalDto GetBtypeNArapInfo(int bid, int sid, int cid, int billType);

        #region 批量获取商品库存数量和虚仓库存 & 库存数
        /// <summary>
        /// 批量获取预设仓库;读取缓存中的数据
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        List<OutBatchGetGoodsOnlyCargoDto> BatchGetGoodsOnlyCargo(List<BatchGetGoodsOnlyCargoDto> dtos);

        /// <summary>
        ///  批量获取商品库存数量和虚仓库存
        /// 更新数据库逻辑
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList, IDbContext db);

        /// <summary>
        ///  批量获取商品库存数量和虚仓库存
        /// </summary>
        /// <param name="ptypeList">选中的商品带仓库的条件</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyAll(List<PtypeStockDto> ptypeList);

        /// <summary>
        ///  批量获取商品库存数量和虚仓库存(不受时间影响)
        /// </summary>
        /// <param name="ptypeList">选中的商品带仓库的条件</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyNotDate(List<PtypeStockDto> ptypeList);

        /// <summary>
        ///  批量获取商品库存数量和虚仓库存(不受仓位影响)
        /// </summary>
        /// <param name="ptypeList">选中的商品带仓库的条件</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyNotCargoID(List<PtypeStockDto> ptypeList);

        /// <summary>
        ///  批量获取库存数量和所有虚仓库存(不受日期和仓位影响)
        /// </summary>
        /// <param name="ptypeList">选中的商品带仓库的条件</param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate(List<PtypeStockDto> ptypeList);

        /// <summary>
        ///  批量获取商品所有虚仓库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        List<PtypeStockDto> MultGoodsVirtualAllStockQty(List<PtypeStockDto> ptypeList);
        #endregion

        /// <summary>
        /// 生成新单
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns> BillHeaderDto/></returns>
        BillHeaderDto NewBill(BillType billtype);

        /// <summary>
        /// 生成新单
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns> BillHeaderDto/></returns>
        BillHeaderDto NewBill(BillType billtype, bool ifini);

        /// <summary>
        /// 生成新单（用于生产委外、采购等单据复制、转单时调用）
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="billparams">单据的参数</param>
        /// <returns> BillHeaderDto</returns>
        BillHeaderDto NewBill(BillType billtype, BillHeaderDto billparams);


        /// <summary>
        /// 获取单据类型列表
        /// </summary>
        List<BillTypeDto> GetBillTypeList(List<BillType> excludeBillTypes = null);

        /// <summary>
        /// 批量获取成本价
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns>Very Quick</returns>
        List<OutBatchGetCostPriceDto> BatchGetCostPrice(List<BatchGetCostPriceDto> dtos);

        /// <summary>
        /// 【PHP调用拼版价格】
        /// 【WINFORM调用销售订单】
        /// 从拼版藏宝阁方案接口读取价格数据
        /// 来自dll中的PhpHttpHelper.GetPtypePriceList
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        List<PtypePriceDto> GetPtypePriceList(PtypePriceQueryParamsDto queryParam);


        /// <summary>
        /// 加载报价单（订单、合同、通知、出货单）
        /// </summary>
        /// <param name="orderIDs"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        List<OrderBillDto> LoadOrderBill(List<OrderBillIDDto> orderIDs, BillType billtype);


        /// <summary>
        /// 从藏宝阁接口返回的价格中，分析出价格值所在的价格名字
        /// </summary>
        /// <param name="priceSource"></param>
        /// <returns></returns>        
        string GetPriceSourceText(int priceSource);

        /// <summary>
        /// 跟上面的GetPriceSourceText相反
        /// </summary>
        /// <param name="priceSourceText"></param>
        /// <returns></returns>        
        int GetPriceSourceText(string priceSourceText);

        /// <summary>
        /// 获取组合商品的子商品
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        List<CombinationDetailDto> QueryCombinationPtypeInfo(int pid);

        /// <summary>
        /// 获取会员卡信息
        /// </summary>
        /// <param name="vipid"></param>
        /// <returns></returns>
        VipCardInfoDto GetBillVIPInfo(int vipid);

        /// <summary>
        /// Stores a bill's in-memory record, the counterpart of GetBillPhysicalMemory. The
        /// parameter is typed object, so the compiler does not check what shape is passed in.
        /// </summary>
        void SetBillPhysicalMemory(object data);
        /// <summary>
        /// Stores the list produced from a production document, which GetGeBillRecord reads back by
        /// bill type, page ID and employee.
        /// </summary>
        void SetGenPQBillRecord(HashObject data);



        /// <summary>
        /// 检查折扣率是否符合要求
        /// </summary>
        /// <param name="discount"></param>
        /// <returns></returns>
        ResultInfo CheckDiscount(BillType billtype, decimal discount);


        /// <summary>
        /// 装配单载入其他装配单明细
        /// </summary>
        /// <param name="dto">参数</param>
        /// <returns>其他装配单明细 </returns>
        List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto);

        /// <summary>
        /// 获取 自动中转调拨时出库仓库获取入库仓库的之间主流程成本价
        /// 如果全勾选了[自动设置中转调拨时出库仓库获取入库仓库的成本价]且【05201：下列货品不适用该参数】条件不成立则返回true
        /// </summary>
        /// <returns></returns>
        IHashObject GetTranspositionCost();

        #region 单据自定义列
        /// <summary>
        /// Reads the custom columns for a configuration ID and a data type. The result is a loose
        /// HashObjectList, so callers must know the column keys themselves.
        /// </summary>
        HashObjectList GetBillDiyColumns(string configid, int datatype);
        #endregion

        #region 多报价方案
        /// <summary>
        /// 获取多报价方案开启状态（未启用、零售价、销售价2-销售价10）
        /// </summary>
        HashObjectList GetPriceNameAll(IDbContext db = null);

        /// <summary>
        /// 通过filed_name获取多报价方案字段数据
        /// </summary>
        /// <param name="filedNames">当前通过销售类型价格1-10；数据库对应字段：销售价PRICE1-PRICE10，零售价UPRICE</param>
        HashObjectList GetPriceNameByFiledName(List<string> filedNames, IDbContext db = null);

        /// <summary>
        /// 通过ID获取多报价方案字段数据
        /// </summary>
        /// <param name="ids">销售类型价格1-10，10001-10010；数据库对应字段：销售价PRICE1-PRICE10_DIY，零售价UPRICE_DIY</param>
        HashObjectList GetPriceNameById(List<string> ids, IDbContext db = null);
        #endregion

        #region 右键菜单：删除
        /// <summary>
        /// 右键菜单：删除
        /// </summary>
        /// <returns></returns>
        int deletePrintBill(string billguid);
        #endregion

        #region 读取仓库列表
        /// <summary>
        /// 获取仓库列表
        /// </summary>
        /// <returns></returns>
        IHashObjectList GetStockList();
        /// <summary>
        /// 获取仓库是否允许负库存
        /// </summary>
        /// <param name="kid">仓库ID</param>
        /// <returns>仓库是否允许负库存，如果是判断所有则直接传入0</returns>
        bool GetStockAllowNegativeStock(int kid);

        #endregion

        #region VIP卡/价值卡
        /// <summary>
        /// VIP卡读卡
        /// </summary>
        /// <param name="vipid"></param>
        /// <param name="ischeckvaluecard"></param>
        /// <returns></returns>
        string ReadVipCard(string vipid, bool ischeckvaluecard = false);

        /// <summary>
        /// 检验VIP卡  
        /// 不需要验证会员卡是否有效
        /// </summary>
        /// <param name="vipid"></param>
        /// <param name="vipcardcode"></param>
        /// <returns></returns>        
        string CheckVipCard(string vipid, string vipcardcode);
        #endregion

        /// <summary>
        /// 获取自定义帽头数据
        /// </summary>
        void NewBillGetHeaderUserDefine(BillType billType, BillHeaderDto oldBillHeader, BillHeaderDto newBillHeader);
        /// <summary>
        /// 获取PQ解决方案
        /// </summary>
        /// <returns></returns>
        IHashObjectList GetPQSolution(int PID,int Type);

        /// <summary>
        /// 获取IP
        /// </summary>
        /// <returns></returns>
        string GetIP();

        /// <summary>
        ///条码编码中获取单位信息；只提供扫码录入单据需调用
        /// </summary>
        /// <returns></returns>
        List<GoodsNumberDto> GetCargoList();

        /// <summary>
        /// 生产预估毛利的成本价（按取价顺序）
        /// </summary>
        List<PtypeCostPriceDto> GetProfitCostPrice(List<PtypeCostPriceDto> dto);

        /// <summary>
        /// 模块中启用的自定义列
        /// </summary>
        IList<UserDefine.UserDefineColumnDto> QueryUserDefineColumnConfig(IDbContext db, int configModuleId, string dataTypeIds, int isUsed);

        /// <summary>
        /// 自定义列的值写到单据明细
        /// </summary>
        void PacketDetailUserDefine1(IBillUserDefineDetailsAgreeOn detail, UserDefine.Dto.UserDefineBillDetailDto userDefine, bool cover);

        /// <summary>
        /// 订单调入的明细备注加上订单编号
        /// </summary>
        void SetOrderRemarks(dynamic row);

        /// <summary>
        /// 获取工序
        /// </summary>
        IHashObject GetProcedure(int procedureid);
    
    }

}
