using TelriDor.Web.BasicConfigModules.Application.Dto.QcOption.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcOption
{
    /// <summary>
    /// QcOptionValidator checks the product-category rights on PID, then checks every detail row
    /// for existence, disabled state and duplicates.
    /// </summary>
    [Validator(typeof(QcOptionValidator))]
    public class QcOptionInput : BillEntityDto
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string PQSID { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 商品全程
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string PUserCode { get; set; }

        /// <summary>
        /// The validator reads Details.Count without a null check. A null list throws and comes
        /// back as the wrapped "质检方案数据校验过程" exception.
        /// </summary>
        public List<QcOptionDetails> Details { get; set; }

        /// <summary>
        /// 质检方案描述
        /// </summary>
        public string PQSComment { get; set; }

        /// <summary>
        /// 是否跳过检查
        /// </summary>
        public bool SkipCheckExists { get; set; }

        /// <summary>
        /// 采购模式
        /// </summary>
        public int pqtype {get;set;}

        /// <summary>
        /// 采购占比
        /// </summary>
        public decimal pqratio {get;set;}

        /// <summary>
        /// 是否修改生产类型
        /// </summary>
        public bool IsModifyPtype { get; set; }
    }

    /// <summary>
    /// Deleted is an int here, and the validator treats 1 as disabled.
    /// </summary>
    public class QcOptionDetails
    {
        /// <summary>
        /// 质量编码
        /// </summary>
        public int PQID { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string Usercode { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Fullname { get; set; }
        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }
        /// <summary>
        /// 删除
        /// </summary>
        public int Deleted { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// The row index travels with each detail row. The validator counts rows itself and does
        /// not read this value.
        /// </summary>
        public int __RowIndex { get; set; }
    }
}
