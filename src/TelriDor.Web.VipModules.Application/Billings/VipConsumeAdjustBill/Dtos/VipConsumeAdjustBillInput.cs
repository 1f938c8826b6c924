using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill.Dtos.Validation;
using Galbenia.AutoMappers;


namespace TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill.Dtos
{
    /// <summary>
    /// 会员消耗调整单据头信息
    /// </summary>
    [Validator(typeof(VipConsumeAdjustBillHeaderValidator))]
    [CreateMapTo(typeof(TelriDor.Web.VipModules.Core.Billings.VipConsumeAdjustBill.Domain.VipConsumeAdjustBillEntity))]
    public class VipConsumeAdjustBillInput : BillEntityDto
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; } = SessionManager.EID;
       
       
        /// <summary>
        /// 经手人eid
        /// </summary>
        public int? Eid { get; set; }

        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }  

        /// <summary>
        /// 增加的调整值
        /// </summary>
        public decimal? Increase { get; set; }

        /// <summary>
        /// 减少的调整值
        /// </summary>
        public decimal? Reduction { get; set; }

        /// <summary>
        /// 调整金额小计
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 调整原因
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// 是否走手机端
        /// </summary>
        public int IsSend { get; set; }

        /// <summary>
        /// 详细类型：1：线下会员，2：线上会员
        /// </summary>
        public int Ntype { get; set; }

        /// <summary>
        /// 会员Id
        /// </summary>
        public int VipId { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNo { get; set; }

        /// <summary>
        /// 模板卡号
        /// </summary>
        public string TCardNo { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int? ImportType { get; set; } = -999;
    }
}
