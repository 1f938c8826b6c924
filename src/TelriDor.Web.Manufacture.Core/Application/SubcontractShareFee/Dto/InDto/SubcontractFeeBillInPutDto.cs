using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.InDto
{
    /// <summary>
    /// 委外费用单明细实体
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SubcontractFeeBillInPutDto
    {
        /// <summary>
        /// 行编号，JS拼
        /// </summary>
        public int __RowIndex { get; set; }
        ///<summary>
        ///单据编号
        ///</summary>  
        public long  BillNumberID { get; set; }  
        ///<summary>
        ///单据类型
        ///</summary>  
        public int  BillType { get; set; }
        ///<summary>
        ///Id
        ///</summary>  
        public int  ID { get; set; }
        ///<summary>
        ///供应商
        ///</summary>  
        public int AID { get; set; }
        ///<summary>
        ///费用类型
        ///</summary>  
        public int  FeeType { get; set; }
        ///<summary>
        ///供应商名称
        ///</summary>  
        public string   AFullName { get; set; }
        ///<summary>
        ///未分摊金额[本位币]
        ///</summary>  
        public decimal  NTotal { get; set; }
        ///<summary>
        ///费用单Id
        ///</summary>  
        public long  FromBillNumberID { get; set; }
        ///<summary>
        ///来源单据的单据类型,0:采购费用单,1:委外费用单
        ///</summary>  
        public int  FromBillType { get; set; }
        ///<summary>
        ///来源单据的Id
        ///</summary>  
        public long  FromBillID { get; set; }
        ///<summary>
        ///行备注
        ///</summary>  
        public string  Remarks { get; set; }
        /// <summary>
        /// 供应商经手人ID
        /// </summary>
        public int  DealBID { get; set; }
        //外键业务伙伴类型表Id
        public int  BID { get; set; }
        ///<summary>
        ///币别
        ///</summary>  
        public int SID { get; set; }
        ///<summary>
        ///草稿
        ///</summary>  
        public bool  Draft { get; set; }
        ///<summary>
        ///是否红字
        ///</summary>  
        public int  RedWord { get; set; }
        ///<summary>
        ///行编号
        ///</summary>  
        public int  ShowOrder { get; set; }
        #region 计算字段
        /// <summary>
        /// 费用合计[本位币]
        /// </summary>
        public decimal Total { get; set; }//合计
        /// <summary>
        /// 待分摊[本位币]
        /// </summary>
        public decimal FeeTotal { get; set; }//费用合计【本位币】
        /// <summary>
        /// 已分摊[本位币]
        /// </summary>
        public decimal  ShareFee { get; set; }//已分摊
        #endregion

        #region 扩展翻译型字段定义
        /// <summary>
        /// 供应商经手人名字 ！只读
        /// </summary>
        public string DealFullName { get; set; }
        #endregion
        #region 扩展翻译型字段定义
        ///<summary>
        ///费用单单号
        ///</summary>    
        public string FeeBillCode { get; set; }
        #endregion
    }
}
