/*
 * Runs the LinuxPackages tool as a separate dotnet process and checks its exit code, its standard
 * error, the step log it writes beside itself, and the files it changes in the program folder
 * above. Run passes each argument through ArgumentList. It reads standard error asynchronously
 * while draining standard output, so neither pipe can fill and stall the child. Two tests call the
 * tool's helpers directly instead: the Kestrel port rewrite on a temporary folder, and the
 * connection file, which is then read back through ConnectionUtils.
 */
using System;
using System.Diagnostics;
using System.IO;
using LinuxPackages.Helpers;
using LinuxPackages.Services;
using TelriDor.DbConnection;
using Xunit;
using ToolConnectionEntity = LinuxPackages.Models.ConnectionEntity;

namespace Enterprise.Tests.LinuxPackagesTool
{
    // one class, so one run at a time: the tool's runs share its step log and the program folder above it;
    // with the licence pages' test, which puts the master connection where the ERP reads acs.dat's
    [Collection("sdk")]
    public class LinuxPackagesTests
    {
        // the tool's output is copied beside the tests; the program it sets up is the folder above
        private static readonly string ToolDir = AppContext.BaseDirectory;
        /// <summary>
        /// TrimEnd drops BaseDirectory's trailing separator; with it left on, GetParent would
        /// return the base directory itself.
        /// </summary>
        private static readonly string ProgramDir = Directory.GetParent(ToolDir.TrimEnd('/', '\\')).FullName;

        /// <summary>
        /// Read anew on each use, so it shows the log of the latest run.
        /// </summary>
        private static string StepLog => File.ReadAllText(Path.Combine(ToolDir, "EncryptStep.log"));

        private static (int Code, string Error) Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(ToolDir, "LinuxPackages.dll"));
            foreach (var arg in args)
                start.ArgumentList.Add(arg);
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // Result waits for the error read to finish, so the whole of standard error is
            // returned.
            return (process.ExitCode, error.Result);
        }

        /// <summary>
        /// The first value is the text expected on standard error; the rest are the tool's
        /// arguments, and there are none in the first case.
        /// </summary>
        [Theory]
        [InlineData("未传入任何参数")]
        [InlineData("未知参数：--database", "--database", "B")]
        [InlineData("数据库密码不能为空", "--server", "127.0.0.1", "--user", "sa")]
        public void ArgumentErrorsStopWithTheirMessageAndExitOne(string message, params string[] args)
        {
            var (code, error) = Run(args);

            Assert.Equal(1, code);
            Assert.Contains(message, error);
        }

        [Fact]
        public void APassChangesTheProgramsPortThenEndsAtTheConnectionError()
        {
            var settings = Path.Combine(ProgramDir, "appsettings.json");
            // A settings file with port 5005 is written so the pass has a URL to rewrite; the
            // finally deletes it again.
            File.WriteAllText(settings, "{\"Kestrel\":{\"Endpoints\":{\"Http\":{\"Url\":\"http://127.0.0.1:5005\"}}}}");
            try
            {
                // The port step runs before the connection step, so 5070 is already written when
                // the master connection fails, and the run stops before acs.dat exists.
                var (code, _) = Run("--server", "127.0.0.1", "--user", "sa", "--pwd", "secret", "--business", "B", "--master", "M", "--port", "5070");

                Assert.Equal(1, code);
                Assert.Contains("\"http://127.0.0.1:5070\"", File.ReadAllText(settings));
                Assert.Contains("主库连接失败", StepLog);
                Assert.False(File.Exists(Path.Combine(ProgramDir, "Script", "acs.dat")));
            }
            finally
            {
                File.Delete(settings);
            }
        }

        [Fact]
        public void APortChangeKeepsTheWildcardHostOfAllInterfaces()
        {
            // Kestrel's "*" host listens on every interface
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lp-" + Path.GetRandomFileName())).FullName;
            var settings = Path.Combine(dir, "appsettings.json");
            File.WriteAllText(settings, "{\"Kestrel\":{\"Endpoints\":{\"Http\":{\"Url\":\"http://*:5005\"}}}}");
            try
            {
                // ProgramUrl is the folder that holds appsettings.json, and an empty ErrorMessage
                // means the rewrite went through.
                var result = AppSettingsHelper.UpdateKestrelPort(new ToolConnectionEntity { ProgramUrl = dir, Port = "5070" });

                Assert.Equal("", result.ErrorMessage);
                Assert.Contains("\"http://*:5070\"", File.ReadAllText(settings));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AFailedStepStopsTheStepsAfterIt()
        {
            // no Files folder to copy: the database upgrade, the port change and the connection test don't run
            var (code, _) = Run("--server", "127.0.0.1", "--user", "sa", "--pwd", "secret", "--upgradepackage", "true",
                "--programurl", Path.Combine(Path.GetTempPath(), "lp-" + Path.GetRandomFileName()), "--upgradedb", "true");

            // The run exits 1 at the copy step; the log holds that step's failure and none of the
            // later steps' names.
            Assert.Equal(1, code);
            var log = StepLog;
            Assert.Contains("触发升级文件拷贝逻辑失败", log);
            Assert.DoesNotContain("触发升级数据库执行逻辑", log);
            Assert.DoesNotContain("修改端口", log);
            Assert.DoesNotContain("双库连接", log);
        }

        [Fact]
        public void TheConnectionFileIsReadByTheErpsConnectionReader()
        {
            // Encrypt writes the file and returns its path; the password mixes non-ASCII text and
            // a space to check that both survive the round trip.
            var written = new CreateConnFile(new ToolConnectionEntity { DBServer = "127.0.0.1", DBUserName = "sa", DBPassword = "密码 secret", DBBusinessName = "B", DBFxMasterName = "M" }).Encrypt();
            // the ERP reads Script/acs.dat under its own folder; here the test's folder plays the program's
            var erpFile = Path.Combine(ToolDir, "Script", "acs.dat");
            try
            {
                Assert.Equal(Path.Combine(ProgramDir, "Script", "acs.dat"), written);
                Directory.CreateDirectory(Path.GetDirectoryName(erpFile));
                File.Copy(written, erpFile, true);
                // The cached connection is cleared before the read and again in finally, so this
                // read and later tests see the file rather than an earlier value.
                ConnectionUtils.ClearConnection();

                var entity = ConnectionUtils.GetConfigCacheEntity();

                // DBName comes back as the master name M, not the business name B.
                Assert.Equal(("127.0.0.1", "M", "sa", "密码 secret"), (entity.DBServer, entity.DBName, entity.DBUserName, entity.DBPassword));
            }
            finally
            {
                File.Delete(written);
                File.Delete(erpFile);
                ConnectionUtils.ClearConnection();
            }
        }
    }
}
