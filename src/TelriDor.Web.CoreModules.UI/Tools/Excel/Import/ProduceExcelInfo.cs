using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    /// <summary>
    /// 生成生产单Start参数类
    /// </summary>
    public class ProduceExcelInfo : PageBaseParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 选择生成方式，是工序时，材料可选
        /// </summary>
        public bool IsMaterial { get; set; }

        /// <summary>
        /// 选择生成方式，是材料时，工序可选
        /// </summary>
        public bool IsProcedure { get; set; }

        /// <summary>
        /// 材料选项使用状态
        /// </summary>
        public bool MaterialEnabled { get; set; }

        /// <summary>
        /// 工序选项使用状态
        /// </summary>
        public bool ProcedureEnabled { get; set; }
    }
}
