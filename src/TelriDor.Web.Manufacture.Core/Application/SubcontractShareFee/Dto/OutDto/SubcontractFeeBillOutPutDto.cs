using TelriDor.Web.Models.Bill;
using System;


namespace TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.OutDto
{
    /// <summary>
    /// 委外费用单明细实体
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SubcontractFeeBillOutPutDto:BillBase_DetailsModel
    {
        /// <summary>
        /// 供应商Id
        /// </summary>
        public int Aid { get; set; }
        ///<summary>
        ///费用类型
        ///</summary>  
        public int  FeeType { get; set; }
        ///<summary>
        ///来源单据单据编号
        ///</summary>  
        public long  FromBillNumberId { get; set; }
        ///<summary>
        ///来源单据类型
        ///</summary>  
        public int  FromBillType { get; set; }
        ///<summary>
        ///来源单据的Id
        ///</summary>  
        public int  FromBillId { get; set; }
        ///<summary>
        ///是否草稿
        ///</summary>  
        public int  Draft { get; set; }
        ///<summary>
        ///是否红字
        ///</summary>  
        public int  RedWord { get; set; }

        ///<summary>
        ///经手人
        ///</summary>  
        public string  DealFullName { get; set; }
        ///<summary>
        ///供应商名称
        ///</summary>  
        public string  BFullName { get; set; }
        ///<summary>
        ///费用单单号
        ///</summary>  
        public string  FeeBillCode { get; set; }
        ///<summary>
        ///单据类型
        ///</summary>  
        public string  TypeName { get; set; }
        ///<summary>
        ///供应商编码
        ///</summary>  
        public string  AUserCode { get; set; }
        ///<summary>
        ///供应商名称
        ///</summary>  
        public string  AFullName { get; set; }
        ///<summary>
        ///费用合计[本位币]
        ///</summary>  
        public decimal  FeeTotal { get; set; }
        ///<summary>
        ///已分摊[本位币]
        ///</summary>  
        public decimal  ShareFee { get; set; }
        ///<summary>
        ///本次分配[本位币]
        ///</summary>  
        public decimal  Total { get; set; }
        #region 复杂类型-无来源
        ///<summary>
        ///说明
        ///</summary>  
        public string Comment { get; set; }
        ///<summary>
        ///行备注
        ///</summary>  
        public string Remarks { get; set; }
        #endregion
    }
}
