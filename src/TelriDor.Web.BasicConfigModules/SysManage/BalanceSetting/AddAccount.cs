/*
 * Restores a SQL Server backup file as a new database and registers it as an account set in an
 * account-list table in the master database. The page's web methods screen the input first:
 * character checks on names and paths, a single-dot .bak file name, whether a file or folder
 * exists, a size limit, and duplicate database or account names. AddNewAccount then restores the
 * backup and inserts the registration row. Every query opens its own context from the IoC-resolved
 * IDbContextFactory. ZTInfo finds the account-list table name, and TheMaxDisporder,
 * GetMaxDisporder, ReturnRightAccount and ReturnNullAccount work out the new row's display order.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Common.BackupDatabase;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.SysManage.BalanceSetting
{
    /// <summary>
    /// Page controller whose public [WebMethod] members the client page calls. The private helpers
    /// share no fields and talk to each other only through the database.
    /// </summary>
    public class AddAccount : ParamsPagerController
    {
        /// <summary>
        /// 初始化页面模板和其他参数
        /// </summary>
        public override void Initialize()
        {
            // The base setup runs first, so the values set below are added to the page context it
            // prepares.
            base.Initialize();
            Context["version"] = VersionInfo.ProductTag.ToString();
            // An eight-digit year-month-day stamp for the current day, for the page template to
            // use.
            Context["DateFormat"] = DateTime.Now.ToString("yyyyMMdd");
            // Name of the database that the default factory connection points at, so the page can
            // show which database it is working against.
            Context["DataBase"] = ((IDbConnection)IocInstance.Resolve<IDbContextFactory>("").Create()).Database;
            Context["path"] = this.getDirectory();
        }

        [WebMethod]
        public bool IsWebHostSepre()
        {
            // Returns the result of BackupDatabaseProvider unchanged; this class adds no logic of
            // its own.
            return BackupDatabaseProvider.IsWebHostSepre();
        }

        /// <summary>
        /// 获取基础目录(\DataBase)
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string getDirectory()
        {
            // Resolved against the application base directory, so a base of D:\App\Web\ gives
            // D:\App\Web\..\DataBase, which GetFullPath later turns into D:\App\DataBase.
            string path1 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\DataBase");
            if (!Directory.Exists(path1))
            {
                // When the folder is missing, a fixed fallback path is returned without checking
                // that it exists.
                return @"C:\QuavoZa\Database";
            }
            return Path.GetFullPath(path1);
        }

        /// <summary>
        /// 检查输入名称
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [WebMethod]
        public bool DCheckInputName(string name)
        {
            // The reject set: ASCII and full-width punctuation, including ':' ',' and '.'. Note
            // that the return value is inverted relative to DCheckInput: true here means the name
            // is unacceptable.
            string dName = @"!@#$%^&*()+=~`<>[]{}|;:',.。，、；‘【】《》？：“~！@#￥%……&*（）——?+";
            int iNumber = 0;
            // Looping over a null name throws; an empty name finds no characters and returns
            // false.
            foreach (char chr1 in name)
            {
                if (dName.IndexOf(chr1) > -1)
                {
                    iNumber = iNumber + 1;
                }
            }

            // Only whether any hit occurred matters, so "ab" gives false and "a.b" gives true
            // because '.' is in the set.
            if (iNumber > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 检查输入名称是否合法
        /// </summary>
        /// <param name="datFileName"></param>
        /// <param name="datFilePath"></param>
        /// <returns></returns>
        [WebMethod]
        public bool DCheckInput(string datFileName, string datFilePath)
        {
            // The four flags must all stay true for the input to pass, and the final bitwise &
            // combines them without short-circuiting, so every check always runs.
            bool extension = true;
            bool extension1 = true;
            bool extension2 = true;
            bool extension3 = true;
            string name = datFileName;
            string sName = datFilePath;
            // Unlike the set in DCheckInputName, this set has no ASCII ':' or '.', so a drive
            // letter such as D: and dots in folder names pass the path check. A full-width colon
            // is still rejected, and so is the ASCII comma.
            string dName = @"!@#$%^&*()+=~`<>[]{}|;',。，、；‘【】《》？：“~！@#￥%……&*（）——?+";
            // Only the file-name part of datFileName is checked for dots and extension; its folder
            // part is not character-checked here.
            string Name1 = Path.GetFileName(name);
            string[] s0 = Name1.Split('.');
            int iNumber = 0, iNumber1 = 0;
            // Counts dots. For example, "data.BAK" has one dot and "a.b.bak" has two, so the
            // second fails here and also in the split-length check below.
            foreach (char chr0 in Name1)
            {
                if (chr0 == '.')
                {
                    iNumber = iNumber + 1;
                }
            }

            if (iNumber != 1) //只能存在一个点
            {
                extension = false;
            }
            // The comparison ignores case, so "data.BAK" and "data.bak" both pass, while
            // "data.bak1" fails.
            if (s0[s0.Length - 1].ToLower() != "bak") // 后缀字母小写
            {
                extension1 = false;
            }
            // For a name with exactly one dot the split always gives two parts, so this agrees
            // with the dot-count check above.
            if (s0.Length != 2)
            {
                extension2 = false;
            }
            // The character screen applies to datFilePath, not to the file name, so
            // "D:\Backup\a.bak" passes and "D:\Back#up\a.bak" fails.
            foreach (char chr1 in sName)
            {
                if (dName.IndexOf(chr1) > -1)
                {
                    iNumber1 = iNumber1 + 1;
                }
            }
            if (iNumber1 > 0)
            {
                extension3 = false;
            }
            return extension & extension1 & extension2 & extension3;
        }

        /// <summary>
        /// 获得文件所在目录（不带后续斜杠）
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAllDirectory(string sPath)
        {
            // Any exception from path parsing is turned into an empty string, so the caller always
            // gets a string back.
            try
            {
                if (sPath != "")
                {
                    // GetDirectoryName returns null for a root such as "C:\", which is mapped to
                    // "". For "D:\bak\a.bak" the result is "D:\bak".
                    if (Path.GetDirectoryName(sPath) != null) return Path.GetDirectoryName(sPath);
                    else return "";
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 检查名称是否以数字开头
        /// </summary>
        /// <param name="DatabaseName"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsNumber(string DatabaseName)
        {
            // The emptiness test trims, but the first-character test below does not. So " 1abc"
            // gives false, because its first character is a space.
            if (DatabaseName.Trim().Length > 0)
            {
                int temp = 0;
                // Parsing one character succeeds only for a digit, so "5abc" gives true and "abc"
                // gives false. TheMaxDisporder uses this to skip databases whose names start with
                // a digit.
                if (!int.TryParse(DatabaseName.Substring(0, 1), out temp))
                {
                    return false;
                }
                else
                    return true;
            }
            else
            {
                return false;
            }
        }

        [WebMethod]
        public bool IsOverLength(string filepath)
        {
            // FileInfo.Length throws if the file does not exist, so callers should confirm the
            // path first, for example with PathExists.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filepath);
            if (fileInfo != null)
            {
                // The limit is 30 × 1024³ = 32,212,254,720 bytes. The long cast makes the
                // multiplication 64-bit so it does not overflow int.
                if ((fileInfo.Length > (long)30 * 1024 * 1024 * 1024))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        [WebMethod]
        public bool ExistDataBase(string dbname)
        {
            var strSql = new StringBuilder();
            strSql.Append(" use master  ");
            // Runs in master and counts catalog rows with the exact name, so a result above zero
            // means a database by that name is already on the server.
            strSql.Append(" select COUNT(0) from  sysdatabases  where [name]=@dbname");
            var dbparam = new SqlDbParameters();
            // A null name is sent as an empty string, which matches no database, so the method
            // returns false.
            dbparam.Add("@dbname", dbname ?? "");
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return Convert.ToInt16(dbContext.QueryFirstOrDefault<int>(strSql.ToString(), dbparam)) > 0 ? true : false;
            }

        }

        /// <summary>
        /// 文件是否存在
        /// </summary>
        /// <param name="datFileName"></param>
        /// <returns></returns>
        [WebMethod]
        public bool PathExists(string datFileName)
        {
            // Blank input is reported as existing (true), whereas DirectoryExists reports blank
            // input as not existing (false).
            if (datFileName.Trim() == "")
            {
                return true;
            }
            else
            {
                return File.Exists(datFileName);
            }
        }
        /// <summary>
        /// 文件夹是否存在
        /// </summary>
        /// <param name="datFileName"></param>
        /// <returns></returns>
        [WebMethod]
        public bool DirectoryExists(string datFileName)
        {
            if (datFileName.Trim() == "")
            {
                return false;
            }
            else
            {
                return Directory.Exists(datFileName);
            }
        }

        /// <summary>
        /// Ensures that the stored procedure DataBases calls is present. The catalog is checked
        /// first, so the script runs only when the procedure is absent.
        /// </summary>
        private void CreateProduce()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string strSql = "select count(*) from dbo.sysobjects where id = object_id(N'[dbo].[GP_RWXZTSelect]') and OBJECTPROPERTY(id, N'IsProcedure') = 1";
                if (dbContext.QueryFirstOrDefault<int>(strSql) == 0)
                {
                    try
                    {
                        StringBuilder sbSql = new StringBuilder();
                        // Reads the embedded resource line by line using the system's default ANSI
                        // encoding, so the script text must be saved in that encoding.
                        using (var stream = Assembly.GetAssembly(typeof(AddAccount)).GetManifestResourceStream("SQLManage.GP_RWXZTSelect.sql"))
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.Default))
                            {
                                string line = "";
                                while ((line = reader.ReadLine()) != null)
                                {
                                    sbSql.AppendLine(line);
                                }
                            }
                            //建存储过程
                            dbContext.Execute(sbSql.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure to create the procedure is only logged, not rethrown, so the
                        // page continues and a later DataBases call can fail instead.
                        Galbenia.Logging.Log.Error(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 获取所有帐套列表
        /// </summary>
        /// <returns></returns>
        private IHashObjectList DataBases()
        {
            // Uses the FxMaster context and the GP_RWXZTSelect stored procedure. Each returned row
            // supplies a "name" used as a database name by ExistAccount and TheMaxDisporder.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                var dbparam = new SqlDbParameters();
                dbparam.Add("@zttablename", "Sys_SysData");
                dbparam.Add("@masterdb", ConnectionUtils.GetFxMasterDBName.ToString());
                dbparam.Add("@version", VersionInfo.GetVersion.ToString());
                dbparam.Add("@productType", VersionInfo.ProductTag.ToString());
                return dbContext.Select("GP_RWXZTSelect", dbparam, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 获取所有关联的表名
        /// </summary>
        /// <returns></returns>
        public string ZTInfo()
        {
            // Returns the account-list table name if that user table exists in the FxMaster
            // database, and null if it does not. Callers treat null or "" as "no registry table"
            // and skip their registry work.
            var strSql = new StringBuilder();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var dbName = ConnectionUtils.GetFxMasterDBName.ToString();
                strSql.Remove(0, strSql.Length);
                // The database name is spliced into the batch between brackets, so the lookup runs
                // in FxMaster even though the context comes from Create().
                strSql.Append(" use [" + dbName + "] ");
                strSql.Append(" select [name] from sysobjects where xtype='u' and (name='FMD_AccountList')");
                return dbContext.QueryFirstOrDefault<string>(strSql.ToString());
            }
        }

        /// <summary>
        /// 账套是否存在
        /// </summary>
        /// <param name="pdata"></param>
        /// <returns></returns>
        [WebMethod]
        public bool ExistAccount(IHashObject pdata)
        {
            // When the database list is empty the loop never runs, so the registry table is not
            // queried and the method returns false.
            var dataBaseList = DataBases();
            string DataZTInfo = string.Empty;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                StringBuilder strSql = new StringBuilder();
                foreach (IHashObject row in dataBaseList)
                {
                    // In edit mode ("modfly"), the row for the database being edited is skipped so
                    // that it does not count as a clash with itself.
                    if (pdata.GetValue<string>("modfly") == "modfly" && row.GetValue<string>("name") == pdata.GetValue<string>("dbname"))
                    {
                        continue;
                    }
                    // A name clash with any of dbname, ztcode or ztname ends the search at once
                    // with true.
                    if (row.GetValue<string>("name") == pdata.GetValue<string>("dbname")
                        || row.GetValue<string>("name") == pdata.GetValue<string>("ztcode")
                        || row.GetValue<string>("name") == pdata.GetValue<string>("ztname"))
                    {
                        return true;
                    }
                    // The registry query below does not depend on the current row, so every
                    // iteration runs the same query; in practice the first iteration's result
                    // decides.
                    DataZTInfo = ZTInfo();
                    if (DataZTInfo != null && DataZTInfo.ToString() != "")
                    {
                        strSql.Remove(0, strSql.Length);

                        strSql.Append(" use [" + ConnectionUtils.GetFxMasterDBName.ToString() + "]");
                        // The table name comes from ZTInfo and is spliced into the SQL, while the
                        // values to compare are passed as parameters.
                        strSql.Append(" select * from " + DataZTInfo.ToString() + "");
                        strSql.Append(" where (acode=@ZTCode or acode=@ZTName or acode=@dbName)");
                        strSql.Append(" or (aname=@ZTCode or aname=@ZTName or aname=@dbName)");
                        var dbparam = new SqlDbParameters();
                        // These parameters are read with keys ZTCode, ZTName and dbName, spelled
                        // differently from the dbname, ztcode and ztname keys used in the name
                        // check above.
                        dbparam.Add("@ZTCode", pdata.GetValue<string>("ZTCode") ?? "");
                        dbparam.Add("@ZTName", pdata.GetValue<string>("ZTName") ?? "");
                        dbparam.Add("@dbName", pdata.GetValue<string>("dbName") ?? "");
                        DataTable dt = dbContext.QueryDataTable(strSql.ToString(), dbparam);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 添加账套
        /// </summary>
        /// <param name="pdata"></param>
        /// <returns></returns>
        [WebMethod]
        public bool AddNewAccount(IHashObject pdata)
        {
            var strSql = new StringBuilder();
            IHashObjectList results = null;
            var bResult = false;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // FILELISTONLY lists the logical files inside the backup without restoring
                // anything. Those logical names are needed for the MOVE clauses below.
                strSql.Append(" RESTORE FILELISTONLY FROM disk = @edFile");
                var fileParam = new SqlDbParameters();
                fileParam.Add("@edFile", pdata.GetValue<string>("edFile") ?? "");

                results = dbContext.Select(strSql.ToString(), fileParam);
                // Fewer than two files means there is no data-and-log pair, and the method returns
                // false without restoring.
                if (results.Count > 1)
                {
                    strSql.Remove(0, strSql.Length);
                    strSql.Append(" restore database @dbName");
                    strSql.Append(" from disk = @edFile");
                    // Assumes the first listed file is the data file and the second is the log
                    // file.
                    strSql.Append(" with move @dataLogicalName to @dataFile,");
                    // REPLACE overwrites any existing database with the same name.
                    strSql.Append(" move @logLogicalName to @logFile, replace");
                    var restoreParam = new SqlDbParameters();
                    restoreParam.Add("@dbName", pdata.GetValue<string>("dbName") ?? "");
                    restoreParam.Add("@edFile", pdata.GetValue<string>("edFile") ?? "");
                    restoreParam.Add("@dataLogicalName", Convert.ToString(results[0]["logicalname"]));
                    // The physical files go into bedFolder named after the database, so bedFolder
                    // "D:\Data" and dbName "ZT01" give "D:\Data\ZT01.mdf" and "D:\Data\ZT01.ldf".
                    restoreParam.Add("@dataFile", pdata.GetValue<string>("bedFolder") + "\\" + pdata.GetValue<string>("dbName") + ".mdf");
                    restoreParam.Add("@logLogicalName", Convert.ToString(results[1]["logicalname"]));
                    restoreParam.Add("@logFile", pdata.GetValue<string>("bedFolder") + "\\" + pdata.GetValue<string>("dbName") + ".ldf");
                    try
                    {
                        // Allows a timeout of 3600 seconds for large backups.
                        dbContext.Execute(strSql.ToString(), restoreParam, null, 60 * 60);
                        bResult = true;
                    }
                    catch (MessageException msgEx)
                    {
                        // Only MessageException is absorbed. Any other exception still propagates
                        // to the caller, but only after the finally block has run.
                        var mssg = msgEx.Message;
                    }
                    finally
                    {
                        string tempResult = null;
                        strSql.Remove(0, strSql.Length);
                        strSql.Append(" use master ");
                        // Registration depends on whether the database now exists, not on whether
                        // this restore succeeded. A database that already existed is registered
                        // even if the restore failed.
                        strSql.Append(" select count(0) [count] from sysdatabases  where [name]=@dbName");
                        var countParam = new SqlDbParameters();
                        countParam.Add("@dbName", pdata.GetValue<string>("dbName") ?? "");
                        tempResult = dbContext.QueryFirstOrDefault<string>(strSql.ToString(), countParam);
                        if (tempResult != null && Convert.ToInt16(tempResult) > 0)
                        {
                            // If the database exists but ZTInfo finds no registry table, no row is
                            // inserted and bResult keeps the value set after the restore.
                            tempResult = ZTInfo();
                            if (tempResult != null && tempResult.ToString() != "")
                            {
                                strSql.Remove(0, strSql.Length);
                                strSql.Append(" use [" + ConnectionUtils.GetFxMasterDBName.ToString() + "] ");
                                strSql.Append(" insert into " + tempResult.ToString() + "");
                                // The display order comes from TheMaxDisporder, which runs while
                                // this SQL is being built. It may itself update or delete registry
                                // rows before this insert runs. The new row is inserted with
                                // Display '1', isDeleted '0' and IsFromYearProc '1'.
                                strSql.Append(" (AGUID,DBName,aCode, aName, DisplayOrder,Actived,Display,isDeleted,IsFromYearProc) values(newid(),@dbName" +
                                    ",@ZTCode" +
                                    ",@ZTName" +
                                    ",'" + TheMaxDisporder() + "',@Actived" +
                                    ",'1','0','1')");
                                var insertParam = new SqlDbParameters();
                                insertParam.Add("@dbName", pdata.GetValue<string>("dbName") ?? "");
                                insertParam.Add("@ZTCode", pdata.GetValue<string>("ZTCode") ?? "");
                                insertParam.Add("@ZTName", pdata.GetValue<string>("ZTName") ?? "");
                                // An explicit Actived value wins. Without one, the default is "0"
                                // when type is "datatransfer" and "1" otherwise.
                                insertParam.Add("@Actived", pdata.GetValue<string>("Actived", pdata.GetValue<string>("type", "") == "datatransfer" ? "0" : "1") ?? "");
                                // The final result is whether the insert affected a row, replacing
                                // the restore outcome.
                                bResult = dbContext.Execute(strSql.ToString(), insertParam, null, 60 * 60) > 0 ? true : false;
                            }
                        }
                    }
                }

            }
            return bResult;
        }

        /// <summary>
        /// 获得最大的排序号
        /// </summary>
        private int TheMaxDisporder()
        {
            // pHashArray collects placeholder entries that need a new order, hashObject collects
            // live accounts, and maxHashObject holds their merged list.
            var pHashArray = new HashObjectList();
            var hashObject = new HashObjectList();
            IHashObjectList maxHashObject = new HashObjectList();

            var dataBaseList = DataBases();
            IHashObject whichZTRectorDBName = new HashObject();
            StringBuilder strSql = new StringBuilder();
            object DataZTInfo = null;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                foreach (IHashObject row in dataBaseList)
                {
                    // Databases whose name starts with a digit are left out of the ordering.
                    if (IsNumber(row.GetValue<string>("name")))//帐套的名字为数字则过滤
                    {
                        continue;
                    }
                    strSql.Remove(0, strSql.Length);
                    DataZTInfo = ZTInfo();
                    if (DataZTInfo != null && !DataZTInfo.ToString().Equals(""))
                    {
                        strSql.Append(" use [" + ConnectionUtils.GetFxMasterDBName.ToString() + "]");
                        strSql.Append(" select * from " + DataZTInfo.ToString() + "");
                        // The query has no WHERE clause, so each loop iteration reads the same
                        // first row of the registry table rather than the row for the current
                        // database.
                        whichZTRectorDBName = dbContext.SelectFirstRow(strSql.ToString());
                        // A live row ("isdeleted" = "0") becomes a full account entry, a row whose
                        // "deleted" key is "1" is skipped, and anything else is rebuilt as a
                        // placeholder.
                        if ((whichZTRectorDBName != null) && (whichZTRectorDBName.Count > 0) && (whichZTRectorDBName.GetValue<string>("isdeleted") == "0"))
                        {
                            var result = ReturnRightAccount(row.GetValue<string>("name"), DataZTInfo.ToString(), whichZTRectorDBName);
                            hashObject.Add(result);
                        }
                        else if ((whichZTRectorDBName != null) && (whichZTRectorDBName.Count > 0) && (whichZTRectorDBName.GetValue<string>("deleted") == "1"))
                        {
                            continue;
                        }
                        else
                        {
                            var result = ReturnNullAccount(row.GetValue<string>("name"), DataZTInfo.ToString());
                            pHashArray.Add(result);
                        }
                    }
                }
            }
            // Placeholders are numbered after the live accounts and appended to that list, which
            // is the same list instance as hashObject.
            maxHashObject = GetMaxDisporder(hashObject, pHashArray);

            maxHashObject.Sort("disporder", true);
            int iMaxDisporder = 0;
            // With placeholders present, the last entry already carries the newest number. For
            // example, live orders [0,2] plus two placeholders become [0,2,3,4], and 4 is
            // returned. With no placeholders, [0,2] gives 3, and an empty list gives 0.
            if (pHashArray.Count > 0)
                iMaxDisporder = maxHashObject.Count == 0 ? 0 : Convert.ToInt16(maxHashObject[maxHashObject.Count - 1]["disporder"]);
            else
                iMaxDisporder = maxHashObject.Count == 0 ? 0 : Convert.ToInt16(maxHashObject[maxHashObject.Count - 1]["disporder"]) + 1;
            return iMaxDisporder;
        }

        /// <summary>
        /// 返回相关信息的账套
        /// </summary>
        /// <param name="DataBaseName"></param>
        /// <param name="DataZTInfo"></param>
        /// <param name="tRow"></param>
        /// <returns></returns>
        private IHashObject ReturnRightAccount(string DataBaseName, string DataZTInfo, IHashObject tRow)
        {
            // Flattens one registry row into the display shape, with keys tname, dataname, ztcode,
            // ztname, display, actived, disporder, version and editon, the same keys
            // ReturnNullAccount sets.
            var pHashObject = new HashObject();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                pHashObject["tname"] = DataZTInfo;
                pHashObject["dataname"] = DataBaseName;
                pHashObject["ztcode"] = tRow.GetValue<string>("ztcode");
                pHashObject["ztname"] = tRow.GetValue<string>("ztname");
                // "display" = "0" maps to the hidden label and "actived" = "1" maps to the active
                // label; any other value leaves the field empty.
                pHashObject["display"] = tRow.GetValue<string>("display") == "0" ? "隐藏" : "";
                pHashObject["actived"] = tRow.GetValue<string>("actived") == "1" ? "激活" : "";
                // A missing order defaults to 0.
                pHashObject["disporder"] = tRow.GetValue<int>("disporder", 0);
                pHashObject["version"] = getVersion(DataBaseName);
                pHashObject["editon"] = getEditon(DataBaseName);
            }
            return pHashObject;
        }

        /// <summary>
        /// 版本
        /// </summary>
        /// <param name="DataBaseName"></param>
        /// <returns></returns>
        public string getVersion(string DataBaseName)
        {
            string pResult = "";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
            }

            return pResult;
        }

        /// <summary>
        /// Reads the Edition setting from sys_sysdata in the named database and maps a known code
        /// to a display label.
        /// </summary>
        public string getEditon(string DataBaseName)
        {
            var strSql = new StringBuilder();
            string pResult = "";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The database name is placed in brackets in a USE statement so the lookup runs
                // inside that database.
                strSql.Append("use [" + DataBaseName + "] ");
                strSql.Append(" select SubValue from sys_sysdata where SubName='Edition'");
                var result = dbContext.QueryFirstOrDefault<string>(strSql.ToString());
                // A missing or empty setting falls to the else branch and gets the same label as
                // code "1".
                if (result != null && result != "")
                {
                    switch (result)
                    {
                        case "1":
                            pResult = "基础版";
                            break;
                        case "2":
                            pResult = "通讯版";
                            break;
                        case "5":
                            pResult = "电脑版";
                            break;
                        case "6":
                            pResult = "食品版";
                            break;
                        case "DC":
                            pResult = "DC";
                            break;
                        // An unrecognised code returns an empty string.
                        default:
                            break;
                    }
                }
                else
                {
                    pResult = "基础版";
                }
            }
            return pResult;
        }

        /// <summary>
        /// 获得最大的排序号
        /// </summary>
        /// <param name="pdata"></param>
        /// <param name="Ddata"></param>
        /// <returns></returns>
        public IHashObjectList GetMaxDisporder(IHashObjectList pdata, IHashObjectList Ddata)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // With no placeholder rows, pdata is returned as it came, without sorting.
                if (Ddata.Count > 0)
                {
                    pdata.Sort("disporder", true);
                    // Reads the last entry after sorting as the current maximum, or 0 when there
                    // are no live accounts.
                    int MaxDisporder = pdata.Count == 0 ? 0 : Convert.ToInt16(pdata[pdata.Count - 1]["disporder"]);
                    // Numbers each placeholder consecutively after the maximum, so a maximum of 5
                    // and three placeholders give 6, 7 and 8.
                    for (int i = 0; i < Ddata.Count; i++)//更新数据行不同disporder,如帐套不小于0,1,2,3,...
                    {
                        StringBuilder strSqlt = new StringBuilder();
                        strSqlt.Append(" use [" + ConnectionUtils.GetFxMasterDBName.ToString() + "] ");
                        // The table name and database name are spliced into the statement text.
                        strSqlt.Append(" update " + Ddata[i].GetValue<string>("tname") + "");
                        strSqlt.Append(" set DisplayOrder=" + (MaxDisporder + i + 1) + "");
                        strSqlt.Append(" where dbname='" + Ddata[i].GetValue<string>("dataname") + "'");
                        try
                        {
                            dbContext.Execute(strSqlt.ToString(), null, null, 60 * 60);
                            // The in-memory order is set only after the database update succeeds,
                            // so the list and the table stay in step.
                            Ddata[i]["disporder"] = MaxDisporder + i + 1;
                            pdata.Add(Ddata[i]);
                        }
                        catch (Exception eEx)
                        {
                            // A failure stops the remaining updates, but updates already executed
                            // stay in effect. The rethrown exception keeps only the message.
                            throw new Exception(eEx.Message);
                        }
                    }
                }
            }
            return pdata;
        }

        /// <summary>
        /// 返回无关联的数据库
        /// </summary>
        /// <param name="DataBaseName"></param>
        /// <param name="DataZTInfo"></param>
        /// <returns></returns>
        public IHashObject ReturnNullAccount(string DataBaseName, string DataZTInfo)
        {
            // Resets a database's registry entry to a blank row and returns a matching placeholder
            // entry with order 0, for GetMaxDisporder to renumber.
            var strSql = new StringBuilder();
            var pHashObject = new HashObject();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                strSql.Append(" use [" + ConnectionUtils.GetFxMasterDBName.ToString() + "]");
                // Deletes every registry row for this database, then inserts a blank row with
                // aCode '', aName '' and DispOrder 0. Both statements run in one batch.
                strSql.Append(" delete " + DataZTInfo + " where dbname='" + DataBaseName + "'");
                strSql.Append(" insert into " + DataZTInfo + " (aCode, aName, DispOrder) values('','',0)");

                // Any error in the batch is swallowed, and the placeholder entry below is returned
                // either way.
                try { dbContext.Execute(strSql.ToString(), null, null, 60 * 60); } catch (Exception e) { var mssg = e.Message; }

                pHashObject["tname"] = DataZTInfo;
                pHashObject["dataname"] = DataBaseName;
                pHashObject["ztcode"] = "";
                pHashObject["ztname"] = "";
                pHashObject["display"] = "";
                pHashObject["actived"] = "";
                pHashObject["disporder"] = 0;
                // getEditon still opens the named database, even for a placeholder entry.
                pHashObject["version"] = getVersion(DataBaseName);
                pHashObject["editon"] = getEditon(DataBaseName);
            }
            return pHashObject;
        }

        /// <summary>
        /// 获取备份文件路径
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetBakFilePath()
        {
            string path1 = "";
            // Looks for <ProductTag>_Data.bak in a SysTools folder next to the application folder.
            // GetFullPath resolves the ".." segment.
            path1 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("..\\SysTools\\{0}_Data.bak", VersionInfo.ProductTag.ToString()));
            if (!File.Exists(path1))
            {
                // An empty string means there is no bundled backup for the current product tag.
                return "";
            }
            return Path.GetFullPath(path1);
        }

        [WebMethod]
        public string IsCorrectDatabase()
        {
            var dataZTInfo = "";

            // Returns null when the account-list table exists in FxMaster. Otherwise it returns
            // the product tag string, so any non-null result means the table is missing.
            if (ZTInfo() == null)
            {
                dataZTInfo = "";
            }
            else
            {
                dataZTInfo = "DataBase";
            }

            if (dataZTInfo != "")
            {
                return null;
            }
            else
            {
                return VersionInfo.ProductTag.ToString();
            }
        }
    }
}
