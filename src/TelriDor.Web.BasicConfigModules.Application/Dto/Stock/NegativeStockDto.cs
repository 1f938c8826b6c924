using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Stock
{
    /// <summary>
    /// Maps onto NegativeStockEntity. Kids and UserCode are strings, so several values travel in
    /// one field as text.
    /// </summary>
    [CreateMapTo(typeof(NegativeStockEntity))]
    public class NegativeStockDto
    {
        /// <summary>
        /// 是否变更负库存控制
        /// </summary>
        public bool IsStart { get; set; }

        /// <summary>
        /// 标识
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 管理客商
        /// </summary>
        public string Kids { get; set; }

        /// <summary>
        /// 管理客商拼接
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 父级编码
        /// </summary>
        public string ParID { get; set; }
    }
}
