/*
 * Exposes web methods for the procedure screens: looking up a category path, listing rows with
 * deleted=1, batch or per-folder status changes, a folder check, and finding the highest code
 * under a parent. Batch delete goes through the injected IProcedureService. The other methods each
 * open and dispose their own database context per call.
 */
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.Manufacture.Core.Domain.Base.Procedure;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.Procedure
{
    public class ProcedurePage<T> : ParamsPagerController<T> where T : PageBaseParams
    {

        public IProcedureService Service { get; set; }
        public ProcedurePage()
        {
            // The service is resolved once when the controller is built, and DeleleAllProcedure
            // uses it.
            Service = Resolve<IProcedureService>();
        }




        [WebMethod]
        public string GetCategoryPath(string typeid)
        {

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@operaterid", SessionManager.EID);
                p.Add("@typeid", typeid);
                p.Add("@flag", 16);
                // The flag value 16 and the session's EID are passed to Web_GetParentPath. The
                // null-conditional chain returns null instead of throwing when the procedure
                // yields no row.
                return db.Select("Web_GetParentPath", p, null, null, CommandType.StoredProcedure)?.FirstOrDefault()?.GetValue<string>("path");
            }
        }


        [WebMethod]
        public IHashObjectList GetAllStopData()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                // Returns every column of every procedure row whose Deleted value is 1, with no
                // paging.
                string sql = @"select * from bas_Procedure where deleted=1 ";
                return db.Select(sql);
            }
        }
        [WebMethod]
        public List<HashObject> DeleleAllProcedure(HashObjectList list)
        {
            return Service.DeleteAllProcedure(list);
        }

        [WebMethod]
        public int BatchStopStartPrd(string ids, int status)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ids", ids);
                parameters.Add("@status", status);
                // ids is a comma-separated list that f_split turns into rows. Its column a is
                // joined to ProcedureID, so IDs that match no procedure are ignored. For example,
                // ids="3,7" with status 1 sets Deleted=1 on procedures 3 and 7.
                string sql = @"update p set Deleted=@status from Bas_Procedure p inner join f_split(@ids,',')f on p.ProcedureID=f.a ";
                return db.Execute(sql, parameters);
            }
        }

        [WebMethod]
        public int StartOrStopProcedure(string typeid,int status)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                // Appending % makes this a prefix match, so every procedure under the typeid
                // folder is affected. sonnum=0 limits the change to rows with no children, so
                // folders keep their own status.
                p.Add("@typeid", typeid + '%');
                p.Add("@status", status);
                string update = "update Bas_Procedure set Deleted=@status where Typeid like @typeid and sonnum=0 ";
                return db.Execute(update, p);
            }
        }

        /// <summary>
        /// 基础信息中左边文件夹的检查
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string BaseInfoCategoryCheck(string typeid)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@parid", typeid);
                p.Add("@type", "Bas_Procedure");
                try
                {
                    // The check signals a failure by throwing. The exception message is returned
                    // to the caller as text, and an empty string means the check passed.
                    db.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", p);
                    return "";
                }
                    catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        [WebMethod]
        /// <summary>
        ///  获取最大的编號
        /// </summary>
        /// <param name="partypeId"></param>
        /// <returns></returns>
        public string GetMaxUsercode(string partypeId)
        {
            // Takes the top UserCode among direct children of partypeId in descending column
            // order. A parent with no children gives null, which becomes an empty string below.
            string str = "select top 1 UserCode from Bas_Procedure where ParId=@partypeId order by UserCode desc";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@partypeId", partypeId);
            string usercode = "";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                usercode = db.ExecuteScalar<string>(str, parameters);
            }
            return (usercode != null ? usercode : "");
        }


    }

}
