using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using pserverconfig;

namespace Enterprise.Tests.Pserverconfig
{
    /// <summary>
    /// The checks of the pserverconfig window (057), run under Mono as the tool runs (test.sh starts
    /// this with MONO_IOMAP=all under xvfb-run): the connection file, Dbhelp's connection strings, the
    /// window's refusal of an empty field and its connection test; and the database upgrade's script
    /// run (058).
    /// </summary>
    static class Program
    {
        static int passed, failed;

        [STAThread]
        static int Main()
        {
            Run("connection file is written where the ERP reads it, in its format", ConnFileIsReadBack);
            Run("Dbhelp builds both connection strings", DbhelpConnectionStrings);
            Run("the window refuses an empty server and an empty master name", EmptyFieldsAreRefused);
            Run("the window's connection test on this machine ends with its failure message", ConnectionTestFailsHere);
            Run("the upgrade's script run wakes its waiter and notes the failure when the script is missing", MissingScriptWakesWaiter);
            Console.WriteLine("pserverconfig: {0} passed, {1} failed", passed, failed);
            return failed == 0 ? 0 : 1;
        }

        static void Run(string name, Action check)
        {
            try { check(); passed++; Console.WriteLine("ok     " + name); }
            catch (Exception ex) { failed++; Console.WriteLine("FAILED " + name + ": " + ex.Message); }
        }

        static void Equal(object expected, object actual)
        {
            if (!Equals(expected, actual)) throw new Exception(string.Format("expected [{0}], got [{1}]", expected, actual));
        }

        static void ConnFileIsReadBack()
        {
            var entity = new ConnectionEntity { DBServer = "127.0.0.1", DBUserName = "sa", DBPassword = "口令;1", DBName = "fxmasterdb", MaxPool = 100 };
            Equal(true, new CreateConnFile(entity).Encrypt());

            // the ERP's folder holds the tool's folder: its Script\acs.dat is beside the tool's folder
            string scriptDir = Path.Combine(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')).FullName, "Script");
            byte[] buf = File.ReadAllBytes(Path.Combine(scriptDir, "acs.dat"));
            Directory.Delete(scriptDir, true);
            // read back as ConnectionUtils (032) reads it: each byte XOR 128 up to the first byte 13
            int len = Array.IndexOf(buf, (byte)13);
            len = len < 0 ? buf.Length : len;
            for (int i = 0; i < len; i++) buf[i] = (byte)(buf[i] ^ 128);
            var doc = new XmlDocument();
            doc.LoadXml(Encoding.Default.GetString(buf, 0, len));
            XmlNode node = doc.SelectSingleNode("Config/Connection");
            Equal("127.0.0.1", node.Attributes["source"].Value);
            Equal("fxmasterdb", node.Attributes["dbname"].Value);
            Equal("sa", node.Attributes["username"].Value);
            Equal("口令;1", node.Attributes["pwd"].Value);
            Equal("100", node.Attributes["maxpool"].Value);
            Equal(null, node.Attributes["minpool"]);
        }

        static void DbhelpConnectionStrings()
        {
            Equal(" Password=pw;Persist Security Info=True;User ID=sa;Initial Catalog=fxmasterdb;Data Source=127.0.0.1",
                Dbhelp.ConnectionString("127.0.0.1", "sa", "pw", "fxmasterdb"));
            Equal("Data Source=127.0.0.1;Initial Catalog=master;Integrated Security=True", Dbhelp.ConnectionString("127.0.0.1", "master"));
        }

        static void EmptyFieldsAreRefused()
        {
            Equal("数据库服务器不能为空！", Messages(form => Field(form, "txtServer").Text = "", "btnTest"));
            // local mode takes the master name from the list, which only a server fills
            Equal("主数据库名称不能为空！", Messages(form => Field(form, "txtUser").Text = "sa", "btnEncrypt"));
        }

        static void ConnectionTestFailsHere()
        {
            // no SQL Server on this machine: the test ends at the connection error
            Equal("数据库服务器测试连接失败！", Messages(form => Field(form, "txtUser").Text = "sa", "btnTest"));
        }

        static void MissingScriptWakesWaiter()
        {
            // the database upgrade (058) runs each script on a thread and waits on its MREvent
            var entity = new SqlEntity { Service = "127.0.0.1", UserName = "sa", DBName = "fxmasterdb", Path = "no-such-script.sql", MREvent = new System.Threading.ManualResetEvent(false) };
            new System.Threading.Thread(new ExecSQL().ExecuteSqlCmd).Start(entity);
            Equal(true, entity.MREvent.WaitOne(10000));
            Equal(false, new S3UpdateTools.UpdateTools()._updateDbResult);
        }

        /// <summary>
        /// Opens the window, fills it, clicks the button and returns the messages it showed.
        /// </summary>
        static string Messages(Action<Form> fill, string button)
        {
            var shown = new List<string>();
            var form = new Frmpserver();
            // Mono's message box is a form that keeps its text in msgbox_text: note it and close it
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms)
                {
                    var text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text == null) continue;
                    shown.Add((string)text.GetValue(open));
                    open.Close();
                    break;
                }
            };
            form.Shown += (sender, e) => form.BeginInvoke((Action)(() =>
            {
                timer.Start();
                fill(form);
                ((Button)Field(form, button)).PerformClick();
                timer.Stop();
                form.Close();
            }));
            Application.Run(form);
            return string.Join("|", shown);
        }

        static Control Field(Form form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }
    }
}
