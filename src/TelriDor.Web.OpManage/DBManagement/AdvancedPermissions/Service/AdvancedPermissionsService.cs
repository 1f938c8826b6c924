/*
 * Reads and writes the FMD_SysConfig table to keep one encrypted record that holds a database
 * login and password for the current database. Each public method creates its own context from the
 * factory, stores it in the IDbContext property and disposes it at the end, so between calls the
 * property points at a disposed context. doAddAdvancePermission builds a connection string from
 * the given login and password and encrypts it with AES, keyed by the database name. UserID
 * reverses that process to recover the login, so both methods depend on the same connection-string
 * layout.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.OpManage.AccountManagement.AddAccount.Service;
using System;
using System.Linq;
using JalviTec.Standard.Encrypt;
using JalviTec.Standard.Encrypt.AES;

namespace TelriDor.Web.OpManage.DBManagement.AdvancedPermissions.Service
{
    public class AdvancedPermissionsService : ITransientDependency
    {

        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Every method sets this to the context it is using. Inside the using blocks it is the
        /// same instance as the local variable.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public AdvancedPermissionsService(IDbContextFactory dbContextFacotry)
        {

            DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// 查看是否有初始化数据库记录
        /// </summary>
        /// <returns></returns>
        public string find()
        {

            string dbAccountLoginSql = "select count(*) as count from FMD_SysConfig where ConfigKey = 'AcAccount'";

            using (IDbContext idbContext = this.IDbContext = DbContextFacotry.Create())
            {
                // Takes the single row of the count query and returns its value as text, for
                // example "1" once a record has been saved.
                return idbContext.Select(dbAccountLoginSql)[0]["count"].ToString();
            }

        }
        /// <summary>
        /// 改变管理员设置状态
        /// </summary>
        /// <param name="Checkdata"></param>
        public void changeState(string Checkdata)
        {
            // Targets the row by its comment text, not by its key. If no row has that comment,
            // nothing changes and no error is raised.
            string strSql = "update FMD_SysConfig set ConfigValue = @vercode where comment= '是否使用默认数据库配置'";

            using (IDbContext idbContext = this.IDbContext = DbContextFacotry.Create())
            {
                try
                {
                    idbContext.Query<DataBaseInfo>(strSql, new { vercode = Checkdata }).ToList();
                }
                catch (Exception t)
                {
                    // Rethrows so that any database error reaches the caller; the using block
                    // still disposes the context.
                    throw t;
                }

            }
        }
        /// <summary>
        /// 获取账套账套管理员登录账号
        /// </summary>
        /// <returns></returns>
        public string UserID()
        {
            using (IDbContext idbContext = this.IDbContext = DbContextFacotry.Create())
            {
                // Reads the encrypted record. Indexing row 0 throws when no record exists yet.
                string acLogKey = idbContext.Select("select ConfigValue from FMD_SysConfig where ConfigKey = 'ACAccount'")[0]["configvalue"].ToString();
                // Takes the value of the second semicolon-separated part as the catalog. For "Data
                // Source=s;Initial Catalog=Db1;..." this gives "Db1", the same key that
                // doAddAdvancePermission used to encrypt.
                string dataBase = this.IDbContext.ConnectionString.Split(new char[] { ';' })[1].ToString().Split(new char[] { '=' })[1].ToString();
                string AdvanceData = AESUtils.Descrypt(acLogKey, dataBase, "", AESUtils.AesKey_Size.size128);
                // The decrypted text has the layout built in doAddAdvancePermission, e.g. "Data
                // Source=.;Initial Catalog=Db1;User ID=op1;Password=p;". Part 2 is "User ID=op1",
                // and the value after '=' is "op1".
                string UidAdvance = AdvanceData.Split(new char[] { ';' })[2].ToString().Split(new char[] { '=' })[1].ToString();
                return UidAdvance;
            }
        }
        /// <summary>
        /// 数据库连接
        /// </summary>
        /// <returns></returns>
        public string doAddAdvancePermission(string loginNum, string loginKey)
        {
            //获取配置文件中的数据库的连接字符串和数据库服务器的地址以及数据库的名字，
            //并生成一个AES加密算法中密钥
            string logMsg = "成功";
            using (IDbContext idbContext = this.IDbContext = DbContextFacotry.Create())
            {
                string[] cnns = this.IDbContext.ConnectionString.Split(new char[] { ';' });
                // Uses the same catalog extraction as UserID. The name doubles as the AES key, so
                // the record decrypts only against a database with the same name.
                string dbName = cnns[1].ToString().Split(new char[] { '=' })[1].ToString();
                string serverIP = cnns[2].ToString().Split(new char[] { '=' })[0].ToString();
                string uid = cnns[3].ToString().Split(new char[] { '=' })[0].ToString();
                // The stored value is a whole connection string so UserID can split it apart
                // again; its third part must stay "User ID=...".
                string ACCStr = "Data Source=.;Initial Catalog=" + dbName + ";User ID=" + loginNum + ";Password=" + loginKey + ";";
                //查看数据库中是否插入记录
                if (idbContext.Select("select count(*) as count from FMD_SysConfig where ConfigKey = 'ACAccount'")[0]["count"].ToString() == "0")
                {
                    // No record exists yet, so the connection string is encrypted and inserted as
                    // a new AcAccount row.
                    string decryptionKey = AESUtils.Encrypt(ACCStr, dbName, "", AESUtils.AesKey_Size.size128);
                    string sqlAcAccount = "insert into FMD_SysConfig(ConfigKey,ConfigValue) values(@Num,@key)";
                    SqlDbParameters sqlParamsAcAccount = new SqlDbParameters();
                    sqlParamsAcAccount.Add("@Num", "AcAccount");
                    sqlParamsAcAccount.Add("@key", decryptionKey);
                    // One or more affected rows gives the success text. Zero gives the failure
                    // text, which is returned to the caller, not thrown.
                    if (this.IDbContext.Execute(sqlAcAccount, sqlParamsAcAccount) > 0)
                    {
                        logMsg = "设置成功";
                    }
                    else
                    {
                        logMsg = "设置失败";
                    }
                }
                else
                {
                    // A record already exists, so its value is overwritten in place instead of
                    // adding a second row.
                    string updataDecryptionKey = AESUtils.Encrypt(ACCStr, dbName, "", AESUtils.AesKey_Size.size128);
                    string updataSql = "update FMD_SysConfig set ConfigValue = @ConfigValue where ConfigKey=@ConfigKey";
                    SqlDbParameters updataSqlParams = new SqlDbParameters();
                    updataSqlParams.Add("@ConfigValue", updataDecryptionKey);
                    updataSqlParams.Add("@ConfigKey", "AcAccount");
                    if (this.IDbContext.Execute(updataSql, updataSqlParams) > 0)
                    {
                        logMsg = "设置成功";
                    }
                    else
                    {
                        logMsg = "设置失败";
                    }

                }
            }
            // Both branches replace the initial text, so unless an exception is thrown the caller
            // always gets one of the two set messages.
            return logMsg;
        }
        /// <summary>
        /// 老系统高级权限设置保存账号密码账号
        /// </summary>
        public class AdvanceBaseInfo
        {
            /// <summary>
            /// 数据库登录账号
            /// </summary>
            public string DBAccount { get; set; }
            /// <summary>
            /// 数据库登录密码
            /// </summary>
            public string DBCommand { get; set; }
        }
    }
}
