using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.InDto
{
    /// <summary>
    /// 委外完工验收单明细实体
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SubcontractShareFeeBillInPutDto
    {
        /// <summary>
        /// 行编号，JS拼
        /// </summary>
        public int __RowIndex { get; set; }
        ///<summary>
        ///单据编号
        ///</summary>  
        public long BillNumberID { get; set; }
        ///<summary>
        ///单据类型
        ///</summary>  
        public int BillType { get; set; }
        ///<summary>
        ///Id
        ///</summary>  
        public int ID { get; set; }
        ///<summary>
        ///供应商
        ///</summary>  
        public int AID { get; set; }
        ///<summary>
        ///产品
        ///</summary>  
        public int  PID { get; set; }
        ///<summary>
        ///产品编码
        ///</summary>  
        public string PUserCode { get; set; }
        ///<summary>
        ///产品名称
        ///</summary>  
        public string PFullName { get; set; }
        ///<summary>
        ///完工验收单——记录来源单据的单据编号
        ///</summary>  
        public long ReceiveBillNumberID { get; set; }
        ///<summary>
        ///完工验收单——记录来源单据的单据类型
        ///</summary>  
        public int ReceiveBillType { get; set; }
        ///<summary>
        ///完工验收单——记录来源单据的单据Id
        ///</summary>  
        public long ReceiveBillID { get; set; }
        ///<summary>
        ///数量
        ///</summary>  
        public decimal Qty { get; set; }
        ///<summary>
        ///加工费用
        ///</summary>  
        public decimal  ProcessingCosts { get; set; }
        ///<summary>
        ///其他加工费
        ///</summary>  
        public decimal  OtherFee { get; set; }
        ///<summary>
        ///加工费[本位币]
        ///</summary>  
        public decimal  NProcessingCosts { get; set; }
        ///<summary>
        ///其他加工费[本位币]
        ///</summary>  
        public decimal  NOtherFee { get; set; }
        ///<summary>
        ///费用合计
        ///</summary>  
        public decimal  Fee { get; set; }
        ///<summary>
        ///费用合计[本位币]
        ///</summary>  
        public decimal  NFee { get; set; }
        ///<summary>
        ///行备注
        ///</summary>  
        public string Remarks { get; set; }
        ///<summary>
        ///币别Id
        ///</summary>  
        public int SID { get; set; }
        ///<summary>
        ///是否草稿
        ///</summary>  
        public bool Draft { get; set; }
        ///<summary>
        ///是否红字
        ///</summary>  
        public int RedWord { get; set; }
        #region 扩展翻译型字段定义
        ///<summary>
        ///完工验收单——单据编号
        ///</summary>          
        public string ReceiveBillCode { get; set; }
        #endregion
    }
}
