/*
 * Probes SQL Server instances, lists their databases, creates a database with two tables, and
 * stores a SQL-login connection string in a file with each byte's high bit flipped. The
 * ConnectionString overloads build every connection string. The paired overloads pick Windows
 * integrated security when both user name and password are empty, and SQL login otherwise. encrypt
 * writes ..\Script\DataBase.dat under the application base directory, Decrypt reads it back and
 * DecryptConnetion splits it into fields, so the reader depends on the key order that the
 * four-argument ConnectionString sets. createDB calls createTable itself once the database has
 * been created.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Collections.Generic;
namespace pserverconfig
{
    /// <summary>
    /// Holds server, login, database name and pool-size settings as plain auto-properties; nothing
    /// here validates them or checks MinPool against MaxPool.
    /// </summary>
    public class ConnectionEntity
    {
        //数据库服务器名
        public string DBServer { get; set; }
        //数据库用户名
        public string DBUserName { get; set; }
        //数据库密码
        public string DBPassword { get; set; }
        //数据库名
        public string DBName { get; set; }
        //数据库连接池最大连接数
        public int MaxPool { get; set; }
        //数据库连接池最小连接数（默认为0）
        public int MinPool { get; set; }

    }
    /// <summary>
    /// Stateless static helpers: each method opens its own connection, so calls can come in any
    /// order, except that Decrypt only finds a file after encrypt has written one.
    /// </summary>
    class Dbhelp
    {
        /// <summary>
        /// Windows-authentication form; the values are joined in without quoting.
        /// </summary>
        public static string ConnectionString(string sLocalServer, string sCatalog)
        {
            return "Data Source=" + sLocalServer
                + ";Initial Catalog=" + sCatalog
                + ";Integrated Security=True";
        }
        /// <summary>
        /// SQL-login form. The key order Password, Persist Security Info, User ID, Initial Catalog,
        /// Data Source is what DecryptConnetion maps by position; the leading space before Password
        /// is trimmed by the connection-string parser.
        /// </summary>
        public static string ConnectionString(string sLocalServer, string sUserName, string sPwd, string sCatalog)
        {
            return " Password=" + sPwd + ";"
                 + "Persist Security Info=True;"
                 + "User ID=" + sUserName + ";"
                 + "Initial Catalog=" + sCatalog + ";"
                 + "Data Source=" + sLocalServer;
        }
        public static bool OpenConnection(string sLocalServer, string sCatalog)
        {
            // Passing two empty strings makes the overload below choose integrated security.
            return OpenConnection(sLocalServer, "", "", sCatalog);
        }
        /// <summary>
        /// Returns true only when the login succeeds and the catalog's sysobjects has at least one
        /// row; a failed connection or query returns false instead of throwing.
        /// </summary>
        public static bool OpenConnection(string sLocalServer, string sUserName, string sPwd, string sCatalog)
        {
            string sConnectionString = "";
            // Both must be empty for Windows authentication; a user name with an empty password
            // still uses SQL login.
            if (sUserName == "" && sPwd == "")
            {
                sConnectionString = ConnectionString(sLocalServer, sCatalog);
            }
            else
            {
                sConnectionString = ConnectionString(sLocalServer, sUserName, sPwd, sCatalog);
            }
            try
            {
                object objectCount = null;
                using (SqlConnection sqlConn = new SqlConnection())
                {
                    sqlConn.ConnectionString = sConnectionString;
                    sqlConn.Open();
                    objectCount = new SqlCommand()
                    {
                        Connection = sqlConn,
                        CommandType = CommandType.Text,
                        CommandText = "select count(0) from sysobjects",
                    }.ExecuteScalar();
                    sqlConn.Close();
                }
                // Convert.ToInt16 takes counts up to 32767; a larger count throws
                // OverflowException, which leaves the method because only SqlException is caught.
                if (objectCount != null && Convert.ToInt16(objectCount) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (SqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// 打开连接获取可用数据库
        /// </summary>
        /// <param name="sLocalServer"></param>
        /// <param name="sUserName"></param>
        /// <param name="sPwd"></param>
        /// <returns></returns>
        public static IList<string> OpenConnectionFxMaster(string sLocalServer, string sUserName, string sPwd)
        {
            // Always uses the SQL-login form against master, even when the user name and password
            // are empty.
            string sConnectionString = ConnectionString(sLocalServer, sUserName, sPwd, "master");
            try
            {
                DataTable result = new DataTable();
                IList<string> list = new List<string>();
                using (SqlConnection sqlConn = new SqlConnection())
                {
                    sqlConn.ConnectionString = sConnectionString;
                    sqlConn.Open();
                    // First pass: read every database name into a DataTable before the
                    // per-database queries start.
                    var da = new SqlDataAdapter(new SqlCommand()
                    {
                        Connection = sqlConn,
                        CommandType = CommandType.Text,
                        CommandText = "select name from [master].dbo.SysDatabases",
                    });
                    da.Fill(result);
                }
                if (result != null)
                {
                    // A second connection serves all the per-database probes, so the list costs
                    // one login instead of one per database.
                    using (SqlConnection sqlConn = new SqlConnection())
                    {
                        sqlConn.ConnectionString = sConnectionString;
                        sqlConn.Open();
                        for (int i = 0; i < result.Rows.Count; i++)
                        {
                            // Each database gets its own try, so a database the login cannot open,
                            // or one that is offline, is skipped and the loop goes on.
                            try
                            {
                                var row = result.Rows[i];
                                if (row == null)
                                {
                                    continue;
                                }
                                var itemName = (row["name"] ?? "").ToString();
                                if (string.IsNullOrWhiteSpace(itemName))
                                {
                                    continue;
                                }
                                var sqlCommand = new SqlCommand()
                                {
                                    Connection = sqlConn,
                                    CommandType = CommandType.Text,
                                    CommandText = string.Format("SELECT @dbname as dbname from [{0}].dbo.sysobjects  WHERE (NAME='FMD_S3Info' OR NAME='FMD_S1Info') and type = 'U'", itemName.Replace("]", "]]")),
                                };
                                sqlCommand.Parameters.AddWithValue("@dbname", itemName);

                                // ExecuteScalar takes only the first row, so a database holding
                                // both FMD_S3Info and FMD_S1Info is added once. With neither table
                                // it returns null, which becomes an empty string and is skipped.
                                var existStr = (sqlCommand.ExecuteScalar() ?? "").ToString();
                                if (!string.IsNullOrWhiteSpace(existStr))
                                {
                                    list.Add(existStr);
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                return list;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The empty user name and password select integrated security in the overload below.
        /// </summary>
        public static DataTable getDataBase(string sLocalServer, string sCatalog)
        {
            return getDataBase(sLocalServer, "", "", sCatalog);
        }
        /// <summary>
        /// Returns user databases in one column named "name". On a SqlException it returns whatever
        /// has been filled so far, possibly an empty table.
        /// </summary>
        public static DataTable getDataBase(string sLocalServer, string sUserName, string sPwd, string sCatalog)
        {
            DataTable dtRet = new DataTable();
            string sConnectionString = "";
            if (sUserName == "" && sPwd == "")
            {
                sConnectionString = ConnectionString(sLocalServer, sCatalog);
            }
            else
            {
                sConnectionString = ConnectionString(sLocalServer, sUserName, sPwd, sCatalog);
            }
            try
            {
                SqlConnection sqlConn = new SqlConnection();
                sqlConn.ConnectionString = sConnectionString;
                sqlConn.Open();
                SqlDataReader reader = new SqlCommand()
                {
                    Connection = sqlConn,
                    CommandType = CommandType.Text,
                    CommandText = "select name from sysdatabases where  [name] not in ('master','tempdb','model','msdb','ReportServer','ReportServerTempDB')",
                }.ExecuteReader();
                DataRow dr = null;
                // Adds one row with an empty value per result column. Because the query returns
                // one column, the table always starts with a single blank row, followed by one row
                // per database, for example "", Sales, HR.
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    dtRet.Columns.Add(reader.GetName(i));
                    dr = dtRet.NewRow();
                    dr[i] = "";
                    dtRet.Rows.Add(dr);
                }
                while (reader.Read())
                {
                    dr = dtRet.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        dr[i] = reader[i];
                    }
                    dtRet.Rows.Add(dr);
                }
                reader.Close();
                sqlConn.Close();
                return dtRet;
            }
            catch (SqlException)
            {
                return dtRet;
            }

        }
        /// <summary>
        /// Returns a one-column table of the service names of installed Windows services whose
        /// display name is exactly MSSQLSERVER; with no match the table is empty but still has its
        /// "name" column.
        /// </summary>
        public static DataTable ExistSqlServerService()
        {
            RegistryKey RegSql = Registry.LocalMachine.OpenSubKey(@"software\microsoft\microsoft SQL Server", false);
            RegSql?.Close();
            DataTable dtRet = new DataTable();
            dtRet.Columns.Add("name");
            ServiceController[] services = ServiceController.GetServices();
            for (int i = 0; i < services.Length; i++)
            {
                if (services[i].DisplayName.ToString() == "MSSQLSERVER")
                {
                    DataRow dr = dtRet.NewRow();
                    dr["name"] = services[i].ServiceName;
                    dtRet.Rows.Add(dr);
                }
            }
            return dtRet;
        }
        /// <summary>
        /// Builds the SQL-login connection string, prefixes Provider=SQLOLEDB.1;, and writes it
        /// with each byte XORed with 128. FileMode.Create overwrites any previous file. Any
        /// exception, including an I/O failure, returns false.
        /// </summary>
        public static bool encrypt(string sServer, string sUser, string sPwd, string sDatabase)
        {
            try
            {
                string connection = ConnectionString(sServer, sUser, sPwd, sDatabase);
                connection = "Provider=SQLOLEDB.1;" + connection;
                byte[] bs = System.Text.Encoding.Default.GetBytes(connection);
                for (int i = 0; i < bs.Length; i++)
                {
                    byte b = bs[i];
                    // XOR with 128 flips the top bit, so applying it twice restores the byte;
                    // Decrypt relies on that. Example: 'P' (80) is stored as 208 and reads back as
                    // 80.
                    bs[i] = (byte)(b ^ 128);
                }
                using (Stream dataStream = new FileStream(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\Script\\DataBase.dat")), FileMode.Create))
                {
                    dataStream.Write(bs, 0, bs.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Connects with the given catalog and returns true only when a database named D9Master
        /// exists on the server; the sDatabase argument only affects which catalog the login opens.
        /// </summary>
        public static bool ishavedb(string sServer, string sUser, string sPwd, string sDatabase)
        {
            string sConnString = ConnectionString(sServer, sUser, sPwd, sDatabase);
            //获取命令对象
            try
            {
                object databaseCount = null;
                SqlConnection sqlConn = new SqlConnection();
                sqlConn.ConnectionString = sConnString;
                sqlConn.Open();
                databaseCount = new SqlCommand()
                {
                    Connection = sqlConn,
                    CommandType = CommandType.Text,
                    CommandText = "Select COUNT(0) FROM Master..SysDatabases WHERE name='D9Master'",
                }.ExecuteScalar();
                sqlConn.Close();

                // The same Int16 range limit applies as in OpenConnection, although this count can
                // only be 0 or 1.
                if (databaseCount != null && Convert.ToInt16(databaseCount) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (SqlException)
            {
                return false;
            }
        }

        /// <summary>
        ///创建数据库
        /// </summary>
        public static bool createDB(string sServer, string sUser, string sPwd, string sDatabase)
        {
            SqlConnection sqlConnection = null;
            SqlCommand sqlCommand = null;
            bool b = true;

            // The empty Initial Catalog lets the login connect without the target database, which
            // does not exist yet.
            String connectionString = "Data Source=" + sServer + "; Initial Catalog=; User ID=" + sUser + ";Password=" + sPwd;

            if (connectionString == null)
            {
                connectionString = "";
            }
            // The folder name keeps its trailing space. File.Exists is false for a directory, so
            // CreateDirectory runs every time, and it does nothing when the directory is already
            // there.
            String path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\D9MasterDataBase ");
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Open sits outside the try, so a login failure throws to the caller rather than
            // returning false.
            sqlConnection = new SqlConnection(connectionString);
            if (sqlConnection.State != ConnectionState.Open)
            {
                sqlConnection.Open();
            }
            string databaseName = sDatabase ?? "";
            // The prefix is the folder path with the database name appended directly, with no
            // separator: database D9Master gives files ending in "D9MasterDataBase D9Master.mdf"
            // and "..._log.ldf". Single quotes are doubled because the path goes inside a SQL
            // string literal.
            string filePrefix = (path + databaseName).Replace("'", "''");
            sqlCommand = new SqlCommand(
                "CREATE DATABASE [" + databaseName.Replace("]", "]]") + "] ON PRIMARY" +
                "(name=test_data,filename = '" + filePrefix + ".mdf'" +
                ", size=3,maxsize=5,filegrowth=10%)" +
                "log on(name=mydbb_log,filename='" + filePrefix + "_log.ldf" + "'" +
                ",size=3,maxsize=20,filegrowth=1)"
                , sqlConnection);
            try
            {
                //执行创建数据库的SQL语句
                sqlCommand.ExecuteNonQuery();
                // createTable swallows its own SqlException, so createDB still returns true when
                // the database was created but the tables were not.
                createTable(sServer, sUser, sPwd, sDatabase);
            }
            catch (SqlException)
            {
                b = false;
            }
            finally
            {
                //如果连接处于打开状态，则关闭之
                if (sqlConnection.State == ConnectionState.Open)
                {
                    sqlConnection.Close();
                }
            }
            return b;
        }
        /// <summary>
        /// 创建数据表
        /// </summary>
        private static void createTable(string sServer, string sUser, string sPwd, string sDatabase)
        {
            // Connects to the newly created database by name, so this only works after CREATE
            // DATABASE has succeeded.
            SqlConnection sqlConnection = new SqlConnection("Initial Catalog=" + sDatabase + ";" + "Data Source=" + sServer + "; User ID=" + sUser + ";Password=" + sPwd ?? "");
            if (sqlConnection.State != ConnectionState.Open)
            {
                sqlConnection.Open();
            }
            string strCommandText = @"CREATE TABLE ServersRegist(ServerID  int not null,DoMainName [varchar](200) NOT NULL DEFAULT '',  AppID   [varchar](100) NOT NULL ,  ServerKey [varchar](200),  Lasttime  datetime,    encrykey  [varchar] (2000),linsencekey  [varchar] (2000),version [varchar] (200))";
            // Both CREATE TABLE statements go to the server as one batch. If either fails, for
            // example because the table already exists, the exception is swallowed and the method
            // returns normally.
            strCommandText = strCommandText + @"CREATE TABLE Customer (CustomerID int  NOT NULL , ServerID int,CompanyName varchar(256), Contacts varchar(100),TEL varchar(100),DBName varchar(256),ZTName varchar(256),UserNum int,CreatDate datetime,ExpiringDate datetime, Area varchar(256),Industry varchar(256),Comment varchar(256),IsDelete int DEFAULT 0,AppID varchar(256),Customerkey [varchar](200) )";
            SqlCommand cmd = new SqlCommand(strCommandText, sqlConnection);
            try
            {
                new SqlCommand(strCommandText, sqlConnection).ExecuteNonQuery();
            }
            catch (SqlException)
            {
            }
            finally
            {
                //如果连接处于打开状态，则关闭之
                if (sqlConnection.State == ConnectionState.Open)
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                }
            }

        }
        /// <summary>
        /// Returns false when the server's version text gives a release year below 2008, and true
        /// otherwise.
        /// </summary>
        public static bool IsDownSql2008(string sLocalServer, string sUserName, string sPwd, string sCatalog)
        {
            string sConnectionString = "";
            if (sUserName == "" && sPwd == "")
            {
                sConnectionString = ConnectionString(sLocalServer, sCatalog);
            }
            else
            {
                sConnectionString = ConnectionString(sLocalServer, sUserName, sPwd, sCatalog);
            }
            SqlConnection sqlConn = new SqlConnection();
            sqlConn.ConnectionString = sConnectionString;
            sqlConn.Open();
            SqlCommand cmd = new SqlCommand("select @@VERSION", sqlConn);
            SqlDataReader reader = cmd.ExecuteReader();
            reader.Read();

            // Reads the four characters at offset 21 of the @@VERSION text as an integer. Text
            // that is shorter or not numeric there throws, and nothing here catches it, so the
            // reader and connection stay open in that case.
            if (int.Parse(reader.GetString(0).Substring(21, 4)) < 2008)
            {
                reader.Close();
                sqlConn.Close();
                return false;
            }
            reader.Close();
            sqlConn.Close();
            return true;
        }

        /// <summary>
        /// Returns the stored connection string without the provider prefix, or an empty string
        /// when DataBase.dat does not exist.
        /// </summary>
        public static string Decrypt()
        {
            string datafile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\Script\\DataBase.dat");
            if (File.Exists(datafile))
            {
                byte[] bs;
                using (Stream dataStream = new FileStream(
              Path.GetFullPath(datafile), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    bs = new byte[dataStream.Length];
                    dataStream.Read(bs, 0, bs.Length);
                }
                int len = bs.Length;
                for (int i = 0; i < bs.Length; i++)
                {
                    // Stops at the first raw byte 13. Encoded ASCII bytes are all 128 or higher,
                    // so a 13 can only come from unencoded text after the encoded part, such as a
                    // trailing line break.
                    if (bs[i] == 13)
                    {
                        len = i;
                        break;
                    }
                }
                for (int i = 0; i < len; i++)
                {
                    byte b = bs[i];
                    bs[i] = (byte)(b ^ 128);
                }
                var masterconnection = System.Text.Encoding.Default.GetString(bs, 0, len);
                // Removing the prefix leaves a string that SqlConnection accepts, since it does
                // not take the Provider key.
                return masterconnection.Replace("Provider=SQLOLEDB.1;", "");
            }
            return "";
        }

        /// <summary>
        /// 解密数据库连接字符串
        /// </summary>
        public static string[] DecryptConnetion()
        {
            string[] by = new string[5];
            string[] ConnStrings = null;
            ConnStrings = Decrypt().Split(new char[] { ';' });
            // With four or fewer pieces, including a missing file, all five entries stay null.
            // More than five pieces, or a piece without '=', throws an index exception.
            if (ConnStrings.Length > 4)
            {
                string[] strArray = null;
                for (int i = 0; i < ConnStrings.Length; i++)
                {
                    strArray = ConnStrings[i].Split(new char[] { '=' });
                    if (strArray != null && (strArray.Length > 0))
                    { by[i] = strArray[1]; }
                }
            }
            return by;
        }
    }
}
