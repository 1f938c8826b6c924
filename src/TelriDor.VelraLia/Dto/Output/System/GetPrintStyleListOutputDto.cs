using TelriDor.DbConnection;
using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.System
{
    /// <summary>
    /// 获取打印样式列表输出参数
    /// </summary>
    public class GetPrintStyleListOutputDto
    {
        /// <summary>
        /// 系统行
        /// </summary>
        public string SysRow { get; set; }
        /// <summary>
        /// 样式ID
        /// </summary>
        public string StyleID { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string StyleName { get; set; }
        /// <summary>
        /// 打印方式,领料单/采购退货单...
        /// </summary>
        public string PrintPaper { get; set; }
        /// <summary>
        /// 行距
        /// </summary>
        public string LineSpacing { get; set; }
        /// <summary>
        /// 间距
        /// </summary>
        public string Padding { get; set; }
        /// <summary>
        /// 顶端边距
        /// </summary>
        public string TopMargin { get; set; }
        /// <summary>
        /// 下端边距
        /// </summary>
        public string BottomMargin { get; set; }
        /// <summary>
        /// 是否带表头:0 不带 1 带
        /// </summary>
        public string PrintTable { get; set; }
        /// <summary>
        /// 打印方式;1 连续单据;2 分合单据（明细为单）
        /// </summary>
        public string PrintCombination { get; set; }
        /// <summary>
        /// 固定行数
        /// </summary>
        public string BodyFixedRows { get; set; }
        /// <summary>
        /// 单据JSON
        /// </summary>
        public string StyleJson { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
