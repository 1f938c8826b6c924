namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain
{
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Auditing;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 其他出库单参数类
    /// </summary>
    public class OtherOutBillEntity
    {
        /// <summary>
        /// 单据编号Id
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        ///单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 会计期间
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        ///单据类型
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 摘要整数
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 入库仓库ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 入库仓库名称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 出库仓库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 出库仓库名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        ///帐套ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 复核日期
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime PostTime { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 会计月
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲原因说明
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 草稿标记，为True时该单据为草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审批标记
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 红冲标志
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 出库类型1-6
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 往来账目ID
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 核销标记
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 复核后被修改标记
        /// </summary>
        public int IsRevisedAfterChecked { get; set; }

        /// <summary>
        /// 采购订单增加出入库单时的标记
        /// </summary>
        public int IsAppended { get; set; }

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 货位标记
        /// </summary>
        public bool IfCargo { get; set; }

        /// <summary>
        /// 多重核算项目
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 单据详细信息
        /// </summary>
        public List<OtherOutBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 自定义字段表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义字段表体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }


        /// <summary>
        /// 跳过虚仓管理
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        /// <summary>
        /// 跳过成本价校验
        /// </summary>
        public bool SkipCostPrice { get; set; }

        /// <summary>
        /// 附件ID集合
        /// </summary>
        public string FileIDList { get; set; }
    }

    /// <summary>
    /// 其他出库单明细参数类
    /// </summary>
    public class OtherOutBillDetailEntity
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 成本计算方法
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 自编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 供应商名字
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 明细ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 手工输入单位成本
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 批次成本排序
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 保质期批号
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
        /// 批次成本
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 手工输入成本单价-是否
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 1正数量 - 1负数量
        /// </summary>
        public byte RedWord { get; set; }

        /// <summary>
        /// 帐套ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 是否基本计量单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 基本计量单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 多计量单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 多计量单位的数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 单位换算公式
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 多单位计量的单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 浮动换算率计量单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位换算公式
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 浮动换算率基本单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 浮动换算率基本数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 批号ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 排序行号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 草稿标记，为True时该单据为草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否启用序列号管理
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号数量
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 全称 商品名称 + 规格型号
        /// </summary>
        public string FullName { get; set; } = string.Empty;

    }
}
