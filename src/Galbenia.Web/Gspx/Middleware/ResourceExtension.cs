/*
 * Holds the .gspx suffix that marks a special resource.
 */
namespace Galbenia.Web.Gspx.Middleware
{
    /// <summary>
    /// 特殊资源后缀
    /// </summary>
    public static class ResourceExtension
    {
        public const string Gspx = ".gspx";
    }
}
