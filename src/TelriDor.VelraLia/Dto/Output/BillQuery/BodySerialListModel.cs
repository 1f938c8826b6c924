using TelriDor.VelraLia.Dto.Enum.Basic;

namespace TelriDor.VelraLia.Dto.Output.BillQuery {
    /// <summary>
    /// 序列号列表数据序列化
    /// </summary>
    public class BodySerialListModel  {
        /// <summary>
        /// 行号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 商品序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Comment1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Comment2 { get; set; }
    }
}
