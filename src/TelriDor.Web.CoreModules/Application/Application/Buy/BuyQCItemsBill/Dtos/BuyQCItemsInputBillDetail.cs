namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill.Dtos
{
    using AutoMapper;
    using Galbenia;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Buy_QCItemsInputBillDetail的dto类
    /// </summary>
    [AutoMap(typeof(CoreModules.Biz.Buy.BuyQCItems.Buy_QCItemsInputBillDetail))]
    public class BuyQCItemsInputBillDetail
    {
        /// <summary> 
        /// 行号
        /// </summary>
        [DisplayName("行号")]
        public int __RowIndex { get; set; }

        ///<summary>
        ///此条明细来自哪张单据哪行明细
        ///</summary>
        [DisplayName("此条明细来自哪张单据哪行明细")]
        public long BillNumberId { get; set; }

        ///<summary>
        ///来源单据类型
        ///</summary>
        [DisplayName("来源单据类型")]
        public TelriDor.Web.Models.BillType BillType { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        [DisplayName("ID")]
        public Nullable<int> ID { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [DisplayName("")]
        public long BillID { get; set; }

        /// <summary>
        /// 品质团队人 
        /// </summary>
        [DisplayName("品质团队人")]
        [Required]
        public long PQID { get; set; }

        /// <summary>
        /// 工号
        /// </summary>
        [DisplayName("品质团队人工号")]
        public string PQUserCode { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [DisplayName("品质团队人姓名")]
        public string PQFullName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        [DisplayName("部门")]
        [Required]
        public int DID { get; set; }

        /// <summary>
        /// 部门编码
        /// </summary>
        [DisplayName("部门")]
        public string DUserCode { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        [DisplayName("部门")]
        public string DFullName { get; set; }

        /// <summary>
        /// 班组 
        /// </summary>
        [DisplayName("班组")]
        [Required]
        public int EID { get; set; }

        /// <summary>
        /// 班组编码
        /// </summary>
        [DisplayName("班组")]
        public string EUserCode { get; set; }

        /// <summary>
        /// 班组名称
        /// </summary>
        [DisplayName("班组")]
        public string EFullName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [DisplayName("首检数量")]
        [DisplayFormat(DataFormatString = "{0:f2}")]
        [Required]
        public decimal Qty { get; set; }

        /// <summary>
        /// 辅单位ID
        /// </summary>
        [DisplayName("辅单位ID")]
        [Required]
        public int FloatUID { get; set; }

        /// <summary>
        /// 转换系数
        /// </summary>
        [DisplayName("转换系数")]
        [DisplayFormat(DataFormatString = "{0:f2}")]
        [Required]
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 统计单位的转换公式
        /// </summary>
        [DisplayName("统计单位的转换公式")]
        [MaxLength(40)]
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 辅数量
        /// </summary>
        [DisplayName("辅数量")]
        [DisplayFormat(DataFormatString = "{0:f2}")]
        [Required]
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 合格数
        /// </summary>
        [DisplayName("合格数")]
        [DisplayFormat(DataFormatString = "{0:f2}")]
        [Required]
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 辅合格数
        /// </summary>
        [DisplayName("辅合格数")]
        [DisplayFormat(DataFormatString = "{0:f2}")]
        [Required]
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 不合格数
        /// </summary>
        [DisplayName("不合格数")]
        [DisplayFormat(DataFormatString = "{0:f2}")]
        [Required]
        public decimal FailQty { get; set; }

        /// <summary>
        /// 辅不合格数
        /// </summary>
        [DisplayName("辅不合格数")]
        [DisplayFormat(DataFormatString = "{0:f2}")]
        [Required]
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// 生产任务的编号
        /// </summary>
        [DisplayName("生产任务的编号")]
        [Required]
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 生产任务的ID
        /// </summary>
        [DisplayName("生产任务的ID")]
        [Required]
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        [DisplayName("来源单据类型")]
        [Required]
        [Range(0, 255)]
        public int FromBillType { get; set; }

        /// <summary>
        /// 上级单据类型
        /// </summary>
        [DisplayName("上级单据类型")]
        [Required]
        [Range(0, 255)]
        public int OrderBillType { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        [DisplayName("订单编号")]
        [Required]
        public int OrderBillNumberID { get; set; }

        /// <summary>
        /// 订单行ID
        /// </summary>
        [DisplayName("订单行ID")]
        [Required]
        public int OrderBillID { get; set; }

        /// <summary>
        /// 行顺序
        /// </summary>
        [DisplayName("RowShowOrder")]
        [Required]
        public int ShowOrder { get; set; }

        /// <summary>
        /// 父子单据相关联行号
        /// </summary>
        [DisplayName("父子单据相关联行号")]
        [MaxLength(50)]
        public string RelativeRowID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DisplayName("备注")]
        [MaxLength(400)]
        public string Remarks { get; set; }

        /// <summary>
        /// 不合格原因
        /// </summary>
        [DisplayName("不合格原因")]
        [MaxLength(40)]
        public string FailResult { get; set; }

    }
}
