using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 选择单据类型
    /// </summary>
    [Serializable]
    public class ChooseBillTypePageParams : PageBaseParams
    {
        public ChooseBillTypePageParams()
        {

        }

        /// <summary>
        /// 查询的单据类型
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// 单据类型，库存提交录单检查是否可以录入。多个用，分割
        /// </summary>
        public string BillTypes { get; set; }

        /// <summary>
        /// Stays false unless the caller sets it.
        /// </summary>
        public bool IfMult { get; set; }

        /// <summary>
        /// 选择器的来源  0 货位选择器
        /// </summary>
        public int FromType { get; set; }

    }
}
