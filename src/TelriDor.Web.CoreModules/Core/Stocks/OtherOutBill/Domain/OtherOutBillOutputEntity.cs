using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models.Bill.OtherBills;


namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain
{
    /// <summary>
    /// Output view of an other outbound document, built on the shared other-bill index model.
    /// Unlike the entity, IfAudit here is a plain int: 1 means audited, 2 means audit cancelled and
    /// 0 is the initial value after save. A mapping from the entity's IfAuditStatus enum must keep
    /// those numbers. ImportType again defaults to -999, meaning no import mode was chosen.
    /// WithFile is a flag showing whether the document has attachments, while the entity holds the
    /// FileIDList string instead. Details holds output detail rows and is null unless it is filled
    /// in.
    /// </summary>
    public class OtherOutBillOutputEntity : OtherBill_IndexBaseModel
    {
        /// <summary>
        ///     调入仓库
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        ///     调入仓库名称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        ///     调出仓库
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        ///     调出仓库名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        ///     总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        ///     总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        ///     会计期间
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        ///     是否有附件
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        ///     红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        ///     当前是否审核，1为审核，2为取消审核，0为保存初始值
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        ///     是否红冲单据
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///     账户（多账户类型）
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        ///     应收应付科目
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        ///     故障类型（1：审核后未记账红冲 2：核销后未审核红冲 3：正常）
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        ///     核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        ///     保存前审核标志 0未标记 1标记为发生
        /// </summary>
        public int IsRevisedAfterChecked { get; set; }

        /// <summary>
        ///     已追加
        /// </summary>
        public int IsAppended { get; set; }

        /// <summary>
        ///     多账户明细
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        ///     明细表
        /// </summary>
        public List<OtherOutBillDetailOutputEntity> Details { get; set; }

        /// <summary>
        /// 单据导入模式-与微信客户端保持一致
        /// 0 - 新增模式，即每次导入时都创建新数据.1 - 追加模式，导入数据时可选择追加至已有单据.2 - 更新模式，导入数据后根据所选字段更新库中已有数据.3 - 强制更新模式,导入数据后根据所选字段强制更新库中已有数据.4 - 合并相同商品所在行（注：商品名称为必选字段）
        /// </summary>
        public int ImportType { get; set; } = -999;


        /// <summary>
        ///     单据关联的自定义单据索引
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        ///     单据关联的自定义单据明细
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }


    /// <summary>
    /// Output detail row. It adds cost, batch, red-reversal and serial fields on top of the shared
    /// other-bill detail base model. Serial uses the same comma-separated format as the entity
    /// detail row, so both must be changed together.
    /// </summary>
    public class OtherOutBillDetailOutputEntity : OtherBill_DetailsBaseModel
    {
        /// <summary>
        ///     输入成本价
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        ///     商品成本价
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        ///     批次编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        ///     生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        ///     有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        ///     商品成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        ///     是否输入成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        ///     是否红冲表体
        /// </summary>
        public byte RedWord { get; set; }


        /// <summary>
        ///     序列号:序列号之间用逗号分开
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        ///     多序列号跟踪（序列号之间用逗号分开）
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        ///     序列号列长
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        ///     备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        ///     备注2
        /// </summary>
        public string Remarks2 { get; set; }
    }
}
