using TelriDor.VelraLia.Dto.Enum.Basic;

namespace TelriDor.VelraLia.Dto.Output.BillQuery {
    /// <summary>
    /// 单据搬运明细列表数据序列化
    /// </summary>
    public class BillGatherDataListBackModel {
        /// <summary>
        /// 单据号
        /// </summary> 
        public string BillNumberID  { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public string RowNum  { get; set; }
        /// <summary>
        /// 搬运单据类型
        /// </summary>
        public string GatherBillType  { get; set; }
        /// <summary>
        /// 搬运单据号
        /// </summary>
        public string GatherBillNumberID  { get; set; }
        /// <summary>
        /// 搬运单据代号
        /// </summary>
        public string GatherBillCode  { get; set; }
        /// <summary>
        /// 搬运明细账号
        /// </summary>
        public string GatherDetailID  { get; set; }
        /// <summary>
        /// 搬运商品编号
        /// </summary>
        public string GatherPTypeID  { get; set; }
        /// <summary>
        /// 本次搬运商品数量
        /// </summary>
        public string GatherQty  { get; set; }
        /// <summary>
        /// 本次搬运商品金额
        /// </summary>
        public string GatherTotal  { get; set; }
        /// <summary>
        /// 本次搬运商品未含税金额
        /// </summary>
        public string NGatherTotal  { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment  { get; set; }
    }
}
