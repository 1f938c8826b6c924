/*
 * Shapes read when an invoice is built from source bills. InvoiceToSourceBillIndex is a struct, so
 * two indexes with equal CID and BID are equal by value and can serve as one grouping key.
 * InvoiceToSourceBillEntity mixes header and detail fields of one source bill; all its amounts,
 * Rate and Tax are non-nullable decimals that read 0 when nothing is loaded. BillType is a plain
 * int here, and IsInvoiceDone, IsInvoiceStop and Redword are int flags rather than bools.
 */
using TelriDor.DbConnection;
namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice
{
    //20170803 用于发票单生成时读取源单明细表的合计式索引
    public struct InvoiceToSourceBillIndex
    {
        /// <summary>
        /// A default index holds CID 0 and BID 0, so an unset key still groups, under customer 0
        /// and contract 0.
        /// </summary>
        public int CID { get; set; }//客户
        public int BID { get; set; }//商品合同
    }

    //20170803 用于发票单生成时读取源单的抬头及明细表数据
    public class InvoiceToSourceBillEntity : IEntity
    {
        //明细表返回字段 以下第一部分字段为必返回字段（参与插入列表及合同 回写数量及金额）
        
        //20170927订单客户ID  明细合计时 使用主表客户芝生成（销售订单无客户，通过人员--客户关系表读取）
        public int CID { get; set; }    
        //20170920 抬头合同结算客户ID
        public int BID { get; set; }    
        //20170920 抬头合同结算客户名称
        public string BFullName { get; set; }   
        //20170920 抬头合同结算客户的业务员ID
        public int EID { get; set; }    
        //20170920 抬头合同结算客户的业务员名称
        public string EFullName { get; set; }   
        //20170920 抬头合同结算客户的DeptID
        public int DID { get; set; }    
        //20170920 抬头合同结算客户的DeptName
        public string DFullName { get; set; }  

        //20170920 用于发票量数据抬头金额数据更新  单据的原始发票金额
        public decimal InvoiceMoney { get;set; }    
        //20170920 用于发票量数据抬头金额数据更新  单据的原始发票本位币余额
        public decimal NInvoiceMoney { get; set; }    
        //20170920 用于发票量数据抬头金额数据更新  单据的原始发票本位币金额
        public decimal TotalMoney { get; set; }    
        //20170920 用于发票量数据抬头金额数据更新  单据的原始发票价格余额
        public decimal NTotalMoney { get; set; }    
        //20170920 用于发票量数据抬头金额数据更新  单据的原始发票价格本位币余额
        public decimal PreferenceMoney { get; set; }    
        //20170920 用于发票量数据抬头金额数据更新  单据的原始发票价格本位币金额
        public decimal NPreferenceMoney { get; set; }    
        //主表返回字段  以下部分字段为主表返回字段从属 业务判断的需要

        //20170810 抬头单据类型
        public int BillType { get; set; }
        //20170810 抬头单据编码
        public long BillNumberID { get; set; }
        
        //订单表使用
        //20170810 抬头单据编码
        public string BillCode { get; set; }
        //20170810 抬头单据日期
        public string BillDate { get; set; }
        //20170810 抬头单据生成方式
        public int MakeoutMode { get; set; }

        //20170927 单据发票完成状态
        public int IsInvoiceDone { get; set; }

        //20170927 单据发票终止状态
        public int IsInvoiceStop { get; set; }

        //20170927 需要引用订单的对应的数量及金额 销售人员ID
        public int SID { get; set; }

        //20170927 汇率
        public decimal Rate { get; set; }
        
        //20170927 红蓝单设定
        public int Redword { get; set; }
        //20170927 发票税率
        public decimal Tax { get; set; }
    }
}
