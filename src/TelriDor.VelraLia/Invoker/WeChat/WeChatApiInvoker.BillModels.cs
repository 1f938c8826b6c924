using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia;
using TelriDor.Web.CoreModules.Application;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Dto.Output;
using TelriDor.VelraLia.Invoker.Basic;

namespace TelriDor.VelraLia.Invoker.WeChat
{
    /// <summary>
    /// 描 述：微信小程序Api调用具体接口
    /// </summary>
    public partial class WeChatApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 商务人员查询(GetEmployeeList)
        public partial class LinkManListBackModel
        {
            /// <summary>
            /// 构造函数
            /// </summary>
            public LinkManListBackModel()
            {
            }
        }
        #endregion 商务人员查询(GetEmployeeList)

        #region 获取当前账套对应指定往来单位的商品资料综合信息(GetBatchPTypeColligateData)
        /// <summary>
        /// GetBatchPTypeColligateData模型
        /// </summary>
        public class GetBatchPTypeColligateDataModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 该往来单位的价格套
            /// </summary>
            public string SID { get; set; }
            /// <summary>
            /// 库存指定库房的ID,0表示查询整个商城库存
            /// </summary>
            public string KID { get; set; }
            /// <summary>
            /// 商品IDs
            /// </summary>
            public string PIDs { get; set; }
            /// <summary>
            /// 是否包含价格
            /// </summary>
            public string HasPriceData { get; set; }
            /// <summary>
            /// 是否包含库存
            /// </summary>
            public string HasStockData { get; set; }
            /// <summary>
            /// 是否包含主图
            /// </summary>
            public string HasImageData { get; set; }
            /// <summary>
            /// 大单位小单位换算率的商品是否取大单位价格
            /// </summary>
            public string BigUnitPrice { get; set; }
            /// <summary>
            /// 价格类型：1辅计价单位的价格，2其他单位的换算价格
            /// </summary>
            public string PriceType { get; set; }
            /// <summary>
            /// 库存数据类型：0基本单位数量，1辅计价单位数量，2主销单位数量
            /// </summary>
            public string StockType { get; set; }
            /// <summary>
            /// 是否只取首图
            /// </summary>
            public string FirstImage { get; set; }
        }
        /// <summary>
        /// Stock figures for one product in the batch product lookup. BaseQty is always expressed
        /// in the base unit named by UID and BaseUnitName, whatever StockType was requested.
        /// AuxUnitQty gives the same stock in the auxiliary unit. Both are strings, so a caller
        /// converting them must parse them and handle empty values.
        /// </summary>
        public class StockDataBackModel
        {
            /// <summary>
            /// 基本单位
            /// </summary>
            public string UID { get; set; }
            /// <summary>
            /// 基本单位名
            /// </summary>
            public string BaseUnitName { get; set; }
            /// <summary>
            /// 总库存数统一返回基本单位的
            /// </summary>
            public string BaseQty { get; set; }
            /// <summary>
            /// 辅助单位数量
            /// </summary>
            public string AuxUnitQty { get; set; }
        }
        #endregion 获取当前账套对应指定往来单位的商品资料综合信息(GetBatchPTypeColligateData)

        #region 单据列表(GetOrderBillList)
        /// <summary>
        /// GetOrderBillList模型
        /// </summary>
        public class GetOrderBillListModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 单据日期起
            /// </summary>
            public string BeginDate { get; set; }
            /// <summary>
            /// 单据日期止
            /// </summary>
            public string EndDate { get; set; }
            /// <summary>
            /// 单据到货日期起
            /// </summary>
            public string ArriveBeginDate { get; set; }
            /// <summary>
            /// 单据到货日期止
            /// </summary>
            public string ArriveEndDate { get; set; }
            /// <summary>
            /// 单据类型(多个用英文逗号分隔)
            /// </summary>
            public string BillTypes { get; set; }
            /// <summary>
            /// 作业状态(0：未执行，1：部分执行，2：全部执行)
            /// </summary>
            public string OrderStatus { get; set; }
            /// <summary>
            /// 审核状态(0：未审核，1：部分审核，2：全部审核)
            /// </summary>
            public string AuditStatus { get; set; }
            /// <summary>
            /// 公司ID
            /// </summary>
            public string CID { get; set; }
            /// <summary>
            /// 商务人员ID
            /// </summary>
            public string STypeID { get; set; }
            /// <summary>
            /// 客户ID
            /// </summary>
            public string BTypeID { get; set; }
            /// <summary>
            /// 经手人ID
            /// </summary>
            public string DealBTypeID { get; set; }
            /// <summary>
            /// 库房ID
            /// </summary>
            public string KTypeID { get; set; }
            /// <summary>
            /// 用户ID
            /// </summary>
            public string ETypeID { get; set; }
            /// <summary>
            /// 部门ID
            /// </summary>
            public string DTypeID { get; set; }
            /// <summary>
            /// 商品ID(多个用英文逗号隔开)
            /// </summary>
            public string PTypeIDs { get; set; }
            /// <summary>
            /// 单据编号
            /// </summary>
            public string BillCode { get; set; }
            /// <summary>
            /// 摘要
            /// </summary>
            public string Explain { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
            /// <summary>
            /// 搜索字段(单据编号、摘要、备注)
            /// </summary>
            public string SearchValue { get; set; }
            /// <summary>
            /// 排序参数：BillDate-滑动，ConvertType-转化方式
            /// </summary>
            public string SortParam { get; set; }
            /// <summary>
            /// 排序方望：Asc/Desc
            /// </summary>
            public string SortType { get; set; }
            /// <summary>
            /// 第几页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页条数
            /// </summary>
            public string PageSize { get; set; }
        }
        /// <summary>
        /// GetOrderBillList返回模型
        /// </summary>
        public class GetOrderBillListBackModel
        {
            /// <summary>
            /// 流水号
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 单据类型Code
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// 单据类型ID
            /// </summary>
            public string BillTypeID { get; set; }
            /// <summary>
            /// 单据类型名称
            /// </summary>
            public string BillName { get; set; }
            /// <summary>
            /// 单据编号
            /// </summary>
            public string BillCode { get; set; }
            /// <summary>
            /// 单据日期
            /// </summary>
            public string BillDate { get; set; }
            /// <summary>
            /// 到货日期
            /// </summary>
            public string ArriveDate { get; set; }
            /// <summary>
            /// 商务人员ID
            /// </summary>
            public string SID { get; set; }
            /// <summary>
            /// 商务人员代码
            /// </summary>
            public string STypeCode { get; set; }
            /// <summary>
            /// 商务人员名称
            /// </summary>
            public string STypeName { get; set; }
            /// <summary>
            /// 往来单位ID
            /// </summary>
            public string DealBID { get; set; }
            /// <summary>
            /// 往来单位编码
            /// </summary>
            public string DealBTypeCode { get; set; }
            /// <summary>
            /// 往来单位名称
            /// </summary>
            public string DealBTypeName { get; set; }
            /// <summary>
            /// 调入库房ID
            /// </summary>
            public string KIDIn { get; set; }
            /// <summary>
            /// 调入库房代码
            /// </summary>
            public string KTypeCodeIn { get; set; }
            /// <summary>
            /// 调入库房名称
            /// </summary>
            public string KTypeNameIn { get; set; }
            /// <summary>
            /// 调出库房ID
            /// </summary>
            public string KIDOut { get; set; }
            /// <summary>
            /// 调出库房代码
            /// </summary>
            public string KTypeCodeOut { get; set; }
            /// <summary>
            /// 调出库房名称
            /// </summary>
            public string KTypeNameOut { get; set; }
            /// <summary>
            /// 部门ID
            /// </summary>
            public string DID { get; set; }
            /// <summary>
            /// 部门代码
            /// </summary>
            public string DTypeCode { get; set; }
            /// <summary>
            /// 部门名称
            /// </summary>
            public string DTypeName { get; set; }
            /// <summary>
            /// 用户ID
            /// </summary>
            public string EID { get; set; }
            /// <summary>
            /// 用户代码
            /// </summary>
            public string ETypeCode { get; set; }
            /// <summary>
            /// 用户名称
            /// </summary>
            public string ETypeName { get; set; }
            /// <summary>
            /// 经手人ID
            /// </summary>
            public string UserID { get; set; }
            /// <summary>
            /// 经手人名称
            /// </summary>
            public string UserName { get; set; }
            /// <summary>
            /// 数量
            /// </summary>
            public string BillQty { get; set; }
            /// <summary>
            /// 金额
            /// </summary>
            public string BillTotal { get; set; }
            /// <summary>
            /// 非本位币金额
            /// </summary>
            public string NBillTotal { get; set; }
            /// <summary>
            /// 审核状态(0：未审核，1：部分审核，2：全部审核)
            /// </summary>
            public string AuditStatus { get; set; }
            /// <summary>
            /// 单据审核状态
            /// </summary>
            public string BillAuditStatus { get; set; }
            /// <summary>
            /// 作业状态(0：未执行，1：部分执行，2：全部执行)
            /// </summary>
            public string OrderStatus { get; set; }
            /// <summary>
            /// 转化类型（B：本外部，T：常规转化，F：强制转化）
            /// </summary>
            public string OrderUsed { get; set; }
            /// <summary>
            /// 摘要
            /// </summary>
            public string Explain { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
        }
        #endregion 单据列表(GetOrderBillList)

        #region 单据列表(GetCommonBillList)
        /// <summary>
        /// GetCommonBillList模型
        /// </summary>
        public class GetCommonBillListModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 结/记账状态（0：未结记账，1：单笔结记账，2：连笔结记账）
            /// </summary>
            public string AccountStatus { get; set; }
            /// <summary>
            /// 单据日期起
            /// </summary>
            public string BeginDate { get; set; }
            /// <summary>
            /// 单据日期止
            /// </summary>
            public string EndDate { get; set; }
            /// <summary>
            /// 单据类型(多个用英文逗号分隔)
            /// </summary>
            public string BillTypes { get; set; }
            /// <summary>
            /// 公司ID
            /// </summary>
            public string CID { get; set; }
            /// <summary>
            /// 商务人员ID
            /// </summary>
            public string STypeID { get; set; }
            /// <summary>
            /// 客户ID
            /// </summary>
            public string BTypeID { get; set; }
            /// <summary>
            /// 经手人ID
            /// </summary>
            public string DealBTypeID { get; set; }
            /// <summary>
            /// 库房ID
            /// </summary>
            public string KTypeID { get; set; }
            /// <summary>
            /// 用户ID
            /// </summary>
            public string ETypeID { get; set; }
            /// <summary>
            /// 部门ID
            /// </summary>
            public string DTypeID { get; set; }
            /// <summary>
            /// 商品ID(多个用英文逗号隔开)
            /// </summary>
            public string PTypeIDs { get; set; }
            /// <summary>
            /// 单据编号
            /// </summary>
            public string BillCode { get; set; }
            /// <summary>
            /// 摘要
            /// </summary>
            public string Explain { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
            /// <summary>
            /// 搜索字段(单据编号、摘要、备注)
            /// </summary>
            public string SearchValue { get; set; }
            /// <summary>
            /// 排序参数：BillDate-滑动，ConvertType-转化方式
            /// </summary>
            public string SortParam { get; set; }
            /// <summary>
            /// 排序方望：Asc/Desc
            /// </summary>
            public string SortType { get; set; }
            /// <summary>
            /// 第几页
            /// </summary>
            public string Page { get; set; }
        }
        /// <summary>
        /// GetCommonBillList返回模型
        /// </summary>
        public class GetCommonBillListBackModel
        {
            /// <summary>
            /// 流水号
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 单据类型Code
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// 单据类型ID
            /// </summary>
            public string BillTypeID { get; set; }
            /// <summary>
            /// 单据类型名称
            /// </summary>
            public string BillName { get; set; }
            /// <summary>
            /// 单据编号
            /// </summary>
            public string BillCode { get; set; }
            /// <summary>
            /// 单据日期
            /// </summary>
            public string BillDate { get; set; }
            /// <summary>
            /// 商务人员ID
            /// </summary>
            public string SID { get; set; }
            /// <summary>
            /// 商务人员代码
            /// </summary>
            public string STypeCode { get; set; }
            /// <summary>
            /// 商务人员名称
            /// </summary>
            public string STypeName { get; set; }
            /// <summary>
            /// 往来单位ID
            /// </summary>
            public string DealBID { get; set; }
            /// <summary>
            /// 往来单位编码
            /// </summary>
            public string DealBTypeCode { get; set; }
            /// <summary>
            /// 往来单位名称
            /// </summary>
            public string DealBTypeName { get; set; }
            /// <summary>
            /// 调入库房ID
            /// </summary>
            public string KIDIn { get; set; }
            /// <summary>
            /// 调入库房代码
            /// </summary>
            public string KTypeCodeIn { get; set; }
            /// <summary>
            /// 调入库房名称
            /// </summary>
            public string KTypeNameIn { get; set; }
            /// <summary>
            /// 调出库房ID
            /// </summary>
            public string KIDOut { get; set; }
            /// <summary>
            /// 调出库房代码
            /// </summary>
            public string KTypeCodeOut { get; set; }
            /// <summary>
            /// 调出库房名称
            /// </summary>
            public string KTypeNameOut { get; set; }
            /// <summary>
            /// 部门ID
            /// </summary>
            public string DID { get; set; }
            /// <summary>
            /// 部门代码
            /// </summary>
            public string DTypeCode { get; set; }
            /// <summary>
            /// 部门名称
            /// </summary>
            public string DTypeName { get; set; }
            /// <summary>
            /// 用户ID
            /// </summary>
            public string EID { get; set; }
            /// <summary>
            /// 用户代码
            /// </summary>
            public string ETypeCode { get; set; }
            /// <summary>
            /// 用户名称
            /// </summary>
            public string ETypeName { get; set; }
            /// <summary>
            /// 经手人ID
            /// </summary>
            public string UserID { get; set; }
            /// <summary>
            /// 经手人名称
            /// </summary>
            public string UserName { get; set; }
            /// <summary>
            /// 数量
            /// </summary>
            public string BillQty { get; set; }
            /// <summary>
            /// 金额
            /// </summary>
            public string BillTotal { get; set; }
            /// <summary>
            /// 非本位币金额
            /// </summary>
            public string NBillTotal { get; set; }
            /// <summary>
            /// 审核状态(0：未审核，1：部分审核，2：全部审核)
            /// </summary>
            public string AuditStatus { get; set; }
            /// <summary>
            /// 结/记账状态（0：未结记账，1：单笔结记账，2：连笔结记账）
            /// </summary>
            public string AccountStatus { get; set; }
            /// <summary>
            /// 单据过账时间
            /// </summary>
            public string PostTime { get; set; }
            /// <summary>
            /// 摘要
            /// </summary>
            public string Explain { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
        }
        #endregion 单据列表(GetCommonBillList)

        #region 获取订做类单据单头信息(GetOrderBillHead)
        /// <summary>
        /// 获取订做类单据单头信息模型
        /// </summary>
        public class GetOrderBillHeadModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 单据类型
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// 单据Code
            /// </summary>
            public string BillNumberID { get; set; }
        }
        /// <summary>
        /// Response header for an order-type bill. ArriveDate, LinkMan and Mobile start as empty
        /// strings, so they serialize as "" instead of null when the source sets nothing. All other
        /// properties default to null and may be left out or sent as null, depending on serializer
        /// settings. Status codes are kept as strings of the documented digits and letters, so
        /// comparisons must be done on strings, not numbers. PTypeItems is a single comma-separated
        /// string and must be split by the caller.
        /// </summary>
        public class GetOrderBillHeadBackModel
        {
            #region 基本信息
            /// <summary>
            /// 流水号
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 单据类型
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// 单据类型ID
            /// </summary>
            public string BillTypeID { get; set; }
            /// <summary>
            /// 单据类型名称
            /// </summary>
            public string BillName { get; set; }
            /// <summary>
            /// 单据编号
            /// </summary>
            public string BillCode { get; set; }
            /// <summary>
            /// 单据日期
            /// </summary>
            public string BillDate { get; set; }
            /// <summary>
            /// 到货日期
            /// </summary>
            public string ArriveDate { get; set; } = "";
            /// <summary>
            /// 币别ID
            /// </summary>
            public string CID { get; set; }
            /// <summary>
            /// 币别名称
            /// </summary>
            public string CurrencyName { get; set; }
            /// <summary>
            /// 汇率
            /// </summary>
            public string Rate { get; set; }
            #endregion 基本信息 

            #region 价格套相关
            /// <summary>
            /// 整单折扣
            /// </summary>
            public string Discount { get; set; }
            /// <summary>
            /// 整单税率
            /// </summary>
            public string TaxRate { get; set; }
            /// <summary>
            /// 价格类型:1辅计价单位的价格，2其他单位的换算价格
            /// </summary>
            public string PriceType { get; set; }
            #endregion 价格套相关

            #region 往来单位信息
            /// <summary>
            /// 商务人员ID
            /// </summary>
            public string SID { get; set; }
            /// <summary>
            /// 商务人员代码
            /// </summary>
            public string STypeCode { get; set; }
            /// <summary>
            /// 商务人员名称
            /// </summary>
            public string STypeName { get; set; }
            /// <summary>
            /// 往来单位ID
            /// </summary>
            public string BID { get; set; }
            /// <summary>
            /// 往来单位代码
            /// </summary>
            public string BTypeCode { get; set; }
            /// <summary>
            /// 往来单位名称
            /// </summary>
            public string BTypeName { get; set; }
            /// <summary>
            /// 联系人姓名
            /// </summary>
            public string LinkMan { get; set; } = "";
            /// <summary>
            /// 联系人电话
            /// </summary>
            public string Mobile { get; set; } = "";
            #endregion 往来单位信息

            #region 经手人信息
            /// <summary>
            /// 往来单位ID
            /// </summary>
            public string DealBID { get; set; }
            /// <summary>
            /// 往来单位代码
            /// </summary>
            public string DealBTypeCode { get; set; }
            /// <summary>
            /// 往来单位名称
            /// </summary>
            public string DealBTypeName { get; set; }
            #endregion 经手人信息

            #region 库房信息
            /// <summary>
            /// 调入库房ID
            /// </summary>
            public string KIDIn { get; set; }
            /// <summary>
            /// 调入库房代码
            /// </summary>
            public string KTypeCodeIn { get; set; }
            /// <summary>
            /// 调入库房名称
            /// </summary>
            public string KTypeNameIn { get; set; }
            /// <summary>
            /// 调出库房ID
            /// </summary>
            public string KIDOut { get; set; }
            /// <summary>
            /// 调出库房代码
            /// </summary>
            public string KTypeCodeOut { get; set; }
            /// <summary>
            /// 调出库房名称
            /// </summary>
            public string KTypeNameOut { get; set; }
            #endregion 库房信息

            #region 单据所属使用方的一些相关信息：部门、员工、用户
            /// <summary>
            /// 部门ID
            /// </summary>
            public string DID { get; set; }
            /// <summary>
            /// 部门代码
            /// </summary>
            public string DTypeCode { get; set; }
            /// <summary>
            /// 部门名称
            /// </summary>
            public string DTypeName { get; set; }
            /// <summary>
            /// 用户ID
            /// </summary>
            public string EID { get; set; }
            /// <summary>
            /// 用户代码
            /// </summary>
            public string ETypeCode { get; set; }
            /// <summary>
            /// 用户名称
            /// </summary>
            public string ETypeName { get; set; }
            /// <summary>
            /// 经手人ID
            /// </summary>
            public string UserID { get; set; }
            /// <summary>
            /// 经手人名称
            /// </summary>
            public string UserName { get; set; }
            #endregion 单据所属使用方的一些相关信息：部门、员工、用户

            #region 合计金额(重点)
            /// <summary>
            /// 定金总额
            /// </summary>
            public string ArApTotal { get; set; }
            /// <summary>
            /// 非本位币定金总额
            /// </summary>
            public string NArApTotal { get; set; }
            /// <summary>
            /// 订购总数
            /// </summary>
            public string BillQty { get; set; }
            /// <summary>
            /// 订购总额
            /// </summary>
            public string BillTotal { get; set; }
            /// <summary>
            /// 订购总额(税金)
            /// </summary>
            public string BillTaxTotal { get; set; }
            /// <summary>
            /// 通过订单数
            /// </summary>
            public string PassQty { get; set; }
            /// <summary>
            /// 通过订单总额
            /// </summary>
            public string PassTotal { get; set; }
            /// <summary>
            /// 非本位币通过订单总额
            /// </summary>
            public string NPassTotal { get; set; }
            /// <summary>
            /// 未完成订单数
            /// </summary>
            public string UnfinishedQty { get; set; }
            /// <summary>
            /// 未完成订单总额
            /// </summary>
            public string UnfinishedTotal { get; set; }
            /// <summary>
            /// 非本位币未完成订单总额
            /// </summary>
            public string NUnfinishedTotal { get; set; }
            /// <summary>
            /// 购商品折扣总额
            /// </summary>
            public string PreferenceTotal { get; set; }
            /// <summary>
            /// 非本位币购商品折扣总额
            /// </summary>
            public string NPreferenceTotal { get; set; }
            /// <summary>
            /// 优惠后订单总额
            /// </summary>
            public string BillTotalAfterPreference { get; set; }
            /// <summary>
            /// 非本位币优惠后订单总额
            /// </summary>
            public string NBillTotalAfterPreference { get; set; }
            /// <summary>
            /// 税金总额
            /// </summary>
            public string TaxMoney { get; set; }
            /// <summary>
            /// 非本位币税金总额
            /// </summary>
            public string NTaxMoney { get; set; }
            /// <summary>
            /// 付款总额
            /// </summary>
            public string PayTotal { get; set; }
            /// <summary>
            /// 非本位币付款总额
            /// </summary>
            public string NPayTotal { get; set; }
            #endregion 合计金额

            #region 状态
            /// <summary>
            /// 审核状态(0：未审核，1：部分审核，2：全部审核)
            /// </summary>
            public string AuditStatus { get; set; }
            /// <summary>
            /// 订单状态(0：未执行，1：部分执行，2：全部执行)
            /// </summary>
            public string OrderStatus { get; set; }
            /// <summary>
            /// 转化类型（B：本外部，T：常规转化，F：强制转化）
            /// </summary>
            public string OrderUsed { get; set; }
            /// <summary>
            /// 用户确认状态(0:非用户自己确认，1：用户已确认）
            /// </summary>
            public string UserOver { get; set; }
            /// <summary>
            /// 打印次数
            /// </summary>
            public string PrintCount { get; set; }
            /// <summary>
            /// 启用商品项目类型(用英文逗号隔开项目Code)
            /// </summary>
            public string PTypeItems { get; set; }
            /// <summary>
            /// 摘要
            /// </summary>
            public string Explain { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
            #endregion 状态
        }
        #endregion 获取订做类单据单头信息(GetOrderBillHead)

        #region 付款方式账数据列表
        /// <summary>
        /// 对应数据库表【t_BillPayData】
        /// </summary>
        public class BillPayDataListBackModel
        {
            /// <summary>
            /// 流水号
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 行号
            /// </summary>
            public string RowNum { get; set; }
            /// <summary>
            /// 数据类型（栏目：reMoney，优惠券：realCard，储值卡：realCardMoney，电子红包：email，订金：ADVANCE，欠款：credit，总欠款:debt,现金券：CARDMONEY)
            /// </summary>
            public string DataType { get; set; }
            /// <summary>
            /// 会员卡ID
            /// </summary>
            public string VipID { get; set; }
            /// <summary>
            /// 会员卡代码
            /// </summary>
            public string VipCardCode { get; set; }
            /// <summary>
            /// 账户ID
            /// </summary>
            public string AID { get; set; }
            /// <summary>
            /// 账户类型ID
            /// </summary>
            public string ATypeID { get; set; }
            /// <summary>
            /// 账户类型代码
            /// </summary>
            public string ATypeCode { get; set; }
            /// <summary>
            /// 账户类型名称
            /// </summary>
            public string ATypeName { get; set; }
            /// <summary>
            /// 数量 (基附金额)
            /// </summary>
            public string Total { get; set; }
            /// <summary>
            /// 金额(本位金额)
            /// </summary>
            public string NTotal { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
        }
        #endregion 付款方式账数据列表

        #region 获取商品类单据单头信息(GetCommonBillHeadOfPType)
        /// <summary>
        /// 获取商品类单据单头信息模型
        /// </summary>
        public class GetCommonBillHeadOfPTypeModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 单据类型
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// 结/记账状态（0：未结记账，1：单笔结记账，2：连笔结记账）
            /// </summary>
            public string AccountStatus { get; set; }
            /// <summary>
            /// 单据Code
            /// </summary>
            public string BillNumberID { get; set; }
        }
        /// <summary>
        /// Response header for a goods-type bill. It adds source-bill links, before and after
        /// receivable or prepayment totals, and posting state to the order header layout. As with
        /// the order header, LinkMan and Mobile default to "" and every other field defaults to
        /// null. Each money total has an N-prefixed twin holding the non-base-currency value; both
        /// must be filled from the same source row so they stay consistent. AccountStatus and
        /// PostTime describe the posting state and use the same codes as the list request filter.
        /// </summary>
        public class GetCommonBillHeadOfPTypeBackModel
        {
            #region 基本信息
            /// <summary>
            /// 流水号
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 来源单据类型
            /// </summary>
            public string SourceBillType { get; set; }
            /// <summary>
            /// 来源流水号
            /// </summary>
            public string SourceBillNumberID { get; set; }
            /// <summary>
            /// 单据类型
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// 单据类型ID
            /// </summary>
            public string BillTypeID { get; set; }
            /// <summary>
            /// 单据类型名称
            /// </summary>
            public string BillName { get; set; }
            /// <summary>
            /// 单据编号
            /// </summary>
            public string BillCode { get; set; }
            /// <summary>
            /// 单据日期
            /// </summary>
            public string BillDate { get; set; }
            /// <summary>
            /// 币别ID
            /// </summary>
            public string CID { get; set; }
            /// <summary>
            /// 币别名称
            /// </summary>
            public string CurrencyName { get; set; }
            /// <summary>
            /// 汇率
            /// </summary>
            public string Rate { get; set; }
            #endregion 基本信息 

            #region 价格套相关
            /// <summary>
            /// 整单折扣
            /// </summary>
            public string Discount { get; set; }
            /// <summary>
            /// 整单税率
            /// </summary>
            public string TaxRate { get; set; }
            /// <summary>
            /// 价格类型:1辅计价单位的价格，2其他单位的换算价格
            /// </summary>
            public string PriceType { get; set; }
            #endregion 价格套相关

            #region 往来单位信息
            /// <summary>
            /// 商务人员ID
            /// </summary>
            public string SID { get; set; }
            /// <summary>
            /// 商务人员代码
            /// </summary>
            public string STypeCode { get; set; }
            /// <summary>
            /// 商务人员名称
            /// </summary>
            public string STypeName { get; set; }
            /// <summary>
            /// 往来单位ID
            /// </summary>
            public string BID { get; set; }
            /// <summary>
            /// 往来单位代码
            /// </summary>
            public string BTypeCode { get; set; }
            /// <summary>
            /// 往来单位名称
            /// </summary>
            public string BTypeName { get; set; }
            /// <summary>
            /// 联系人姓名
            /// </summary>
            public string LinkMan { get; set; } = "";
            /// <summary>
            /// 联系人电话
            /// </summary>
            public string Mobile { get; set; } = "";
            #endregion 往来单位信息

            #region 经手人信息
            /// <summary>
            /// 往来单位ID
            /// </summary>
            public string DealBID { get; set; }
            /// <summary>
            /// 往来单位代码
            /// </summary>
            public string DealBTypeCode { get; set; }
            /// <summary>
            /// 往来单位名称
            /// </summary>
            public string DealBTypeName { get; set; }
            #endregion 经手人信息

            #region 库房信息
            /// <summary>
            /// 调入库房ID
            /// </summary>
            public string KIDIn { get; set; }
            /// <summary>
            /// 调入库房代码
            /// </summary>
            public string KTypeCodeIn { get; set; }
            /// <summary>
            /// 调入库房名称
            /// </summary>
            public string KTypeNameIn { get; set; }
            /// <summary>
            /// 调出库房ID
            /// </summary>
            public string KIDOut { get; set; }
            /// <summary>
            /// 调出库房代码
            /// </summary>
            public string KTypeCodeOut { get; set; }
            /// <summary>
            /// 调出库房名称
            /// </summary>
            public string KTypeNameOut { get; set; }
            #endregion 库房信息

            #region 单据所属使用方的一些相关信息：部门、员工、用户
            /// <summary>
            /// 部门ID
            /// </summary>
            public string DID { get; set; }
            /// <summary>
            /// 部门代码
            /// </summary>
            public string DTypeCode { get; set; }
            /// <summary>
            /// 部门名称
            /// </summary>
            public string DTypeName { get; set; }
            /// <summary>
            /// 用户ID
            /// </summary>
            public string EID { get; set; }
            /// <summary>
            /// 用户代码
            /// </summary>
            public string ETypeCode { get; set; }
            /// <summary>
            /// 用户名称
            /// </summary>
            public string ETypeName { get; set; }
            /// <summary>
            /// 经手人ID
            /// </summary>
            public string UserID { get; set; }
            /// <summary>
            /// 经手人名称
            /// </summary>
            public string UserName { get; set; }
            #endregion 单据所属使用方的一些相关信息：部门、员工、用户

            #region 合计金额(重点)
            /// <summary>
            /// 原应收/应付
            /// </summary>
            public string BeforeArApTotal { get; set; }
            /// <summary>
            /// 非本位币原应收/应付
            /// </summary>
            public string NBeforeArApTotal { get; set; }
            /// <summary>
            /// 应收/应付
            /// </summary>
            public string ArApTotal { get; set; }
            /// <summary>
            /// 非本位币应收/应付
            /// </summary>
            public string NArApTotal { get; set; }
            /// <summary>
            /// 原预存/预付
            /// </summary>
            public string BeforeYrYpTotal { get; set; }
            /// <summary>
            /// 非本位币原预存/预付
            /// </summary>
            public string NBeforeYrYpTotal { get; set; }
            /// <summary>
            /// 预存/预付
            /// </summary>
            public string YrYpTotal { get; set; }
            /// <summary>
            /// 非本位币预存/预付
            /// </summary>
            public string NYrYpTotal { get; set; }
            /// <summary>
            /// 商品数量合计
            /// </summary>
            public string BillQty { get; set; }
            /// <summary>
            /// 商品金额合计
            /// </summary>
            public string BillTotal { get; set; }
            /// <summary>
            /// 不含税合计
            /// </summary>
            public string BillTaxTotal { get; set; }
            /// <summary>
            /// 购商品折扣总额
            /// </summary>
            public string PreferenceTotal { get; set; }
            /// <summary>
            /// 非本位币购商品折扣总额
            /// </summary>
            public string NPreferenceTotal { get; set; }
            /// <summary>
            /// 优惠后优惠总额
            /// </summary>
            public string BillTotalAfterPreference { get; set; }
            /// <summary>
            /// 非本位币优惠后优惠总额
            /// </summary>
            public string NBillTotalAfterPreference { get; set; }
            /// <summary>
            /// 税金总额
            /// </summary>
            public string TaxMoney { get; set; }
            /// <summary>
            /// 非本位币税金总额
            /// </summary>
            public string NTaxMoney { get; set; }
            /// <summary>
            /// 付款总额
            /// </summary>
            public string PayTotal { get; set; }
            /// <summary>
            /// 非本位币付款总额
            /// </summary>
            public string NPayTotal { get; set; }
            #endregion 合计金额

            #region 状态
            /// <summary>
            /// 打印次数
            /// </summary>
            public string PrintCount { get; set; }
            /// <summary>
            /// 摘要
            /// </summary>
            public string Explain { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
            /// <summary>
            /// 启用商品项目类型(用英文逗号隔开项目Code)
            /// </summary>
            public string PTypeItems { get; set; }
            /// <summary>
            /// 审核状态(0：未审核，1：部分审核，2：全部审核)
            /// </summary>
            public string AuditStatus { get; set; }
            /// <summary>
            /// 结/记账状态（0：未结记账，1：单笔结记账，2：连笔结记账）
            /// </summary>
            public string AccountStatus { get; set; }
            /// <summary>
            /// 单据过账时间
            /// </summary>
            public string PostTime { get; set; }
            #endregion 状态
        }
        #endregion 获取商品类单据单头信息(GetCommonBillHeadOfPType)

        #region 获取金额类单据单头信息(GetCommonBillHeadOfMoney)
        /// <summary>
        /// 获取金额类单据单头信息模型
        /// </summary>
        public class GetCommonBillHeadOfMoneyModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 单据类型
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// 结/记账状态（0：未结记账，1：单笔结记账，2：连笔结记账）
            /// </summary>
            public string AccountStatus { get; set; }
            /// <summary>
            /// 单据Code
            /// </summary>
            public string BillNumberID { get; set; }
        }
        /// <summary>
        /// Response header for a money-type bill. It has no warehouse, price-set or tax fields, so
        /// code shared with the goods header must not assume those members exist. LinkMan and
        /// Mobile default to "" and everything else defaults to null. The total fields are named
        /// like the goods header, but here BillTotal is the overall bill amount, not a sum over
        /// goods lines.
        /// </summary>
        public class GetCommonBillHeadOfMoneyBackModel
        {
            #region 基本信息
            /// <summary>
            /// 流水号
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 来源单据类型
            /// </summary>
            public string SourceBillType { get; set; }
            /// <summary>
            /// 来源流水号
            /// </summary>
            public string SourceBillNumberID { get; set; }
            /// <summary>
            /// 单据类型
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// 单据类型ID
            /// </summary>
            public string BillTypeID { get; set; }
            /// <summary>
            /// 单据类型名称
            /// </summary>
            public string BillName { get; set; }
            /// <summary>
            /// 单据编号
            /// </summary>
            public string BillCode { get; set; }
            /// <summary>
            /// 单据日期
            /// </summary>
            public string BillDate { get; set; }
            /// <summary>
            /// 币别ID
            /// </summary>
            public string CID { get; set; }
            /// <summary>
            /// 币别名称
            /// </summary>
            public string CurrencyName { get; set; }
            /// <summary>
            /// 汇率
            /// </summary>
            public string Rate { get; set; }
            #endregion 基本信息

            #region 往来单位信息
            /// <summary>
            /// 商务人员ID
            /// </summary>
            public string SID { get; set; }
            /// <summary>
            /// 商务人员代码
            /// </summary>
            public string STypeCode { get; set; }
            /// <summary>
            /// 商务人员名称
            /// </summary>
            public string STypeName { get; set; }
            /// <summary>
            /// 往来单位ID
            /// </summary>
            public string BID { get; set; }
            /// <summary>
            /// 往来单位代码
            /// </summary>
            public string BTypeCode { get; set; }
            /// <summary>
            /// 往来单位名称
            /// </summary>
            public string BTypeName { get; set; }
            /// <summary>
            /// 联系人姓名
            /// </summary>
            public string LinkMan { get; set; } = "";
            /// <summary>
            /// 联系人电话
            /// </summary>
            public string Mobile { get; set; } = "";
            #endregion 往来单位信息

            #region 经手人信息
            /// <summary>
            /// 往来单位ID
            /// </summary>
            public string DealBID { get; set; }
            /// <summary>
            /// 往来单位代码
            /// </summary>
            public string DealBTypeCode { get; set; }
            /// <summary>
            /// 往来单位名称
            /// </summary>
            public string DealBTypeName { get; set; }
            #endregion 经手人信息

            #region 单据所属使用方的一些相关信息：部门、员工、用户
            /// <summary>
            /// 部门ID
            /// </summary>
            public string DID { get; set; }
            /// <summary>
            /// 部门代码
            /// </summary>
            public string DTypeCode { get; set; }
            /// <summary>
            /// 部门名称
            /// </summary>
            public string DTypeName { get; set; }
            /// <summary>
            /// 用户ID
            /// </summary>
            public string EID { get; set; }
            /// <summary>
            /// 用户代码
            /// </summary>
            public string ETypeCode { get; set; }
            /// <summary>
            /// 用户名称
            /// </summary>
            public string ETypeName { get; set; }
            /// <summary>
            /// 经手人ID
            /// </summary>
            public string UserID { get; set; }
            /// <summary>
            /// 经手人名称
            /// </summary>
            public string UserName { get; set; }
            #endregion 单据所属使用方的一些相关信息：部门、员工、用户

            #region 合计金额(重点)
            /// <summary>
            /// 原应收/应付
            /// </summary>
            public string BeforeArApTotal { get; set; }
            /// <summary>
            /// 非本位币原应收/应付
            /// </summary>
            public string NBeforeArApTotal { get; set; }
            /// <summary>
            /// 应收/应付
            /// </summary>
            public string ArApTotal { get; set; }
            /// <summary>
            /// 非本位币应收/应付
            /// </summary>
            public string NArApTotal { get; set; }
            /// <summary>
            /// 原预存/预付
            /// </summary>
            public string BeforeYrYpTotal { get; set; }
            /// <summary>
            /// 非本位币原预存/预付
            /// </summary>
            public string NBeforeYrYpTotal { get; set; }
            /// <summary>
            /// 预存/预付
            /// </summary>
            public string YrYpTotal { get; set; }
            /// <summary>
            /// 非本位币预存/预付
            /// </summary>
            public string NYrYpTotal { get; set; }
            /// <summary>
            /// 订单总额(大计)
            /// </summary>
            public string BillTotal { get; set; }
            /// <summary>
            /// 非本位币优惠后订单总额
            /// </summary>
            public string NBillTotal { get; set; }
            /// <summary>
            /// 优惠总额
            /// </summary>
            public string PreferenceTotal { get; set; }
            /// <summary>
            /// 非本位币优惠总额
            /// </summary>
            public string NPreferenceTotal { get; set; }
            /// <summary>
            /// 优惠后订单总额
            /// </summary>
            public string BillTotalAfterPreference { get; set; }
            /// <summary>
            /// 非本位币优惠后订单总额
            /// </summary>
            public string NBillTotalAfterPreference { get; set; }
            #endregion 合计金额

            #region 状态
            /// <summary>
            /// 打印次数
            /// </summary>
            public string PrintCount { get; set; }
            /// <summary>
            /// 摘要
            /// </summary>
            public string Explain { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
            /// <summary>
            /// 审核状态(0：未审核，1：部分审核，2：全部审核)
            /// </summary>
            public string AuditStatus { get; set; }
            /// <summary>
            /// 结/记账状态（0：未结记账，1：单笔结记账，2：连笔结记账）
            /// </summary>
            public string AccountStatus { get; set; }
            /// <summary>
            /// 单据过账时间
            /// </summary>
            public string PostTime { get; set; }
            #endregion 状态
        }
        #endregion 获取金额类单据单头信息(GetCommonBillHeadOfMoney)

        #region 单据应收/应付/现收/现付/预收/预付/退款/退预存明细
        /// <summary>
        /// 单据应收/应付/现收/现付/预收/预付/退款/退预存明细(t_BillGatherData)
        /// </summary>
        public class BillGatherDataListBackModel
        {
            /// <summary>
            /// 流水号
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 行号
            /// </summary>
            public string RowNum { get; set; }
            /// <summary>
            /// 对应单据类型
            /// </summary>
            public string GatherBillType { get; set; }
            /// <summary>
            /// 对应单据流水号
            /// </summary>
            public string GatherBillNumberID { get; set; }
            /// <summary>
            /// 对应单据编号
            /// </summary>
            public string GatherBillCode { get; set; }
            /// <summary>
            /// 对应单据明细行
            /// </summary>
            public string GatherDetailID { get; set; }
            /// <summary>
            /// 对应商品ID
            /// </summary>
            public string GatherPTypeID { get; set; }
            /// <summary>
            /// 对应基本数量(确保不等于0)
            /// </summary>
            public string GatherQty { get; set; }
            /// <summary>
            /// 对应金额
            /// </summary>
            public string GatherTotal { get; set; }
            /// <summary>
            /// 对应非本位币金额
            /// </summary>
            public string NGatherTotal { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
        }
        #endregion 单据应收/应付/现收/现付/预收/预付/退款/退预存明细

        #region 单据金额类付款方式账数据列表
        /// <summary>
        /// 单据金额类付款方式账数据列表对应数据库表(t_BillMoneyPayData)
        /// </summary>
        public class BillMoneyPayDataListBackModel
        {
            /// <summary>
            /// 流水号
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 行号
            /// </summary>
            public string RowNum { get; set; }
            /// <summary>
            /// 账户ID
            /// </summary>
            public string AID { get; set; }
            /// <summary>
            /// 账户类型ID
            /// </summary>
            public string ATypeID { get; set; }
            /// <summary>
            /// 账户类型代码
            /// </summary>
            public string ATypeCode { get; set; }
            /// <summary>
            /// 账户类型名称
            /// </summary>
            public string ATypeName { get; set; }
            /// <summary>
            /// 数量(基附金额)
            /// </summary>
            public string Total { get; set; }
            /// <summary>
            /// 金额(本位金额)
            /// </summary>
            public string NTotal { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
        }
        #endregion 单据金额类付款方式账数据列表

        #region 获取订做类单据双身信息(GetOrderBillBody)
        /// <summary>
        /// GetOrderBillList模型
        /// </summary>
        public class GetOrderBillBodyModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 单据类型
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// 单据Code
            /// </summary>
            public string BillNumberID { get; set; }

            /// <summary>
            /// 第几页
            /// </summary>
            public string Page { get; set; }
            /// <summary>
            /// 每页条数
            /// </summary>
            public string PageSize { get; set; }
        }
        /// <summary>
        /// Response row for one line of an order-type bill body. Every value, including quantities,
        /// prices, rates and dates, is carried as a string, so callers must parse numbers and dates
        /// themselves and must allow for empty or null values. Prices and amounts come in pairs:
        /// the plain field is in the bill's own currency and the N-prefixed field is the
        /// non-base-currency figure. Callers should keep each pair together rather than mixing
        /// them. The pass and unfinished totals describe how much of this line later bills have
        /// used. PassBaseQty and UnfinishedBaseQty are in the base unit, while UnitQty is in the
        /// display unit given by MUID and UnitRate. Side-unit fields are a separate conversion
        /// against the same base unit.
        /// </summary>
        public class GetOrderBillBodyBackModel
        {
            #region 原始流水及行号
            /// <summary>
            /// 流水号
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 来源单据类型
            /// </summary>
            public string SourceBillType { get; set; }
            /// <summary>
            /// 来源流水号
            /// </summary>
            public string SourceBillNumberID { get; set; }
            /// <summary>
            /// 来源行号
            /// </summary>
            public string SourceDetailID { get; set; }
            /// <summary>
            /// 行号
            /// </summary>
            public string RowNum { get; set; }
            /// <summary>
            /// 明细号
            /// </summary>
            public string DetailID { get; set; }
            #endregion 原 始流水及行号

            #region 标识
            /// <summary>
            /// 赠品标记（0：普通商品，1：赠品，2：搭赠商品）
            /// </summary>
            public string GiftType { get; set; }
            /// <summary>
            /// 自用标记(0：转销售，1：仅自用)
            /// </summary>
            public string UsedType { get; set; }
            #endregion 标识

            #region 库房和商品相关信息
            /// <summary>
            /// 调入库房ID
            /// </summary>
            public string KIDIn { get; set; }
            /// <summary>
            /// 调入库房代码
            /// </summary>
            public string KTypeCodeIn { get; set; }
            /// <summary>
            /// 调入库房名称
            /// </summary>
            public string KTypeNameIn { get; set; }
            /// <summary>
            /// 调出库房ID
            /// </summary>
            public string KIDOut { get; set; }
            /// <summary>
            /// 调出库房代码
            /// </summary>
            public string KTypeCodeOut { get; set; }
            /// <summary>
            /// 调出库房名称
            /// </summary>
            public string KTypeNameOut { get; set; }
            /// <summary>
            /// 调入货位ID
            /// </summary>
            public string CargoIDIn { get; set; }
            /// <summary>
            /// 调入货位名称
            /// </summary>
            public string CargoNameIn { get; set; }
            /// <summary>
            /// 调出货位ID
            /// </summary>
            public string CargoIDOut { get; set; }
            /// <summary>
            /// 调出货位名称
            /// </summary>
            public string CargoNameOut { get; set; }
            /// <summary>
            /// 品牌ID
            /// </summary>
            public string BrandTypeID { get; set; }
            /// <summary>
            /// 品牌名称
            /// </summary>
            public string BrandTypeName { get; set; }
            /// <summary>
            /// 小计的商品类型（组合：UComplex、成套：USuite）
            /// </summary>
            public string PTypeType { get; set; }
            #endregion 库房和商品相关信息

            #region 商品相关信息
            /// <summary>
            /// 所属组合商品ID
            /// </summary>
            public string GroupPType { get; set; }
            /// <summary>
            /// 所属组合商品编码
            /// </summary>
            public string GroupProductID { get; set; }
            /// <summary>
            /// 所属组合商品名称
            /// </summary>
            public string GroupPID { get; set; }
            /// <summary>
            /// 商品ID
            /// </summary>
            public string PID { get; set; }
            /// <summary>
            /// 商品类编码
            /// </summary>
            public string PTypeID { get; set; }
            /// <summary>
            /// 商品类代码
            /// </summary>
            public string PTypeCode { get; set; }
            /// <summary>
            /// 商品类编码名称
            /// </summary>
            public string PTypeName { get; set; }
            /// <summary>
            /// 规格型号
            /// </summary>
            public string Standard { get; set; }
            /// <summary>
            /// 区域
            /// </summary>
            public string Type { get; set; }
            /// <summary>
            /// 颜色
            /// </summary>
            public string Area { get; set; }
            /// <summary>
            /// 货号
            /// </summary>
            public string GoodsCostOrder { get; set; }
            /// <summary>
            /// 批次号
            /// </summary>
            public string GoodsNumber { get; set; }
            /// <summary>
            /// 生产日期
            /// </summary>
            public string ProduceDate { get; set; }
            /// <summary>
            /// 有效期
            /// </summary>
            public string ValidDate { get; set; }
            /// <summary>
            /// 进价(可能是含税的，需要看计算方案)
            /// </summary>
            public string GoodsCostPrice { get; set; }
            #endregion 商品相关信息

            #region 单位信息及做单数量
            /// <summary>
            /// 基本单位
            /// </summary>
            public string UID { get; set; }
            /// <summary>
            /// 显示单位
            /// </summary>
            public string MUID { get; set; }
            /// <summary>
            /// 显示单位对于基本单位的换算率
            /// </summary>
            public string UnitRate { get; set; }
            /// <summary>
            /// 显示单位
            /// </summary>
            public string UnitName { get; set; }
            /// <summary>
            /// 单位单价资源(1辅助单位单价，2其他单位的换算单价)
            /// </summary>
            public string PriceSource { get; set; }
            /// <summary>
            /// 商品数量
            /// </summary>
            public string UnitQty { get; set; }
            /// <summary>
            /// 商品单价
            /// </summary>
            public string UnitPrice { get; set; }
            /// <summary>
            /// 商品金额
            /// </summary>
            public string Total { get; set; }
            /// <summary>
            /// 商品单价（非本位币）
            /// </summary>
            public string NUnitPrice { get; set; }
            /// <summary>
            /// 商品金额（非本位币）
            /// </summary>
            public string NTotal { get; set; }
            /// <summary>
            /// 商品折扣比
            /// </summary>
            public string Discount { get; set; }
            /// <summary>
            /// 折后单价
            /// </summary>
            public string DiscountPrice { get; set; }
            /// <summary>
            /// 折后金额
            /// </summary>
            public string DiscountTotal { get; set; }
            /// <summary>
            /// 折后单价（非本位币）
            /// </summary>
            public string NDiscountPrice { get; set; }
            /// <summary>
            /// 折后金额（非本位币）
            /// </summary>
            public string NDiscountTotal { get; set; }
            /// <summary>
            /// 商品税率
            /// </summary>
            public string TaxRate { get; set; }
            /// <summary>
            /// 商品税后单价
            /// </summary>
            public string TaxPrice { get; set; }
            /// <summary>
            /// 商品税后金额
            /// </summary>
            public string TaxTotal { get; set; }
            /// <summary>
            /// 商品税后单价（非本位币）
            /// </summary>
            public string NTaxPrice { get; set; }
            /// <summary>
            /// 商品税后金额（非本位币）
            /// </summary>
            public string NTaxTotal { get; set; }
            /// <summary>
            /// 商品税金
            /// </summary>
            public string TaxMoney { get; set; }
            /// <summary>
            /// 商品税金（非本位币）
            /// </summary>
            public string NTaxMoney { get; set; }
            #endregion 单位信息及做单数量

            #region 单据关联的发生数量
            /// <summary>
            /// 当前订单产生的有效通过基本数量
            /// </summary>
            public string PassBaseQty { get; set; }
            /// <summary>
            /// 当前订单产生的有效生通过金额
            /// </summary>
            public string PassTotal { get; set; }
            /// <summary>
            /// 当前订单产生的有效生通过金额（非本位币）
            /// </summary>
            public string NPassTotal { get; set; }
            /// <summary>
            /// 当前订单产生的未完成基本数量
            /// </summary>
            public string UnfinishedBaseQty { get; set; }
            /// <summary>
            /// 当前订单产生的未完成金额
            /// </summary>
            public string UnfinishedTotal { get; set; }
            /// <summary>
            /// 当前订单产生的未完成金额（非本位币）
            /// </summary>
            public string NUnfinishedTotal { get; set; }
            #endregion 单据关联的发生数量

            #region 辅助单位
            /// <summary>
            /// 辅助单位ID
            /// </summary>
            public string SideUID { get; set; }
            /// <summary>
            /// 辅助单位对基本单位的换算率
            /// </summary>
            public string SideUnitRate { get; set; }
            /// <summary>
            /// 辅助单位名称
            /// </summary>
            public string SideUnitName { get; set; }
            /// <summary>
            /// 辅助单位数量
            /// </summary>
            public string SideUnitQty { get; set; }
            #endregion 辅助单位

            #region 备注
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
            #endregion 备注
        }
        #endregion 获取订做类单据双身信息(GetOrderBillBody)

        #region 获取商品类单据单身信息(GetCommonBillBodyOfPType)
        /// <summary>
        /// 获取商品类单据单身信息模型
        /// </summary>
        public class GetCommonBillBodyOfPTypeModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 单据类型
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// 结/记账状态（0：未结记账，1：单笔结记账，2：连笔结记账）
            /// </summary>
            public string AccountStatus { get; set; }
            /// <summary>
            /// 单据Code
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 第几页
            /// </summary>
            public string Page { get; set; }
        }
        /// <summary>
        /// One serial-number entry for a goods bill body line. It holds only RowNum and no bill
        /// number, so it can only be matched to a body row within the same bill response. A line
        /// may carry several entries that share one RowNum.
        /// </summary>
        public class BodySerialListModel
        {
            /// <summary>
            /// 行号
            /// </summary>
            public string RowNum { get; set; }
            /// <summary>
            /// 对应序列号
            /// </summary>
            public string Serial { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
        }
        #endregion 获取商品类单据单身信息(GetCommonBillBodyOfPType)

        #region 获取金额类单据单身信息(GetCommonBillBodyOfMoney)
        /// <summary>
        /// 获取金额类单据单身信息模型
        /// </summary>
        public class GetCommonBillBodyOfMoneyModel : WeChatPubReqDataModel
        {
            /// <summary>
            /// 单据类型
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// 结/记账状态（0：未结记账，1：单笔结记账，2：连笔结记账）
            /// </summary>
            public string AccountStatus { get; set; }
            /// <summary>
            /// 单据Code
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 第几页
            /// </summary>
            public string Page { get; set; }
        }
        /// <summary>
        /// Response row for one line of a money-type bill body. It is keyed by BillNumberID plus
        /// RowNum and DetailID, and it carries account and membership-card references instead of
        /// goods and units. Total and NTotal follow the same base and non-base pairing as the
        /// payment rows. Numeric values stay as strings, so they are not rounded or reformatted on
        /// the way out.
        /// </summary>
        public class GetCommonBillBodyOfMoneyBackModel
        {
            /// <summary>
            /// 流水号
            /// </summary>
            public string BillNumberID { get; set; }
            /// <summary>
            /// 行号
            /// </summary>
            public string RowNum { get; set; }
            /// <summary>
            /// 明细号
            /// </summary>
            public string DetailID { get; set; }
            /// <summary>
            /// 自用标记(0：转销售，1：仅自用)
            /// </summary>
            public string UsedType { get; set; }
            /// <summary>
            /// 数据类型
            /// </summary>
            public string DataType { get; set; }
            /// <summary>
            /// 品牌ID
            /// </summary>
            public string BrandTypeID { get; set; }
            /// <summary>
            /// 品牌名称
            /// </summary>
            public string BrandTypeName { get; set; }
            /// <summary>
            /// 会员卡ID
            /// </summary>
            public string VipID { get; set; }
            /// <summary>
            /// 会员卡代码
            /// </summary>
            public string VipCardCode { get; set; }
            /// <summary>
            /// 账户ID
            /// </summary>
            public string AID { get; set; }
            /// <summary>
            /// 账户类型ID
            /// </summary>
            public string ATypeID { get; set; }
            /// <summary>
            /// 账户类型代码
            /// </summary>
            public string ATypeCode { get; set; }
            /// <summary>
            /// 账户类型名称
            /// </summary>
            public string ATypeName { get; set; }
            /// <summary>
            /// 数量(基附金额)
            /// </summary>
            public string Total { get; set; }
            /// <summary>
            /// 金额(本位金额)
            /// </summary>
            public string NTotal { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; }
        }
        #endregion 获取金额类单据单身信息(GetCommonBillBodyOfMoney)
    }
}
