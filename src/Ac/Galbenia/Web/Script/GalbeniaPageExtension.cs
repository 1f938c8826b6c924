using Ac.Web.Core.Extend;

namespace Galbenia.Web.Script;

public static class GalbeniaPageExtension
{
    /// <summary>
    /// Redirects to no permission page.
    /// </summary>
    /// <param name="page">The page.</param>
    public static void RedirectToNoPermissionPage(this Page page)
    {
        // Both helpers hand off to the response extension, so the page itself produces no content.
        page.HttpContext.Response.RedirectToNoPermissionPage();
    }

    /// <summary>
    /// Returns the no permission result.
    /// </summary>
    /// <param name="page">The page.</param>
    public static void ReturnNoPermissionResult(this Page page)
    {
        page.HttpContext.Response.ReturnNoPermissionResult();
    }

    /// <summary>
    /// 获取 没有权限的返回结果
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="page">The page.</param>
    /// <returns></returns>
    public static ObjResult<T> NoPermissionResult<T>(this Page page)
    {
        // Code -100 with a fixed message marks a permission failure for callers; the data member
        // stays at its default.
        return new ObjResult<T>() { code=-100, message= "无权限进行该操作！" };
    }
}
