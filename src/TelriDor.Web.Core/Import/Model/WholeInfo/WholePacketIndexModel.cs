using System.Collections.Generic;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// 发货合装指定加出库拆分
    /// </summary>
    public class WholePacketIndexModel : WholeIndexModel
    {
        /// <summary>
        /// 预加仓库
        /// </summary>
        public string KOutInfo { get; set; }

        /// <summary>
        /// 预拆合库
        /// </summary>
        public string KInInfo { get; set; }

        /// <summary>
        /// 单价是否一致
        /// </summary>
        public string PacketDiff { get; set; }

        /// <summary>
        /// 多行明细数据
        /// </summary>
        public List<WholePacketBillModel> Details { get; set; }

        /// <summary>
        /// 预加仓库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 预拆合库ID
        /// </summary>
        public int KInID { get; set; }
    }

    /// <summary>
    /// Flat transfer counterpart of WholePacketIndexModel, with Details typed as
    /// WholePacketBillModelDto rows. Keep its property names matching the model's so a name-based
    /// mapper such as AutoMapper pairs them. KInID and KOutID are listed in the opposite order
    /// here, which does not matter for name matching.
    /// </summary>
    public class WholePacketIndexModelDto : WholeIndexModelDto
    {
        /// <summary>
        /// 预加仓库
        /// </summary>
        public string KOutInfo { get; set; }

        /// <summary>
        /// 预拆合库
        /// </summary>
        public string KInInfo { get; set; }

        /// <summary>
        /// 单价是否一致
        /// </summary>
        public string PacketDiff { get; set; }

        /// <summary>
        /// 多行明细数据
        /// </summary>
        public List<WholePacketBillModelDto> Details { get; set; }

        /// <summary>
        /// 预拆合库ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 预加仓库ID
        /// </summary>
        public int KOutID { get; set; }
    }
}
