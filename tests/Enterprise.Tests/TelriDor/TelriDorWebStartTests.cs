using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using LinuxPackages.Services;
using Xunit;
using ToolConnectionEntity = LinuxPackages.Models.ConnectionEntity;

namespace Enterprise.Tests.TelriDorWeb
{
    /// <summary>
    /// TelriDor.Web's start (035's Program.cs), run as README starts it, with the connection file the setup tool
    /// writes pointing at 127.0.0.1:1, where nothing listens
    /// </summary>
    [Collection("sdk")] // the setup tool's tests look at the connection file it writes
    public class TelriDorWebStartTests
    {
        [Fact]
        public void TheStartInstallsEveryModuleAndStopsAtTheApiListInTheMasterDatabase()
        {
            var project = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "../../../../../projects/TelriDor.Web"));
            var output = Path.Combine(project, "bin", "Release", "net10.0");
            var written = new CreateConnFile(new ToolConnectionEntity { DBServer = "127.0.0.1,1", DBUserName = "sa", DBPassword = "x", DBFxMasterName = "fxmaster" }).Encrypt();
            Directory.CreateDirectory(Path.Combine(output, "Script"));
            File.Move(written, Path.Combine(output, "Script", "acs.dat"), true);

            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(output, "TelriDor.Web.dll")}\" --urls http://127.0.0.1:0")
            {
                WorkingDirectory = project,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using var process = Process.Start(start);
            var stdout = process.StandardOutput.ReadToEndAsync();
            var stderr = process.StandardError.ReadToEndAsync();
            var exited = process.WaitForExit(120000);
            if (!exited) process.Kill(true);
            var log = stderr.Result + stdout.Result;
            Assert.True(exited, log);

            // the settings, the modules StartupModule names, IocStartup, the skins and the logger came first
            Assert.NotEqual(0, process.ExitCode);
            Assert.Contains("SqlException", log);
            Assert.Contains("ApiInfoItemsCache.LoadAllAppInfo()", log);
            Assert.Contains("ApiBootstrapper.Startup()", log);
        }

        // the accounting plug-in's container loads the ERP's SDK (054) by name from beside Ac.dll: in the program's
        // process that is its own folder, and the name resolves through the program's dependency list
        [Fact]
        public void TheProgramResolvesTheErpSdkByNameBesideTheAccountingLibrary()
        {
            var output = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "../../../../../projects/TelriDor.Web/bin/Release/net10.0"));
            var program = new AssemblyDependencyResolver(Path.Combine(output, "TelriDor.Web.dll"));

            Assert.Equal(Path.Combine(output, "Ac.dll"), program.ResolveAssemblyToPath(new AssemblyName("Ac")));
            Assert.Equal(Path.Combine(output, "S3.Sdk.ForAc.dll"), program.ResolveAssemblyToPath(new AssemblyName("S3.Sdk.ForAc")));
        }
    }
}
