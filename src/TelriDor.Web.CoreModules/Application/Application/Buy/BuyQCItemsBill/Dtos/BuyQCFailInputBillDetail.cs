namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill.Dtos
{
    using AutoMapper;
    using Galbenia;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Buy_QCFailInputBillDetail的dto类
    /// </summary>
    [AutoMap(typeof(CoreModules.Biz.Buy.BuyQCItems.Buy_QCFailInputBillDetail))]
    public class BuyQCFailInputBillDetail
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
        /// 数量
        /// </summary>
        [DisplayName("数量")]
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
        /// 不良类型
        /// </summary>
        [DisplayName("不良类型")]
        [Required]
        [Range(0,255)]
        public int FailType { get; set; }

        /// <summary>
        /// 扣款
        /// </summary>
        [DisplayName("扣款")]
        [Required]
        public decimal Discount { get; set; }

        /// <summary>
        /// 不合格原因
        /// </summary>
        [DisplayName("不合格原因")]
        [Required]
        [MaxLength(40)]
        public string FailResult { get; set; }

        /// <summary>
        /// 任务状态
        /// </summary>
        [DisplayName("任务状态")]
        [Required]
        [MaxLength(3)]
        public string BillState { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DisplayName("备注")]
        [MaxLength(400)]
        public string Remarks { get; set; }

        /// <summary>
        /// 行显示顺序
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


    }
}
