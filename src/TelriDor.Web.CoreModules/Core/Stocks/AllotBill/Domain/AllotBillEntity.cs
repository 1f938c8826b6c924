using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.AllotModules;
using System;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain
{
    /// <summary>
    /// 调拨单实体
    /// </summary>
    public class AllotBillEntity
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public String BillDate { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public String BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 经办人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 调拨接收方
        /// </summary>
        public long AllotAccepterID { get; set; }
        /// <summary>
        /// 调拨仓位
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 调出仓位
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 发货客户
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 送货方式
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 修改人姓名
        /// </summary>
        public String ReviserName { get; set; }
        /// <summary>
        /// 过账人姓名
        /// </summary>
        public String PosterName { get; set; }
        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 是否过账
        /// </summary>
        public Boolean IfCargo { get; set; }
        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public String Explain { get; set; }
        /// <summary>
        /// 附件ID列表
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 批注
        /// </summary>
        public String Comment { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public String RedReason { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public Boolean Draft { get; set; }
        /// <summary>
        /// 审核状态
        /// 暂定为0
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        /// <summary>
        /// 红冲标记
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 是否导入
        /// </summary>
        public Boolean IsImport { get; set; }
        /// <summary>
        /// 单据属性
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 单据属性
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 核销标志
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 修改审核调拨单ID
        /// </summary>
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 变价调拨单货位批次ID
        /// </summary>
        public int PrePriceNum { get; set; } = 0;
        /// <summary>
        /// 调拨单详情List
        /// </summary>
        public List<AllotBillDetailEntity> Details { get; set; }
        /// <summary>
        /// 自定义单据扩展信息
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义表格扩展信息List
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 跳过虚仓，批量添加调拨单内所有调入货物
        /// </summary>
        public bool SkipVirtualStock { get; set; } = false;
        /// <summary>
        /// 跳过单据成本
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;
    }
    /// <summary>
    /// 调拨单明细实体
    /// </summary>
    public class AllotBillDetailEntity
    {
        /// <summary>
        /// 行索引
        /// </summary>
        public Int32 __RowIndex { get; set; }
        /// <summary>
        /// 调拨单单据ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public String Remarks { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 成本核算方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 货位编号
        /// </summary>
        public String UserCode { get; set; }
        /// <summary>
        /// 货位名称
        /// </summary>
        public String FullName { get; set; }
        /// <summary>
        /// 货位ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 单价成本
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public int GoodsOrder { get; set; }
        /// <summary>
        /// 批次
        /// </summary>
        public String GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public String ProduceDate { get; set; }
        /// <summary>
        /// 失效日期
        /// </summary>
        public String ValidDate { get; set; }
        /// <summary>
        /// 商品系统成本价CostPrice
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否使用了单价成本
        /// 1=使用了，0=没有使用
        /// </summary>
        public Boolean IsInputCostPrice { get; set; }
        /// <summary>
        /// 税种ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public Decimal Qty { get; set; }
        /// <summary>
        /// 收货数量
        /// </summary>
        public Decimal? ReceiveQty { get; set; }
        /// <summary>
        /// 退回数量
        /// </summary>
        public Decimal? RefundQty { get; set; }
        /// <summary>
        /// 核销数量
        /// </summary>
        public decimal? VerifyQty { get; set; }
        /// <summary>
        /// 已调拨数量
        /// </summary>
        public decimal? ReachAllotQty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public Decimal Price { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public Decimal Total { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public Decimal CostPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        public Decimal CostTotal { get; set; }
        /// <summary>
        /// 显示时单位是否为基本单位
        /// </summary>
        public Boolean IsBaseUnitID { get; set; }
        /// <summary>
        /// 计量单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 主辅计量单位ID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 主辅计量单位数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 主辅单位收货数量
        /// </summary>
        public decimal? ReceiveMQty { get; set; }
        /// <summary>
        /// 主辅单位退回数量
        /// </summary>
        public decimal? RefundMQty { get; set; }
        /// <summary>
        /// 主辅计量单位核销数量
        /// </summary>
        public decimal? VerifyMQty { get; set; }
        /// <summary>
        /// 主辅计量单位转换到基本需乘的系数
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 主辅计量单位转换   显示文字
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 主辅计量单位单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 辅助计量单位ID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅助计量单位转换到基本需乘的系数
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅助计量单位转换  显示文字
        /// </summary>
        public string FloatUnitMsg { get; set; }

        // 门店没有基本单位和辅助单位的概念，所以无法取得辅助单位的编码，需要增加，FloatUnit,类型为nvarchar(100)
        /// <summary>
        /// 辅助计量单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 辅助计量单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 辅助计量单位收货数量
        /// </summary>
        public decimal? ReceiveFloatQty { get; set; }
        /// <summary>
        /// 辅助计量单位退回数量
        /// </summary>
        public decimal? RefundFloatQty { get; set; }
        /// <summary>
        /// 辅助计量单位数核销数量
        /// </summary>
        public decimal? VerifyFloatQty { get; set; }
        /// <summary>
        /// 调入仓位ID
        /// </summary>
        public int InCargoID { get; set; }
        /// <summary>
        /// 红冲标记
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 调出仓位ID
        /// </summary>
        public int OutCargoID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 调拨单单据ID
        /// </summary>
        public long AllotBillNumberID { get; set; }
        /// <summary>
        /// 调拨单货物ID
        /// </summary>
        public int AllotBillID { get; set; }
        /// <summary>
        /// 行索引
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public Boolean Draft { get; set; }
        /// <summary>
        /// 调拨仓位
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 调拨仓位
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public String Serial { get; set; }
        /// <summary>
        /// 备用字段1
        /// </summary>
        public String Remarks1 { get; set; }
        /// <summary>
        /// 备用字段2
        /// </summary>
        public String Remarks2 { get; set; }
    }
}
