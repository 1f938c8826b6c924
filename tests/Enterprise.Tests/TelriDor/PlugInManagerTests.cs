/*
 * Checks PlugInManager.PluginInit against a plug-in load file under a fresh temporary content
 * root. PluginInit reads DiyModuleEx/PlugInLoad.json, appends the built-in entries it does not
 * find and writes the file back. On a later start it loads the plug-ins the file lists from their
 * folders into the container. NewContentRoot points the static HttpContextHelper.Environment at a
 * new folder, which is why these tests, and the others that share that static, run in one
 * non-parallel collection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galbenia.CalbeLix.Extensioins.Menus;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Gspx.Middleware;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.FileProviders;
using Newtonsoft.Json;
using TelriDor.Web.Core.Plugin;
using Xunit;

namespace Enterprise.Tests.TelriDorCore
{
    // alone: the hosts of other tests set the same static content root when they start
    [CollectionDefinition("ContentRoot", DisableParallelization = true)]
    public class ContentRootCollection { }

    [Collection("ContentRoot")]
    public class PlugInManagerTests
    {
        /// <summary>
        /// Each call makes a unique folder under the temp path and switches the static environment
        /// to it; the folders are not removed afterwards. It is internal so other test classes can
        /// use it.
        /// </summary>
        internal static string NewContentRoot()
        {
            var root = Path.Combine(Path.GetTempPath(), "plugins-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            HttpContextHelper.Environment = new TestEnvironment { ContentRootPath = root };
            return root;
        }

        private static List<PlugInConfig> ReadLoadFile(string root) =>
            JsonConvert.DeserializeObject<List<PlugInConfig>>(File.ReadAllText(Path.Combine(root, "DiyModuleEx", "PlugInLoad.json")));

        [Fact]
        public void PluginInitAppendsMissingBuiltInsToTheLoadFile()
        {
            var root = NewContentRoot();
            Directory.CreateDirectory(Path.Combine(root, "DiyModuleEx"));
            // An entry that is not built in; it must keep its place.
            var own = new PlugInConfig { ModuleName = "报表", Routing = "FxRep", MainDllName = "Rep.Web" };
            // the accounting entry already there (other case): it is not added twice
            var ac = new PlugInConfig { ModuleName = "会计总账", Routing = "fxac", MainDllName = "ac.web.ui", IsSys = true };
            // The file holds a JSON array of both entries, in this order.
            File.WriteAllText(Path.Combine(root, "DiyModuleEx", "PlugInLoad.json"), JsonConvert.SerializeObject(new[] { own, ac }));

            PlugInManager.PluginInit();

            var list = ReadLoadFile(root);
            // Traced: both existing entries keep their order, the accounting entry is recognised
            // despite its different casing and is not added again, and only MiniAppService is
            // appended, marked IsSys.
            Assert.Equal(new[] { "Rep.Web", "ac.web.ui", "TelriDor.MiniAppService" }, list.Select(p => p.MainDllName));
            Assert.True(list[2].IsSys);
        }

        [Fact]
        public void PluginInitWritesTheBuiltInsWhenThereIsNoLoadFile()
        {
            var root = NewContentRoot();

            PlugInManager.PluginInit();

            var list = ReadLoadFile(root);
            // With no file, both built-ins are written, the accounting one with its own casing and
            // route FxAc.
            Assert.Equal(new[] { "Ac.Web.Ui", "TelriDor.MiniAppService" }, list.Select(p => p.MainDllName));
            Assert.Equal("FxAc", list[0].Routing);
        }

        [Fact]
        public void PluginInitLoadsTheAccountingAppFromItsPlugInFolder()
        {
            var root = NewContentRoot();
            var folder = Directory.CreateDirectory(Path.Combine(root, "DiyModuleEx", "Ac.Web.Ui")).FullName;
            // Copies the assembly the tests reference into the plug-in folder named after it.
            File.Copy(typeof(global::Ac.Web.Ui.AppStart.Galbenia.MenusRegister).Assembly.Location, Path.Combine(folder, "Ac.Web.Ui.dll"));
            // The shared container needs the web install before PluginInit can register what it
            // loads.
            IocManager.Instance.InstallGalbeniaWeb();
            Platform.CancelPathMap("FxAc"); // the route another test mapped to "ac.web.ui"
            PlugInManager.PluginInit(); // the first start writes the load list

            PlugInManager.PluginInit(); // the next start loads what it lists

            // The menus component is resolved by its registered name.
            var menus = IocManager.Instance.Resolve<IPlugInMenus>("Ac.Web.Ui.JalviTec.AcModule");
            Assert.Equal("MenusRegister", menus.GetType().Name);
            // Its assembly's location is the copied file, so the component came from the plug-in
            // folder.
            Assert.Equal(Path.Combine(folder, "Ac.Web.Ui.dll"), menus.GetType().Assembly.Location);
        }

        /// <summary>
        /// A property bag for the environment; only ContentRootPath is set.
        /// </summary>
        private class TestEnvironment : IWebHostEnvironment
        {
            public string WebRootPath { get; set; }
            public IFileProvider WebRootFileProvider { get; set; }
            public string ApplicationName { get; set; }
            public IFileProvider ContentRootFileProvider { get; set; }
            public string ContentRootPath { get; set; }
            public string EnvironmentName { get; set; }
        }
    }
}
