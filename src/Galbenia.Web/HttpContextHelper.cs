/*
 * Static access to the current request, its session cookie and the site paths. Configure must run
 * with the accessor and a data-protection provider before Current or SessionKey return anything.
 * Environment is assigned separately and also sets SystemInfo.AppBasePath.
 */
using Galbenia.Common;
using Galbenia.Web.Common;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web;

public static class HttpContextHelper
{
    private static IHttpContextAccessor _httpContextAccessor;
    private static IDataProtector _dataProtector;

    public static void Configure(IHttpContextAccessor httpContextAccessor, IDataProtectionProvider dataProtectionProvider)
    {
        _httpContextAccessor = httpContextAccessor;
        // Unprotect only succeeds on data that was protected under this same purpose string.
        _dataProtector = dataProtectionProvider.CreateProtector("SessionMiddleware");
    }

    private static IWebHostEnvironment _environment;
    public static IWebHostEnvironment Environment
    {
        get => _environment;
        set
        {
            _environment = value;
            // The setter reads ContentRootPath from the new value, so assigning null fails.
            SystemInfo.AppBasePath = Environment.ContentRootPath;
        }
    }


    /// <summary>
    /// HttpContext
    /// </summary>
    public static HttpContext Current => _httpContextAccessor?.HttpContext;

    /// <summary>
    /// 网站路径
    /// </summary>
    public static string ContentRootPath => Environment?.ContentRootPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;

    /// <summary>
    /// 网站WWWRoot
    /// </summary>
    public static string ContentWWWRootPath => System.IO.Path.Combine(Environment?.ContentRootPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar, "wwwroot");

    /// <summary>
    /// Joins the path and the raw query: "/a.gspx" and "?x=1" give "/a.gspx?x=1". It needs a
    /// current request.
    /// </summary>
    public static string RawUrl => Current.Request.Path + Current.Request.QueryString;

    /// <summary>
    /// Cookie取客户端
    /// </summary>
    public static string ID => Current.Request.Cookies[WebUtils.CookieName];

    /// <summary>
    /// Every step is null-propagating, so outside a request a null cookie value is passed to
    /// Unprotect.
    /// </summary>
    public static string SessionKey => WebUtils.Unprotect(_dataProtector, Current?.Request?.Cookies?[WebUtils.CookieName]);
}
