using TelriDor.VelraLia.Dto.Enum.Basic;

namespace TelriDor.VelraLia.Dto.Output.BillQuery {
    /// <summary>
    /// 资金单据收款结算方式明细列表数据序列化
    /// </summary>
    public class BillMoneyPayDataListBackModel {
        /// <summary>
        /// 单据号
        /// </summary> 
        public string BillNumberID  { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 账户内码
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
        /// 金额
        /// </summary>
        public string Total { get; set; }
        /// <summary>
        /// 未含税金额
        /// </summary>
        public string NTotal { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment  { get; set; }
    }
}
