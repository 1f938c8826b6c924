/*
 * Creates an account set by restoring a SQL Server backup and registering it. doAddAccount checks
 * that the backup file and target folder exist, reads the backup's file list on the master
 * connection, restores it under DbName and inserts a row into fmd_accountlist. Only when that
 * insert reports affected rows does it open the new database and upsert its AName, ACode and
 * MasterDBName rows in Sys_SysData, plus ProdcutClassify if the classify procedure succeeds. Every
 * failure comes back as a ResultInfo with a Code and message rather than an exception.
 * ExistAccount separately reports whether any of the three new names is already used as a code or
 * name.
 */
using Castle.Core;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.OpManage.AccountManagement.AddAccount.Dto;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.OpManage.AccountManagement.AddAccount.Service
{
    /// <summary>
    /// Castle routes calls to this service's methods through ParameterValidationInterceptor.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class AddAccountService:ITransientDependency
    {
        //验证值是否应用需要NULL检查器
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Set by ExistAccount to the context it opens, which is disposed when that method's using
        /// block ends.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        public AddAccountService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 创建账套 写入数据到账套列表
        /// </summary>
        /// <param name="accountinfo"></param>
        /// <returns></returns>
        public ResultInfo doAddAccount(AddAccountDto accountinfo)
        {
            ResultInfo result = new ResultInfo();

            try
            {
                //检查bak文件是否存在
                if (!System.IO.File.Exists(accountinfo.BackupFile))
                {
                    result.Code = "FileNoExists";
                    result.Msg = "指定的文件不存在【备份文件】！";
                    return result;
                }
                //检查目录是否存在
                if (!System.IO.Directory.Exists(accountinfo.Path))
                {
                    result.Code = "PathNoExists";
                    result.Msg = "指定的路径不存在【存储路径】！";
                    return result;
                }

                // Holds the insert's affected-row count outside the using block, so the master
                // connection is released before the new database is opened.
                int i = 0;
                using (IDbContext db = DbContextFacotry.CreateFxMaster())  
                {
                    //读取bak文件里面的列表 查询数据库文件地址 
                    string bakQuery = "RESTORE FILELISTONLY FROM disk =@disk";

                    var sqlparas = new SqlDbParameters();
                    sqlparas.Add("@disk", accountinfo.BackupFile);  


                    // RESTORE FILELISTONLY returns one row per file stored in the backup; the rows
                    // are read into DataBaseInfo objects.
                    var lists = db.Query<DataBaseInfo>(bakQuery, sqlparas, db.Transaction).ToList();
                    // At least two files are required because the restore moves lists[0] and
                    // lists[1]; a backup listing one file or none stops here with RESTORE_ERROR.
                    if (lists.Count <= 1)
                    {    
                        result.Code = "RESTORE_ERROR";
                        result.Msg = "还原数据库过程中出现异常";  
                        return result;  
                    }

                    //还原数据库
                    string sql = @"restore database @dbname from disk = @disk with move @logicalname0 to @mdfpath, move
                                        @logicalname1 to @ldfpath,replace";

                    // The first listed file moves to Path\DbName.mdf and the second to
                    // Path\DbName.ldf, e.g. Path D:\Data and DbName Acc give D:\Data\Acc.mdf and
                    // D:\Data\Acc.ldf. REPLACE lets the restore overwrite an existing database of
                    // the same name.
                    var param = new SqlDbParameters();
                    param.Add("@dbname", accountinfo.DbName);
                    param.Add("@disk", accountinfo.BackupFile);
                    param.Add("@logicalname0", lists[0].LogicalName.ToString());
                    param.Add("@logicalname1", lists[1].LogicalName.ToString());
                    param.Add("@mdfpath", accountinfo.Path + "\\" + accountinfo.DbName + ".mdf");
                    param.Add("@ldfpath", accountinfo.Path + "\\" + accountinfo.DbName + ".ldf");

                    try
                    {
                        // Restore failures are logged, and their message is returned with Code
                        // ERROR before the account list is touched.
                        db.Execute(sql, param, db.Transaction, 10000);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e.Message);
                        result.Code = "ERROR";
                        result.Msg = e.Message;
                        return result;
                    }

                    //赋值账套
                    if (accountinfo.DbName == accountinfo.ACode || accountinfo.DbName == accountinfo.AName || accountinfo.ACode == accountinfo.AName)
                    {  
                        // This check runs after the restore, so on InfoRepeat the database
                        // restored above exists, but no account list row or Sys_SysData values are
                        // written.
                        result.Code = "InfoRepeat";
                        result.Msg = "数据库名称、账套编号、账套名称三者不能重复";
                        return result;
                    }

                    // The new row goes after all others: if the largest DisplayOrder is 5 it gets
                    // 6, and in an empty table ISNULL turns the missing maximum into 0, giving 1.
                    // The set is stored as actived and displayed.
                    var accountsql = @"
                                DECLARE @order int
                                set @order = (SELECT ISNULL(MAX(DisplayOrder),0) FROM fmd_accountlist) +1
                                insert into fmd_accountlist (dbname,acode,aname,actived,DisplayOrder,display,companyid) values(@dbname,@acode,@aname,@actived, @order,@display,@companyid)";  

                    var sqlparas0 = new SqlDbParameters();
                    sqlparas0.Add("@companyid", accountinfo.CompanyID);
                    sqlparas0.Add("@dbname", accountinfo.DbName);
                    sqlparas0.Add("@acode", accountinfo.ACode);
                    sqlparas0.Add("@aname", accountinfo.AName);
                    sqlparas0.Add("@actived", 1);  
                    sqlparas0.Add("@display", 1);
                    //CreateTime 数据库自动更新
                     i = db.Execute(accountsql, sqlparas0, db.Transaction);
                }


                // Sys_SysData is only written when the insert reported affected rows; either way,
                // the method returns SUCCESS if no exception has been thrown.
                if (i > 0)
                {
                    // Opens the newly restored database by its DbName. Each statement below
                    // updates the row with its SubName if one exists and otherwise inserts it with
                    // a fixed SubNo, so creating again on the same database leaves one row per
                    // key.
                    using (IDbContext hostDb = DbContextFacotry.CreateFileConn(accountinfo.DbName)) 
                    {
                        //写入账套信息
                        var sql = @"IF EXISTS(SELECT 1 FROM Sys_SysData where SubName='AName')
                                                                UPDATE  Sys_SysData SET SubValue =@aname where SubName = 'AName'
                                                           ELSE
                                                                INSERT INTO Sys_SysData(SubNo, SubName, SubValue, SubComment) VALUES(1001, 'AName', @aname, '')
                                                            ";

                        var sqlparas1 = new SqlDbParameters();
                        sqlparas1.Add("@acode", accountinfo.ACode);
                        sqlparas1.Add("@aname", accountinfo.AName);
                        hostDb.Execute(sql, sqlparas1);

                        var acodeSql = @"IF EXISTS(SELECT 1 FROM Sys_SysData where SubName='ACode')
                                                                UPDATE  Sys_SysData SET SubValue =@acode where SubName = 'ACode'
                                                            ELSE
                                                                INSERT INTO Sys_SysData(SubNo, SubName, SubValue, SubComment) VALUES(1000, 'ACode', @acode, '')
                                                          ";
                        var sqlparas2 = new SqlDbParameters();
                        sqlparas2.Add("@acode", accountinfo.ACode);
                        sqlparas2.Add("@aname", accountinfo.AName);
                        hostDb.Execute(acodeSql, sqlparas2);


                        var sysDataSql = @"IF EXISTS(SELECT 1 FROM Sys_SysData where SubName='MasterDBName')
                                                                UPDATE  Sys_SysData SET SubValue =@MasterDBName where SubName = 'MasterDBName'
                                                            ELSE
                                                                INSERT INTO Sys_SysData(SubNo, SubName, SubValue, SubComment) VALUES(1018, 'MasterDBName', @MasterDBName, '')
                                                          ";

                        var sqlparas4 = new SqlDbParameters();
                        sqlparas4.Add("@MasterDBName", ConnectionUtils.GetFxMasterDBName.ToString());
                        hostDb.Execute(sysDataSql, sqlparas4);


                        // ProdcutClassify is recorded only after the Gp_AccountProductClassify
                        // procedure runs without error for this value.
                        if (CheckProductClassify(hostDb, accountinfo.ProdcutClassify))
                        {
                            var classifyValue = @"IF EXISTS(SELECT 1 FROM Sys_SysData where SubName='ProdcutClassify')
                                                                UPDATE  Sys_SysData SET SubValue =@ProductClassify where SubName = 'ProdcutClassify'
                                                            ELSE
                                                                INSERT INTO Sys_SysData(SubNo, SubName, SubValue, SubComment) VALUES(1024, 'ProdcutClassify', @ProductClassify, '')";

                            var sqlparas5 = new SqlDbParameters();
                            sqlparas5.Add("@ProductClassify", accountinfo.ProdcutClassify);
                            hostDb.Execute(classifyValue, sqlparas5);
                        }

                    }
                }
                result.Code = "SUCCESS";
                result.Msg = "";
                return result;

            }
            catch (Exception ex)
            {
                // Anything thrown outside the inner restore catch, including a non-numeric
                // ProdcutClassify, is logged and returned as ERROR with the message and log ID.
                string logId = IocInstance.Log.Error(ex);
                result.Code = "ERROR";
                result.Msg = string.Format("{0},异常ID:{1}", ex.Message, logId);
                return result;
            }
        }


        /// <summary>
        /// 账套转型后或还原后 账套类型置位  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="productClassify"></param>
        private bool CheckProductClassify(IDbContext db,string productClassify)
        {
            // Convert.ToInt32 turns null into 0 and throws on non-numeric text; that exception is
            // outside the try below and reaches the caller.
            int classify = Convert.ToInt32(productClassify);

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@productClassify", classify);

            try
            {
                // Runs on the given context's transaction; any exception from the procedure is
                // logged and turned into false instead of being rethrown.
                db.Execute("Gp_AccountProductClassify", param, db.Transaction, commandType: CommandType.StoredProcedure);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, ex.Message, ex);
                return false;
            }


        }


        /// <summary>
        /// 是否存在账套 
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool ExistAccount(AddAccountDto data)
        {  
            using (var db = this.IDbContext = this.DbContextFacotry.Create())
            {
                // Each of the three new values is compared against both the acode and aname
                // columns, so an ACode of X1 matches an existing row whose aname is X1. The first
                // matching row makes the result true; no match makes it false.
                var sql =  @"select top 1 * from FMD_AccountList where (acode=@acode or acode=@aname or acode=@dbname)
                                    or(aname=@acode or aname= @aname or aname=@dbname)";

                var param = new SqlDbParameters();
                param.Add("@acode", data.ACode);
                param.Add("@aname", data.AName);
                param.Add("@dbname", data.DbName);

                if (this.IDbContext.SelectFirstRow(sql, param, this.IDbContext.Transaction) != null)
                {
                    return true;
                }
                else
                {
                    return false; 
                }
            }
        }



    }
}
