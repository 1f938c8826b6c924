namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain
{
    using AutoMapper;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Bill.OtherBills;
    using System.Collections.Generic;
    using System;
    using TelriDor.Web.Models.PermissionCheck.MpCheckBox;

    /// <summary>
    /// Output view of an other stock issue document header, extending the shared other-bill header
    /// with warehouse, totals, red-reversal, write-off and multi-accounting fields. IfAudit is a
    /// plain int here, while the input entity uses the IfAuditStatus enum, so mapping between the
    /// two depends on the enum's underlying values.
    /// </summary>
    public class OtherOutBillOutputEntity : OtherBill_IndexBaseModel
    {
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
        /// 红冲原因说明
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 审批标记
        /// </summary>
        public int IfAudit { get; set; }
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
        /// 多重核算项目
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 单据详细信息
        /// </summary>
        public List<OtherOutBillDetailOutputEntity> Details { get; set; }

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

    }

    /// <summary>
    /// Output view of one issue line, adding batch cost, shelf-life batch, red-word and
    /// serial-number fields to the shared other-bill detail base. RedWord is a byte, so it cannot
    /// hold a negative value.
    /// </summary>
    public class OtherOutBillDetailOutputEntity : OtherBill_DetailsBaseModel
    {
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
        /// 序列化
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 是否序列化
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列化长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 备注一
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注二
        /// </summary>
        public string Remarks2 { get; set; }

    }
}
