/*
 * Lists the databases that can be imported, and imports an existing business database as an
 * account set recorded in the master database's FMD_AccountList. ImportAccount is the entry point.
 * Unless IsSkip is set, it first reads the target database's own MasterDBName setting and answers
 * Ask if another master already recorded it. The chain then runs CheckCodeIsExits, IsFXDB,
 * InsertMasterDB and InsertFXDB in that order, and each step calls the next only on success and
 * passes one context along. The chain reports through a ResultInfo whose Code is Succeed, Ask or
 * Error. If the Sys_SysData update fails, the FMD_AccountList row just added is removed again.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Dto;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Service;
using TelriDor.Web.OpManage.AccountManagement.ImportAccount.Service;
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Logging;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.OpManage.AccountManagement.ImportAccount.Service
{
    public class ImportAccountService : ITransientDependency
    {
        /// <summary>
        /// Set by the constructor. Every method that opens its own context, except DataBases, opens
        /// it through this factory.
        /// </summary>
        protected IDbContextFactory dbContextFacotry
        {
            get;
        }
        public ImportAccountService(IDbContextFactory dbFacotry)
        {
            dbContextFacotry = dbFacotry;

        }
        /// <summary>
        /// 获取MasterDB下的SysData
        /// </summary>
        /// <returns></returns>
        public IHashObjectList DataBases()
        {
            IHashObjectList dataList = null;


            // Resolves the factory from the IoC container rather than using the injected one, and
            // opens the FxMaster database.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@zttablename", "Sys_SysData");
                p.Add("@masterdb", ConnectionUtils.GetFxMasterDBName.ToString());
                p.Add("@version", VersionInfo.GetVersion.ToString());
                p.Add("@productType", VersionInfo.ProductTag.ToString());
                p.Add("@mode", 1);
                // Calls GP_RWXZTSelect with the Sys_SysData table name, the master database name,
                // the version, the product tag and mode 1. The rows it returns are decided on the
                // server.
                dataList = db.Select("GP_RWXZTSelect", p, commandType: System.Data.CommandType.StoredProcedure);
            }
            try
            {
                HashObject ho = new HashObject();
                ho["name"] = "请选择引入的数据库";
                ho["dbid"] = "-1";
                // Puts a prompt entry with dbid -1 first, so the list opens on a prompt rather
                // than on a real database. A dbid of -1 means nothing has been chosen.
                dataList.Insert(0, ho);
                return dataList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取SqlServer服务器
        /// </summary>
        /// <returns></returns>
        public List<string> dbname()
        {
            List<string> servieList = new List<string>();
            using (IDbContext db = dbContextFacotry.Create())
            {
                try
                {
               
                    // Takes every database on the server from Master..SysDatabases and drops those
                    // already in FMD_AccountList, so only databases not yet imported are offered,
                    // sorted by name.
                    IHashObjectList numdt = db.Select("SELECT Name FROM Master..SysDatabases where name not in(select dbname from FMD_Accountlist)  ORDER BY Name ", commandType: System.Data.CommandType.Text);
                    for (int i = 0; i < numdt.Count; i++)
                    {
                        string numValue = numdt[i]["name"].ToString();
                        servieList.Add(numValue);
                    }
                    return servieList;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// 做账套引入
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ResultInfo ImportAccount(ImportAccountDto dto)
        {
            ResultInfo result = new ResultInfo();
            result.Msg = "成功";
            result.Code = "Succeed";
            // With IsSkip set, the Ask check below is bypassed and the import goes straight to the
            // duplicate check.
            if (dto.IsSkip)//如果跳过判断
            {
                return CheckCodeIsExits(dto.DbName, dto.ANum, dto.AName, ConnectionUtils.GetFxMasterDBName.ToString());
            }
            else//如果没跳过判断
            {
                //判断引入的账套是否已经引入重复
                using (var conn = dbContextFacotry.CreateFileConn(dto.DbName))
                {
                    try
                    {
                        // Connects to the database being imported and reads its own MasterDBName
                        // setting, which InsertFXDB writes on a successful import.
                        IHashObjectList numdt1 = conn.Select("select subvalue from [Sys_SysData] where subname='MasterDBName'", commandType: System.Data.CommandType.Text);
                        // Assumes the MasterDBName row exists. If it is missing, indexing [0]
                        // throws and the catch reports it as "Error".
                        string dbValue = numdt1[0]["subvalue"].ToString();
                        // An empty value means no master database has recorded this one yet, so
                        // the import goes on.
                        if (string.IsNullOrEmpty(dbValue))
                        {
                            return CheckCodeIsExits(dto.DbName, dto.ANum, dto.AName, ConnectionUtils.GetFxMasterDBName.ToString());
                        }
                        else
                        {
                            // A non-empty value names the master that already imported this
                            // database. Code Ask leaves the decision to the caller, and nothing
                            // has been written.
                            result.Msg = "要引入的业务库在主库“" + dbValue + "”中被引用过，请确认是否重新引用？";
                            result.Code = "Ask";
                        }
                    }
                    catch (Exception ex)
                    {
                        result.Code = "Error";
                        result.Msg = ex.Message;
                    }
                    // Reached only for the Ask and Error outcomes; the continuing path returns
                    // inside the try.
                    return result;
                }
            }
        }
        /// <summary>
        /// 验证编码或者名称是否重复 
        /// </summary>
        /// <returns></returns>
        public ResultInfo CheckCodeIsExits(string DbName, string ANum, string AName, string MasterDbName)
        {
            ResultInfo result = new ResultInfo();
            result.Msg = "成功";
            result.Code = "Succeed";
            using (var conn = dbContextFacotry.Create())
            {
                try
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@InNum", ANum);
                    p.Add("@InName", AName);
                    p.Add("@InDbName", DbName);
                    // Counts entries whose code, name or database name matches the input, so a
                    // clash on any one field blocks the import. Example: a new code and name with
                    // an existing DBName still gives a count of 1.
                    IHashObjectList numdt = conn.Select("select count(*) as count from FMD_AccountList where ACode= @InNum or AName = @InName or DBName = @InDbName", p, commandType: System.Data.CommandType.Text);
                    // The count is compared as text, so only exactly "0" continues.
                    string numValue = numdt[0]["count"].ToString();
                    if (numValue == "0")
                    {
                        // The same context goes on to IsFXDB and InsertMasterDB, so the later
                        // steps read and write through this master connection.
                        return IsFXDB(conn, DbName, ANum, AName, MasterDbName);
                    }
                    else
                    {
                        result.Msg = "输入的账套编号、账套名称和数据库，任意一个都不能与列表账套编号、账套名称和数据库重复！！";
                        result.Code = "Error";
                    }
                }
                catch (Exception ex)
                {
                    result.Code = "Error";
                    // Unlike the later steps, this catch hands the raw exception message back to
                    // the caller.
                    result.Msg = ex.Message;
                }
                return result;
            }
        }
        /// <summary>
        /// 验证是否是方象数据库
        /// </summary>
        public ResultInfo IsFXDB(IDbContext db, string DbName, string ANum, string AName, string MasterDbName)
        {
            ResultInfo result = new ResultInfo();
            result.Msg = "成功";
            result.Code = "Succeed";
            try
            {
                db.Open();
                //判断数据库是旧版业务库
                string SQL = "select count(*) as num from [" + (DbName ?? string.Empty).Replace("]", "]]") + "].sys.objects where name ='Sys_sysdata'";
                // The database name is bracketed with each ] doubled, so a]b becomes [a]]b] and
                // stays one identifier. The lookup reaches that database's sys.objects through the
                // master connection.
                IHashObjectList numdt1 = db.Select(SQL, commandType: System.Data.CommandType.Text);
                string numValue1 = numdt1[0]["num"].ToString();
                // Only a count of exactly 1 counts as a business database. A database name that
                // does not exist throws and lands in the catch.
                if (numValue1 == "1")
                {
                    result = InsertMasterDB(db, DbName, ANum, AName, MasterDbName);
                }
                else
                {
                    result.Msg = "引入账套失败！引用的数据库不存在业务库！！";
                    result.Code = "Error";
                }
            }
            catch (Exception ex)
            {
                // The exception text is only logged; the caller gets the generic failure message.
                Log.Error(ex.Message);
                result.Msg = "引入账套失败！";
                result.Code = "Error";
            }
            return result;
        }
        /// <summary>
        /// 插入主库
        /// </summary>
        public ResultInfo InsertMasterDB(IDbContext db, string DbName, string ANum, string AName, string MasterDbName)
        {
            ResultInfo result = new ResultInfo();
            result.Msg = "成功";
            result.Code = "Succeed";
            try
            {
                db.Open();
                // The new row goes at the end of the display order, one past the current maximum.
                // For example, a maximum of 4 gives 5, and an empty list gives 1. The row is
                // always inserted as active.
                string StrSql = @"DECLARE @order int
set @order = (SELECT ISNULL(MAX(DisplayOrder),0) FROM fmd_accountlist) +1;
insert into FMD_AccountList(DBName,ACode,AName,Actived,DisplayOrder,yuncid) values(@dbName,@Num,@Name,1,@order,@yuncid)";
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@dbName", DbName);
                p.Add("@Num", ANum);
                p.Add("@Name", AName);
                // @YunCID is always set to the same fixed value.
                p.Add("@YunCID", "rensatra999999999");
               
                // Execute returns the number of affected rows; only a successful insert goes on to
                // update the imported database.
                if (db.Execute(StrSql, p) > 0)
                {
                    result = InsertFXDB(db, DbName, ANum, AName, MasterDbName);
                    if (result.Code == "Error")
                    {
                        SqlDbParameters dp = new SqlDbParameters();
                        dp.Add("@dbName", DbName);
                        dp.Add("@Num", ANum);
                        dp.Add("@Name", AName);
                        // Removes the row just inserted by matching its database, code and name,
                        // so the list keeps no account whose Sys_SysData update failed.
                        db.Execute("delete from FMD_AccountList where DBName=@dbName and ACode=@Num and AName=@Name", dp);
                    }
                }
                else
                {
                    result.Msg = "引入账套失败！";
                    result.Code = "Error";
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                result.Msg = "引入账套失败！";
                result.Code = "Error";
            }
            // The tenant cache for this database is cleared whether or not the insert succeeded.
            WebConfigSettings.InvalidateTenantCache(DbName);
            return result;
        }

        /// <summary>
        /// 插入方象
        /// </summary>
        public ResultInfo InsertFXDB(IDbContext db, string DbName, string ANum, string AName, string MasterDbName)
        {
            ResultInfo result = new ResultInfo();
            result.Msg = "成功";
            result.Code = "Succeed";
            try
            {
                db.Open();
                // This sets the four named Sys_SysData rows in the imported database to the new
                // code, name, product tag and master database name. Rows that are not present are
                // left untouched.
                string StrSql1 = "UPDATE [" + (DbName ?? string.Empty).Replace("]", "]]") + "].dbo.Sys_SysData SET SubValue= CASE SubName WHEN 'ACode' THEN @Acode WHEN 'AName' THEN @AName WHEN 'ProductType'THEN @ProductTag WHEN 'MasterDBName' THEN @MasterDBName  END WHERE SubName IN ('ACode','AName','ProductType','MasterDBName')";
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@Acode", ANum);
                p.Add("@AName", AName);
                p.Add("@ProductTag", VersionInfo.ProductTag.ToString());
                p.Add("@MasterDBName", MasterDbName);
                // Runs under the context's current transaction. The number of changed rows is not
                // checked, so a Sys_SysData with none of the four names still counts as success.
                db.Execute(StrSql1, p, db.Transaction);
                result.Msg = "账套引入成功！";
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                result.Msg = "引入账套失败！";
                // An Error here makes InsertMasterDB delete the account row it just added.
                result.Code = "Error";
            }
            return result;
        }
    }
}
