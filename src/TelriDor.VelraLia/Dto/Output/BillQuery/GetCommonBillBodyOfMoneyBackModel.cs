using TelriDor.VelraLia.Dto.Enum.Basic;

namespace TelriDor.VelraLia.Dto.Output.BillQuery {
    /// <summary>
    /// 资金单据表体列表数据序列化
    /// </summary>
    public class GetCommonBillBodyOfMoneyBackModel {
        /// <summary>
        /// 单据号
        /// </summary> 
        public string BillNumberID { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 明细账号
        /// </summary>
        public string DetailID { get; set; }
        /// <summary>
        /// 使用类型
        /// </summary>
        public string UsedType { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 品牌类别内码
        /// </summary> 
        public string BrandTypeID { get; set; }
        /// <summary>
        /// 品牌类别名称
        /// </summary>
        public string BrandTypeName { get; set; }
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
        public string Comment { get; set; }
    }
}
