using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Output.BillQuery
{
    /// <summary>
    /// 费用明细数据模型
    /// </summary>
    public class BillFeeData
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int FeeAccountID { get; set; }
        /// <summary>
        /// 费用ID
        /// </summary>
        public string FeeAID { get; set; }
        /// <summary>
        /// 费用类型ID
        /// </summary>
        public string FeeATypeID { get; set; }
        /// <summary>
        /// 费用类型代码
        /// </summary>
        public string FeeATypeCode { get; set; }
        /// <summary>
        /// 费用类型名称
        /// </summary>
        public string FeeATypeName { get; set; }
        /// <summary>
        /// 费用金额
        /// </summary>
        public string FeeTotal { get; set; }
        /// <summary>
        /// 未结金额
        /// </summary>
        public string NFeeTotal { get; set; }
        /// <summary>
        /// 已付金额
        /// </summary>
        public string FeePayTotal { get; set; }
        /// <summary>
        /// 未付金额
        /// </summary>
        public string NFeePayTotal { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BID { get; set; }
        /// <summary>
        /// 往来单位代码
        /// </summary>
        public string BTypeCode { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BTypeName { get; set; }

       
        /// <summary>
        /// 支付数据列
        /// </summary>
        public List<BillFeePayData> FeePayDataList { get; set; }

        /// <summary>
        /// Creates the payment list up front, so a fee with no payments serializes an empty array
        /// rather than null.
        /// </summary>
        public BillFeeData() 
        {
            FeePayDataList = new List<BillFeePayData>();
        }
    }

    /// <summary>
    /// One payment against a fee; a fee keeps any number of these in FeePayDataList.
    /// </summary>
    public class BillFeePayData
    {
        /// <summary>
        /// 支付ID
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 现金支付ID
        /// </summary>
        public string AID { get; set; }
        /// <summary>
        /// 现金支付类型ID
        /// </summary>
        public string ATypeID { get; set; }
        /// <summary>
        /// 现金支付类型代码
        /// </summary>
        public string ATypeCode { get; set; }
        /// <summary>
        /// 现金支付类型名称
        /// </summary>
        public string ATypeName { get; set; }
        /// <summary>
        /// 已付金额
        /// </summary>
        public string PayTotal { get; set; }
        /// <summary>
        /// 未结金额
        /// </summary>
        public string NPayTotal { get; set; }
    }
}
