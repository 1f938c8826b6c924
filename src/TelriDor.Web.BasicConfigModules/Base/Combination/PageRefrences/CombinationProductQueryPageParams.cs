using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Combination.PageRefrences
{
    /// <summary>
    /// 组合商品查询页面参数.
    /// </summary>
    [Serializable]
    public class CombinationProductQueryPageParams : PageBaseParams
    {
        /// <summary>
        /// Gets or sets the operator identifier.
        /// </summary>
        /// <value>The operator identifier.</value>
        public int OperatorId { get; set; }

        /// <summary>
        /// Gets or sets the user code.
        /// </summary>
        /// <value>The user code.</value>
        public string UserCode { get; set; }

        /// <summary>
        /// Gets or sets the full name.
        /// </summary>
        /// <value>The full name.</value>
        public string FullName { get; set; }

        /// <summary>
        /// Gets or sets the standard.
        /// </summary>
        /// <value>The standard.</value>
        public string Standard { get; set; }

        /// <summary>
        /// Gets or sets the commente.
        /// </summary>
        /// <value>The commente.</value>
        public string Commente { get; set; }
    }
}
