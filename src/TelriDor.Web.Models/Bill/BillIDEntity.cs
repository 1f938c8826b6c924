using System;


namespace TelriDor.Web.Models.Bill
{
    using TelriDor.Web.Models.Bill;

    /// <summary>
    /// 单据ID实体
    /// </summary>
    [Serializable]
    public class BillIDEntity : IBillIDEntity
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public BillIDEntity()
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <remarks>
        /// 2012-3-17,在这相当于重载构造函数
        /// 在反序列化时，无法直接使用这个构造函数
        /// </remarks>
        public BillIDEntity(int billType, long billNumberID, long id)
        {
            // This takes the bill type as a raw int and does not check that it exists in BillType.
            BillType = billType;
            BillNumberID = billNumberID;
            ID = id;
        }

        /// <summary>
        /// This converts the enum through ToInt and then runs the int constructor.
        /// </summary>
        public BillIDEntity(BillType billType, long billNumberID, long id)
            : this(billType.ToInt(), billNumberID, id)
        {
        }

        /// <summary>
        /// A plain cast. An int with no matching BillType member gives an unnamed enum value, not
        /// an error.
        /// </summary>
        public BillType ToEnum()
        {
            return (BillType)BillType;
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 单据子ID
        /// </summary>
        public Int64 ID { get; set; }
    }


    /// <summary>
    /// 单据索引
    /// </summary>
    public struct BillIndexID
    {
        /// <summary>
        /// BillIndexID is a struct, so copies are independent and the default value has both fields
        /// set to 0.
        /// </summary>
        public BillIndexID(int billType, long billNumberID)
        {
            BillNumberID = billNumberID;
            BillType = billType;
        }

        /// <summary>
        /// 单据编号
        /// </summary>
        public Int64 BillNumberID { get; set; }

        public int BillType { get; set; }
    }


    /// <summary>
    /// 单据的转换关系记录表
    /// </summary>
    /// <remarks>
    /// 用于从结算价追溯到上一个 价格位置1  修改
    /// </remarks>
    public struct ComparePriceToSourceBillIndex
    {
        /// <summary>
        /// 当前账套编码
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        /// <remarks>
        /// 业务类型的时候是收发类别
        /// </remarks>
        public int BID { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 子表ID
        /// </summary>
        public int ID { get; set; }
    }

    /// <summary>
    /// 单据的转换关系记录表
    /// </summary>
    /// <remarks>
    /// 用于从结算价追溯到上一个 价格位置2  修改
    /// </remarks>
    public class ComparePriceToSourceBillEntity
    {
        /// <summary>
        /// This row links a bill line to its source bill through FromBillNumberID, FromBillID and
        /// FromBillType. It is used to trace the settlement price back to the earlier price.
        /// </summary>
        public Int32 CID { get; set; }

        /// <summary>
        /// BID
        /// </summary>
        public Int32 BID { get; set; }
        /// <summary>
        /// DealBID
        /// </summary>
        public Int32 DealBID { get; set; }
        /// <summary>
        /// EID
        /// </summary>
        public Int32 EID { get; set; }
        /// <summary>
        /// SourceEID
        /// </summary>
        public Int32 SourceEID { get; set; }
        /// <summary>
        /// DID
        /// </summary>
        public Int32 DID { get; set; }
        /// <summary>
        /// Redword
        /// </summary>
        public Int32 Redword { get; set; }

        /// <summary>
        /// UnTotalMoney
        /// </summary>
        public decimal UnTotalMoney { get; set; }

        public decimal UnNTotalMoney { get; set; }

        public Int32 BillType { get; set; }

        public Int64 BillNumberID { get; set; }
        /// <summary>
        /// BillCode
        /// </summary>
        public String BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        /// <remarks>
        /// 单据日期可能是个字符串, 2012-12-04
        /// 也可能是1900-01-01 00:00:00.000
        /// 如果你把他转为DateTime,是会varchar转换DateTime报错
        /// 所以可以 conver(varchar(36),BillDate,120)
        /// </remarks>
        public String BillDate { get; set; }
        /// <summary>
        /// 对应单据的SID 一般跟BID相同， 但是考虑到可能真实的情况
        /// </summary>
        public Int32 SID { get; set; }
        /// <summary>
        /// FromBillNumberID
        /// </summary>
        public Int64 FromBillNumberID { get; set; }
        /// <summary>
        /// FromBillID
        /// </summary>
        public Int64 FromBillID { get; set; }

        public Int32 FromBillType { get; set; }

        /// <summary>
        /// Rate
        /// </summary>
        public Decimal Rate { get; set; }

        public Int32 ID { get; set; }
    }

    /// <summary>
    /// 虚拟库存
    /// </summary>
    [Serializable]
    public class VirtualStockEntity : IEntity
    {
        /// <summary>
        /// 账套ID
        /// </summary>
        public Int32 KID { get; set; }
        /// <summary>
        /// 仓库主表ID
        /// </summary>
        public Int32 PID { get; set; }
        /// <summary>
        /// 生成日期
        /// </summary>
        public String ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public String ValidDate { get; set; }
        /// <summary>
        /// 物料ID
        /// </summary>
        public Int32 ItemID { get; set; }
        /// <summary>
        /// 物料编号
        /// </summary>
        public String GoodsNumber { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public Int32 CargoID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public Decimal Qty { get; set; }
        /// <summary>
        /// 标准计量单位ID
        /// </summary>
        public Int32 Unit { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public Decimal CostPrice { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public Int32 OrderId { get; set; }
    }
}
