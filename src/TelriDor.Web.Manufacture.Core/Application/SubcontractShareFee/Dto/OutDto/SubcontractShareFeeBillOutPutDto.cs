using TelriDor.Web.Models.Bill;
using System;


namespace TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.OutDto
{
    /// <summary>
    /// 委外完工验收单明细实体
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SubcontractShareFeeBillOutPutDto:BillBase_DetailsModel
    {
        ///<summary>
        ///单据类型,0:完工验收单,1:工时分摊单
        ///</summary>  
        public  int BillType { get; set;}
        ///<summary>
        ///供应商
        ///</summary>  
        public  int Aid { get; set;}
        ///<summary>
        ///产品
        ///</summary>  
        public  int Pid { get; set;}
        ///<summary>
        ///产品编码
        ///</summary>  
        public  string PUserCode { get; set;}
        ///<summary>
        ///产品
        ///</summary>  
        public  string PFullName { get; set;}
        ///<summary>
        ///完工验收单——记录来源单据的单据编号
        ///</summary>  
        public  long ReceiveBillNumberId { get; set;}
        ///<summary>
        ///完工验收单——记录来源单据的单据类型
        ///</summary>  
        public  int ReceiveBillType { get; set;}
        ///<summary>
        ///完工验收单——记录来源单据的单据Id
        ///</summary>  
        public  int ReceiveBillId { get; set;}
        ///<summary>
        ///数量
        ///</summary>  
        public  decimal Qty { get; set;}
        ///<summary>
        ///加工费用
        ///</summary>  
        public  decimal ProcessingCosts { get; set;}
        ///<summary>
        ///其他加工费
        ///</summary>  
        public  decimal OtherFee { get; set;}
        ///<summary>
        ///加工费[本位币]
        ///</summary>  
        public  decimal NProcessingCosts { get; set;}
        ///<summary>
        ///其他加工费[本位币]
        ///</summary>  
        public  decimal NOtherFee { get; set;}
        ///<summary>
        ///费用合计
        ///</summary>  
        public  decimal Fee { get; set;}
        ///<summary>
        ///费用合计[本位币]
        ///</summary>  
        public  decimal NFee { get; set;}
        ///<summary>
        ///行备注
        ///</summary>  
        public  string Remarks { get; set;}
        ///<summary>
        ///是否草稿
        ///</summary>  
        public  int Draft { get; set;}
        ///<summary>
        ///是否红字
        ///</summary>  
        public  int RedWord { get; set;}
        #region 关联属性
        ///<summary>
        ///供应商名称
        ///</summary>  
        public string  BFullName { get; set;}
        ///<summary>
        ///经手人
        ///</summary>  
        public string  DealFullName { get; set;}
        ///<summary>
        ///委外任务单单号
        ///</summary>  
        public string  TaskBillCode { get; set;}
        ///<summary>
        ///委外任务单的单据类型
        ///</summary>  
        public int  TaskBillType { get; set;}
        ///<summary>
        ///任务单Id
        ///</summary>  
        public long  TaskBillNumberId { get; set; }         
        #endregion
        #region 复杂类型-无来源
        ///<summary>
        ///加工类型
        ///</summary>  
        public string SubcontractType { get; set;}
        ///<summary>
        ///完工验收单——单据编号
        ///</summary>  
        public string ReceiveBillCode { get; set; }
        ///<summary>
        ///完工验收单——表头备注Comment
        ///</summary>  
        public string ReceiveComment { get; set; }
        ///<summary>
        ///完工验收单——表头备注Remarks
        ///</summary>  
        public string ReceiveRemarks { get; set; }
        ///<summary>
        ///标准加工时间
        ///</summary>  
        public decimal FixedTime { get; set; }
        ///<summary>
        ///加工时间[小时]
        ///</summary>  
        public decimal ActualTime { get; set; }
        ///<summary>
        ///加工费单价
        ///</summary>  
        public decimal Price { get; set; }
        ///<summary>
        ///本次分配总金额[本位币]
        ///</summary>  
        public decimal Total { get; set; }
        ///<summary>
        ///已分配加工费
        ///</summary>  
        public decimal ShareProcessingCosts { get; set; }
        /// <summary>
        /// 已分配其他加工费
        /// </summary>
        public decimal ShareOtherFee { get; set; }
        #endregion
    }
}
