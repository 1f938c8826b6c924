/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using System.Runtime.CompilerServices;

namespace Ac.Web.Core.Page.Report
{
    public class GridColumnBinding
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public GridColumnBinding()
        { }
    }
}
