using System;
using System.Linq;
using Galbenia.Web.Utils;
using System.Reflection;
using Galbenia.Web.Common;
using Galbenia.Web.Configuration;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The page a request names. "/Path/A/B.gspx" is the page "A/B.gspx" of the assembly that
    /// PathMap registers for "Path", and its controller is the class "Assembly.A.B"; "/C.gspx" is
    /// the page "C.gspx" of the program's assembly.
    /// </summary>
    public class PageInfo
    {
        public PageInfo(string path)
        {
            string pagePath = path ?? string.Empty;
            int gspx = pagePath.IndexOf(".gspx", StringComparison.OrdinalIgnoreCase);
            if (gspx >= 0)
                pagePath = pagePath.Substring(0, gspx);
            string[] parts = pagePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // A page at the root, or under a folder PathMap doesn't name, belongs to the program's own assembly.
            if (parts.Length > 1)
                this.AssemblyName = GalbeniaWebSection.ApplicationSettings.PathMap[parts[0]] as string;
            bool mapped = this.AssemblyName != null;
            if (!mapped && parts.Length > 0)
                this.AssemblyName = Assembly.GetEntryAssembly()?.GetName().Name;
            if (this.AssemblyName == null)
                throw new InvalidOperationException(string.Format("找不到地址 {0} 对应的程序集，请在 PathMap 中注册路径名", path));
            string[] pageParts = mapped ? parts.Skip(1).ToArray() : parts;
            this.PageName = string.Join("/", pageParts) + ".gspx";
            this.ControllerName = this.AssemblyName + "." + string.Join(".", pageParts);
            this.AssemblyName = ResourceUtils.AssemblyOf(this.ControllerName, this.AssemblyName);
        }

        public string AssemblyName { get; private set; }

        public string PageName { get; private set; }

        public string ControllerName { get; private set; }

        public Controller Controller { get; private set; }

        public void SetController(Controller controller)
        {
            this.Controller = controller;
        }

        public void SetControllerName(string controllerName)
        {
            this.ControllerName = controllerName;
        }

        /// <summary>
        /// The address of one of the framework's own resources, e.g. "skins/error.css".
        /// </summary>
        public string GetGalbeniaWebResourceUrl(string resourcePath)
        {
            return WebUtils.AppRootPath + "R.axd?r=" + Uri.EscapeDataString(typeof(PageInfo).Assembly.GetName().Name + "/" + resourcePath);
        }
    }
}
