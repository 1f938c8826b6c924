using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;


namespace TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.OutDto
{
    /// <summary>
    /// 委外分摊单表头实体
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SubcontractShareFeeIndexOutPutDto : BillBase_IndexModel, INewBillResponse, IBillIndexAgreeOn
    {
        ///<summary>
        ///视图类型,0:AP,1:CB
        ///</summary>  
        public int GridType { get; set;}
        ///<summary>
        ///是否草稿
        ///</summary>  
        public bool Draft { get; set;}
        ///<summary>
        ///经手人ID,外键员工表Id
        ///</summary>  
        public int EID { get; set;}
        ///<summary>
        ///是否红字
        ///</summary>  
        public int RedWord { get; set;}
        ///<summary>
        ///期间,单据日期所属期间
        ///</summary>  
        public int Period { get; set;}
        ///<summary>
        ///经手人名称
        ///</summary>  
        public string EFullName { get; set;}
        ///<summary>
        ///部门Id
        ///</summary>  
        public int DID { get; set;}
        ///<summary>
        ///部门名称
        ///</summary>  
        public string DFullName { get; set;}
        ///<summary>
        ///关联附件,是否含有关联附件
        ///</summary>  
        public int WithFile { get; set;}
        ///<summary>
        ///币别Id
        ///</summary>  
        public int SID { get; set;}
        ///<summary>
        ///币别名称
        ///</summary>  
        public string SFullName { get; set;}
        #region 扩展附加字段定义
        /// <summary>
        /// Completed subcontract acceptance lines that receive the shared fees, returned to the
        /// page with the header.
        /// </summary>
        public List<SubcontractShareFeeBillOutPutDto> Details { get; set;}
        /// <summary>
        /// Fee lines whose amounts are spread over Details; each carries its own total,
        /// already-shared amount and this allocation.
        /// </summary>
        public List<SubcontractFeeBillOutPutDto> FeeDetails { get; set;}
        #endregion
        #region 计算字段
        /// <summary>
        /// 数量合计
        /// </summary>
        public decimal TotalQty { get; set; }//总数量
        /// <summary>
        /// 本位币金额合计
        /// </summary>
        public decimal TotalMoney { get; set; }//总金额
        /// <summary>
        /// 外币金额合计
        /// </summary>
        public decimal NTotalMoney { get; set; }//本位币合计
        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }//审核状态  
        #endregion
    }
}
