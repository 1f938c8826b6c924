using TelriDor.VelraLia.Dto.Enum.Basic;

namespace TelriDor.VelraLia.Dto.Output.BillQuery {
    /// <summary>
    /// /// 资金单据收付款结算方式明细列表数据序列化
    /// </summary>
    public class BillPayDataListBackModel {
        /// <summary>
        /// 单据号
        /// </summary> 
        public string BillNumberID  { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// VIP内码
        /// </summary>
        public string VipID { get; set; }
        /// <summary>
        /// VIP卡相关代码
        /// </summary>
        public string VipCardCode { get; set; }
        /// <summary>
        /// 预存ID内码
        /// </summary>
        public string AID { get; set; }
        /// <summary>
        /// 结算方式内码
        /// </summary>
        public string ATypeID { get; set; }
        /// <summary>
        /// 结算方式代码
        /// </summary>
        public string ATypeCode { get; set; }
        /// <summary>
        /// 结算方式名称
        /// </summary>
        public string ATypeName { get; set; }
        /// <summary>
        /// 收付款金额
        /// </summary>
        public string Total { get; set; }
        /// <summary>
        /// 收付款未含税金额
        /// </summary>
        public string NTotal { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment  { get; set; }
        /// <summary>
        /// 打印票数
        /// </summary>
        public string PrintCount  { get; set; }
    }
}
