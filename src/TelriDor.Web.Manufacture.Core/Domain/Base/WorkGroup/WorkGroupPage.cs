/*
 * Exposes work group operations as WebMethod endpoints on a paging controller. Each database
 * method resolves the context factory, opens its own IDbContext in a using block, runs one stored
 * procedure or SQL statement and disposes the context before returning, so no connection is shared
 * between calls. Only bulk deletion goes through IWorkGroupService, which is resolved once in the
 * constructor. Start and stop come in two forms: by type code prefix, touching rows with sonnum 0,
 * or by an explicit comma-separated id list.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup
{
    public class WorkGroupPage<T> : ParamsPagerController<T> where T : PageBaseParams
    {
        /// <summary>
        /// Public setter, so the service resolved in the constructor can be replaced afterwards.
        /// </summary>
        public IWorkGroupService Service { get; set; }
        public WorkGroupPage()
        {
            Service = Resolve<IWorkGroupService>();
        }

        /// <summary>
        /// 获取目录名
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters db = new SqlDbParameters();
                // The session employee id and flag 14 are sent with the type code to
                // Web_GetParentPath.
                db.Add("@operaterid", SessionManager.EID);
                db.Add("@typeid", typeid);
                db.Add("@flag", 14);
                IHashObjectList list = context.Select("Web_GetParentPath", db, null, null, CommandType.StoredProcedure);
                // A null result or an empty list gives null instead of throwing. Otherwise the
                // "path" value of the first row is returned.
                return list?.FirstOrDefault()?.GetValue<string>("path");
            }
        }

        /// <summary>
        /// 获取停用的所有工作组数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetAllStopData()
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns every column of every row with deleted=1, with no filter on session or
                // employee.
                string sql = "select * from bas_workgroup where deleted=1 ";
                return context.Select(sql);
            }
        }

        /// <summary>
        /// 删除多个分类
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [WebMethod]
        public List<HashObject> DeleleAllWorkGroup(HashObjectList list)
        {
            // The method name here is spelled differently from the service method it forwards to;
            // the result comes straight from the service.
            return Service.DeleteAllWorkGroup(list);
        }

        /// <summary>
        /// 启用停用工作组
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        [WebMethod]
        public int StartOrStopWorkGroup(string typeid, int status)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters db = new SqlDbParameters();
                // The trailing % makes LIKE match the code itself and every code that starts with
                // it. For example, typeid "0001" matches "0001" and "00010002".
                db.Add("@typeid", $"{typeid}%");
                db.Add("@status", status);
                // Of the prefix matches, only rows whose sonnum is 0 get the new Deleted value.
                string sql = $@"update Bas_WorkGroup set Deleted=@status where Typeid like @typeid and sonnum=0 ";
                return context.Execute(sql, db);
            }
        }


        /// <summary>
        /// 批量启用/停用工作组
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        [WebMethod]
        public int BatchStartStopWG(string ids, int status)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters db = new SqlDbParameters();
                db.Add("@ids", ids);
                db.Add("@status", status);
                // Rows are updated only where workgroupid equals column a of f_split applied to
                // @ids with a comma separator.
                string sql = $@"update wg set Deleted=@status from Bas_WorkGroup wg inner join f_split(@ids,',')f on wg.workgroupid=f.a ";
                return context.Execute(sql, db);
            }
        }

        /// <summary>
        /// 检测基本信息类别是否被使用
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string BaseInfoCategoryCheck(string typeid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters db = new SqlDbParameters();
                db.Add("@parid", typeid);
                db.Add("@type", "workgroup");
                try
                {
                    // The procedure reports a category in use by raising an error, so the result
                    // is carried by the exception rather than a return value.
                    context.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", db);
                    // An empty string tells the caller the check passed.
                    return "";//验证通过
                }
                catch (Exception ex)//捕获跳出来的异常
                {
                    // Any exception, including connection failures, is turned into its message
                    // text, so a non-empty result means the check failed for some reason.
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// 获得当前分类下，最大的编码
        /// </summary>
        /// <param name="partypeId"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // The database orders by UserCode. For text codes the comparison is character by
            // character, so "9" ranks above "10".
            string sql = $@"select top 1 UserCode from Bas_WorkGroup where ParId=@partypeId order by UserCode desc";
            SqlDbParameters db = new SqlDbParameters();
            db.Add("@partypeId", partypeId);
            string maxNo = "";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                maxNo = context.ExecuteScalar<string>(sql, db);
            }
            // No matching row gives null, which is turned into an empty string so callers never
            // receive null.
            if (maxNo != null)
            {
                return maxNo;
            }
            else
            {
                return "";
            }
        }
    }
}
