/*
 * Holds a bill reference, row order and grid text as plain auto-properties.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    public class BillDetailFileInfoEntity
    {
        public BillType BillType { set; get; }

        public long BillNumberId { set; get; }

        public int ShowOrder { set; get; }

        /// <summary>
        /// BillGuid has no initializer and stays null until set, unlike DetailGrid.
        /// </summary>
        public string BillGuid { set; get; }

        public int InOrOut { set; get; } = 0;
        /// <summary>
        /// 表格 的文字 ，中间用;分割 以/ 结尾文件说明的表格
        /// </summary>
        public string DetailGrid { set; get; } = "";

    }
}
