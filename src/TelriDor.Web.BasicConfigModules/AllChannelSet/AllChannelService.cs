/*
 * Saves API channel settings and lists API usage types. EditOrAdd writes a channel row into the
 * Api_Info table of the database named by the dto, then replaces the matching row in FMD_ApiInfo,
 * all through one context created by CreateFxMaster and sent as a single batch. GetApiUsageList
 * reads id and full name pairs from Api_UseInfo through a context from Create. QuoteName escapes
 * the database name before it is placed inside square brackets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galbenia.Web.Ajax;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System.Linq;
using Galbenia.Web.Models;

namespace TelriDor.Web.BasicConfigModules.AllChannelSet
{
    /// <summary>
    /// Internal contract; AllChannelService is its public implementation.
    /// </summary>
    internal interface IAllChannelService
    {

        int EditOrAdd(AllChannelDto dto);

        List<ApiUsageDto> GetApiUsageList();
    }
    public class AllChannelService : IAllChannelService
    {

        /// <summary>
        /// 新增或编辑接口
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public int EditOrAdd(AllChannelDto dto)
        {
            // Both the Api_Info write and the FMD_ApiInfo refresh go through this one context; the
            // FMD_ApiInfo statements name dbo without a database prefix, so they run against the
            // database of this context's connection.
            using (var context = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                // Every dto field is bound as a parameter whichever branch runs, so values reach
                // SQL only as parameters; only the database name is spliced into the text.
                var parms = new SqlDbParameters();

                parms.Add("@optype", dto.OpType);
                parms.Add("@AppSecret", dto.AppSecret);
                parms.Add("@ServerPrivateKey", dto.ServerPrivateKey);
                parms.Add("@ServerPublicKey", dto.ServerPublicKey);
                parms.Add("@ClientPrivateKey", dto.ClientPrivateKey);
                parms.Add("@ClientPublicKey", dto.ClientPublicKey);
                parms.Add("@InterfaceAddress", dto.InterfaceAddress);
                parms.Add("@InterfaceTitle", dto.InterfaceTitle);
                parms.Add("@AesIV", dto.AesIV);
                parms.Add("@AesKey", dto.AesKey);
                parms.Add("@AppSecret", dto.AppSecret);
                parms.Add("@AppID", dto.AppID);
                parms.Add("@id", dto.ID);
                parms.Add("@DbName", dto.DbName);
                parms.Add("@ApiUseid", dto.ApiUseid);
                int iRes = 0;
                StringBuilder sbInsert = new StringBuilder();
                // Only the exact, case-sensitive string "add" inserts; any other OpType, including
                // null, takes the update branch.
                if (dto.OpType == "add")
                {
                    // Duplicate check: if Api_Info in the target database already has this AppID,
                    // nothing is written and -1 is returned.
                    string query = string.Format("SELECT count(1) FROM [{0}].dbo.Api_Info where AppID=@AppID", QuoteName(dto.DbName));
                    iRes = context.Query<int>(query, parms).FirstOrDefault();
                    if (iRes > 0)
                    {
                        return -1;
                    }
                    sbInsert.Append(string.Format(@"insert into [{0}].dbo.Api_Info(
                                            appid
                                            ,AppSecret
                                            ,ServerPrivateKey
                                            ,ServerPublicKey
                                            ,ClientPrivateKey
                                            ,ClientPublicKey
                                            ,InterfaceAddress
                                            ,InterfaceTitle
                                            ,AesKey
                                            ,AesIV
                                            ,ApiUseid)
                            values(@appid
                                            ,@AppSecret
                                            ,@ServerPrivateKey
                                            ,@ServerPublicKey
                                            ,@ClientPrivateKey
                                            ,@ClientPublicKey
                                            ,@InterfaceAddress
                                            ,@InterfaceTitle
                                            ,@AesKey
                                            ,@AesIV
                                            ,@ApiUseid)"
                               , QuoteName(dto.DbName)));
                }
                else
                {
                    // The update matches on id and leaves AppID, AesKey and AesIV unchanged in
                    // Api_Info, while the FMD_ApiInfo row below is rebuilt with the dto's values
                    // for all of them.
                    sbInsert.Append(string.Format(@"update [{0}].dbo.Api_Info set  
                                            AppSecret=@AppSecret
                                            ,ServerPrivateKey=@ServerPrivateKey
                                            ,ServerPublicKey=@ServerPublicKey
                                            ,ClientPrivateKey=@ClientPrivateKey
                                            ,ClientPublicKey=@ClientPublicKey
                                            ,InterfaceAddress=@InterfaceAddress
                                            ,InterfaceTitle=@InterfaceTitle 
                                            ,ApiUseid=@ApiUseid 
                                             where id = @id; ", QuoteName(dto.DbName)));
                }
                // Deleting by AppID before inserting keeps FMD_ApiInfo at one row per AppID after
                // either branch; saving an AppID already present removes its old row and inserts
                // the new one.
                sbInsert.AppendLine(" delete from dbo.FMD_ApiInfo where AppID=@AppID;");
                sbInsert.AppendLine(@"insert into dbo.FMD_ApiInfo(
                                            appid
                                            ,AppSecret
                                            ,DBName
                                            ,ServerPrivateKey
                                            ,ServerPublicKey
                                            ,ClientPrivateKey
                                            ,ClientPublicKey
                                            ,InterfaceAddress
                                            ,InterfaceTitle
                                            ,AesKey
                                            ,AesIV
                                            ,ApiUseid)
                            values(@appid
                                            ,@AppSecret
                                            ,@DBName
                                            ,@ServerPrivateKey
                                            ,@ServerPublicKey
                                            ,@ClientPrivateKey
                                            ,@ClientPublicKey
                                            ,@InterfaceAddress
                                            ,@InterfaceTitle
                                            ,@AesKey
                                            ,@AesIV
                                            ,@ApiUseid)");

                // The insert or update and the FMD_ApiInfo delete and insert are sent together as
                // one command text.
                iRes = context.Execute(sbInsert.ToString(), parms);
                // A zero result from Execute is reported as -2; any other value is returned as is,
                // so callers see -1 for a duplicate AppID, -2 when nothing was written, and
                // Execute's result otherwise.
                if (iRes == 0)
                {
                    return -2;
                }
                else
                {
                    return iRes;
                }
            }
        }

        /// <summary>
        /// Doubles each closing bracket so the name cannot end the [..] quoting early, e.g. "a]b"
        /// becomes "a]]b" and is written as [a]]b]; null stays null.
        /// </summary>
        private static string QuoteName(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// 用途说明
        /// </summary>
        /// <returns></returns>
        public List<ApiUsageDto> GetApiUsageList()
        {
            // Unlike EditOrAdd, this uses Create rather than CreateFxMaster.
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string sql = "SELECT id,fullname FROM Api_UseInfo where id !=3 ";//ID为3的是其他接口
                var re = context.Query<ApiUsageDto>(sql, null, null, true);
                return re.ToList();
            }
        }
    }
    /// <summary>
    /// Row shape for GetApiUsageList, filled from the id and fullname columns.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class ApiUsageDto
    {
        public int Id { get; set; }
        public string FullName { get; set; }
    }
}
