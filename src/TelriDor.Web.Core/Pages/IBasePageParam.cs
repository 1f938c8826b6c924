/*
 * Exposes a read-only typed pageParams, with P constrained to IPageParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Core.Pages
{
    /// <summary>
    /// 实例化全部页面参数模型
    /// </summary>
    public interface IBasePageParam<P> where P: IPageParams
    {
         P pageParams { get; }
    }
}
