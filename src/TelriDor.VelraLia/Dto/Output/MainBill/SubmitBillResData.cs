using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Output.MainBill
{
    /// <summary>
    /// 返回模型 公用模型
    /// </summary>
    public class SubmitBillResData
    {
        /// <summary>
        /// Client-side document ID, echoed back so the app can match this result to the document it
        /// submitted.
        /// </summary>
        public string AppBillID { get; set; }   //单据ID
        /// <summary>
        /// Server counter ID, separate from the client ID; later reversal or write-off results
        /// carry this one.
        /// </summary>
        public string BillNumberID { get; set; }   //服务器计数器ID
        public string BillCode { get; set; }   //单据编号
        /// <summary>
        /// Kept as a string flag; its values are not interpreted in this model.
        /// </summary>
        public string AccountStatus { get; set; } //影响账务标识
        /// <summary>
        /// Defaults to "0" so a result always carries an audit status even when none is set.
        /// </summary>
        public string AuditStatus { get; set; } = "0"; //审核状态
        /// <summary>
        /// Null unless a control rule was triggered during submission.
        /// </summary>
        public SubmitCheckControlItem SubmitCheckControlItem { get; set; }
    }

    /// <summary>
    /// 提交单据，校验控制规则 返回模型
    /// </summary>
    public class SubmitCheckControlItem
    {
        public string ControlItem { get; set; }   //控制项
        public string ControlWay { get; set; }  //控制方式
        /// <summary>
        /// Value 2 means the document was saved but not synchronized.
        /// </summary>
        public string ControlBillSubmitType { get; set; }   //单据保存类型   2=仅保存不同步
        /// <summary>
        /// Value 1 flags items that are out of stock, and 2 flags items whose stock would go
        /// negative.
        /// </summary>
        public string CheckShowDataType { get; set; }   //库存提醒类型   1=缺货   2=负库存
        /// <summary>
        /// Holds full message texts for display; it may be null when no messages were produced.
        /// </summary>
        public List<string> MsgDataList { get; set; } //完整消息数据列表
        public InventoryControlData InventoryControlData { get; set; }   //库存预警控制
    }

    /// <summary>
    /// 单据保存控制规则
    /// </summary>
    public class InventoryControlData
    {
        /// <summary>
        /// String flag for whether the stock check uses virtual inventory; it is not parsed here.
        /// </summary>
        public string VirtualInventoryJudgment { get; set; }  //单据判断虚仓
        /// <summary>
        /// Items that failed the stock check, one row per warehouse, location and batch
        /// combination.
        /// </summary>
        public List<PTypeList> PTypeList { get; set; }   //商品列表
    }

    /// <summary>
    /// 商品数据
    /// </summary>
    public class PTypeList
    {
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string KID { get; set; }
        /// <summary>
        /// 仓库代码
        /// </summary>
        public string KTypeCode { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KTypeName { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 商品代码
        /// </summary>
        public string PTypeCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string PTypeName { get; set; }
        /// <summary>
        /// 货位ID
        /// </summary>
        public string CargoID { get; set; }
        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoName { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 到期日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 批号ID
        /// </summary>
        public string ItemID { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public string BaseQty { get; set; }
        /// <summary>
        /// 库存数量
        /// </summary>
        public string StockQty { get; set; }
    }

    /// <summary>
    /// Lower-case property names keep the serialized field names in lower case; renaming a property
    /// changes the field it binds to.
    /// </summary>
    public class LorravikPTypeList
    {
        /// <summary>
        /// 商品id
        /// </summary>
        public string pid { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string pusercode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string pfullname { get; set; }
        /// <summary>
        /// 仓库id
        /// </summary>
        public string kid { get; set; }
        /// <summary>
        /// 仓库编号
        /// </summary>
        public string kusercode { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string kfullname { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string producedate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string validdate { get; set; }
        /// <summary>
        /// Batch and location fields match PTypeList, using lower-case names.
        /// </summary>
        public string itemid { get; set; }
        public string itemname { get; set; }
        public string goodsnumber { get; set; }
        public string cargoid { get; set; }
        public string cargofullname { get; set; }
        public string goodscostprice { get; set; }
        /// <summary>
        /// 查询单位
        /// </summary>
        public string billqty { get; set; }
        /// <summary>
        /// 实际库存
        /// </summary>
        public string qty { get; set; }
        /// <summary>
        /// 商品批次库存表 借数量
        /// </summary>
        public string borrowqty { get; set; }
        /// <summary>
        /// 商品批次库存表  贷数量
        /// </summary>
        public string lendqty { get; set; }
        /// <summary>
        ///  预占库存
        /// </summary>
        public string rqty { get; set; }
        /// <summary>
        /// 在途库存
        /// </summary>
        public string cqty { get; set; }
        /// <summary>
        /// 销售订货在途表
        /// </summary>
        public string saleorderqty { get; set; }
        /// <summary>
        /// 采购订货在途表
        /// </summary>
        public string buyorderqty { get; set; }
        /// <summary>
        /// 进销存单据草稿表
        /// </summary>
        public string currentdraftqty { get; set; }
        /// <summary>
        /// 虚拟库存数量
        /// </summary>
        public string vqty { get; set; }
    }
}
