using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Stock
{
    /// <summary>
    /// 启用或者停用实体
    /// </summary>
    public class StartOrStopInput : BillEntityDto
    {
        /// <summary>
        /// 仓库编码列表
        /// </summary>
        public string StartedOrStopedTypeIds { get; set; }

        /// <summary>
        /// 启用还是停用
        /// </summary>
        public int IsStart { get; set; }
    }
}
