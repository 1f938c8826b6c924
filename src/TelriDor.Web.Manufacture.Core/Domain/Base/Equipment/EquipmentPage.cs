/*
 * Serves AJAX web methods for maintaining equipment and its category tree, as a generic page
 * controller over any PageBaseParams type. The constructor resolves IEquipmentService, which only
 * the bulk delete uses. Every other method creates its own database context from IDbContextFactory
 * and disposes it before returning. Work runs either as stored procedures or as inline SQL against
 * Bas_Equipment, and results go back as strings, integers or row lists. Two methods turn an error
 * or an empty result into a string: the category check returns an exception message, and the
 * max-code lookup returns an empty string.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.Equipment
{
    /// <summary>
    /// 页面基类
    /// </summary>
    public class EquipmentPage<T> : ParamsPagerController<T> where T : PageBaseParams
    {
        /// <summary>
        /// Resolved once per page instance in the constructor; DeleleAllEquipment delegates to it.
        /// </summary>
        public IEquipmentService Service { get; set; }
        /// <summary>
        /// 初始化
        /// </summary>
        public EquipmentPage()
        {
            this.Service = this.Resolve<IEquipmentService>();
        }


        #region 设备分类上移下移

        /// <summary>
        /// 获得设备分类路径
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParam = new SqlDbParameters();
                dbParam.Add("@operaterid", SessionManager.EID);
                dbParam.Add("@typeid", typeid);
                dbParam.Add("@flag", 15);

                // The null-conditional operators make the method return null, instead of throwing,
                // when Select returns null or no rows. Otherwise it returns the path column of the
                // first row.
                var path = db.Select("Web_GetParentPath", dbParam, null, null, CommandType.StoredProcedure)?.FirstOrDefault()?.GetValue<String>("path");
                return path;
            }
        }



        #endregion
        #region  外部入口
        [WebMethod]
        public IHashObjectList GetAllStopData()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns every equipment row with deleted=1, with no filtering by user or
                // category.
                string str = "select * from bas_Equipment where deleted=1 ";
                return db.Select(str);
            }
        }
        [WebMethod]
        public List<HashObject> DeleleAllEquipment(HashObjectList list)
        {
            // Passes the list straight to the service and returns its result unchanged.
            return Service.DeleteAllEquipment(list);
        }
        #endregion
        #region  设备分类拆分
        /// <summary>
        /// 设备启用或者停用
        /// </summary>
        /// <param name="typeid">设备分类typeid</param>
        /// <param name="status">状态0启用，1停用</param>
        /// <returns></returns>
        [WebMethod]
        public int StartOrStopEquipment(string typeid,int status)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbparam = new SqlDbParameters();
                // Appending % makes LIKE match the given typeid and every typeid that begins with
                // it, so one call can update many rows. For example, '0001' matches both '0001'
                // and '000105'. Only rows that also have sonnum=0 are updated.
                dbparam.Add("@typeid",typeid+"%");
                dbparam.Add("@status",status);
                string sqlstr = @"update Bas_Equipment set Deleted=@status where Typeid like @typeid and sonnum=0 " ;
                return db.Execute(sqlstr, dbparam);
            }
        }
        /// <summary>
        /// 批量启用停用设备
        /// </summary>
        [WebMethod]
        public int BatchStartStopEquip(string ids, int status)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@ids", ids);
                dbParams.Add("@status", status);
                // ids is a comma-separated list of equipment ids, which f_split breaks into rows
                // with column a. The join updates only equipment whose id appears in that list, so
                // '3,7' updates equipment 3 and 7.
                string sqlstr = @"update eq set Deleted=@status from Bas_Equipment eq  inner join f_split(@ids,',')f on eq.equipmentid=f.a ";
                return db.Execute(sqlstr, dbParams);

            }
        }

        #endregion
        #region  基础资料分类检查
        /// <summary>
        /// 基础资料分类检查
        /// </summary>
        /// <param name="typeid">当前分类typeid</param>
        /// <returns></returns>
        [WebMethod]
        public string BaseInfoCategoryCheck(string typeid) {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParam = new SqlDbParameters();
                dbParam.Add("@parid",typeid);
                dbParam.Add("@type", "Bas_Equipment");            //指定检查的基础资料分类类型
                try
                {
                    // An empty string signals that the procedure finished without error. Any
                    // exception is caught and its message text is returned instead of being
                    // thrown.
                    db.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", dbParam);
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }
        #endregion

        #region  获得同级最大编码
        [WebMethod]
        public string GetMaxUsercode(string partypeId) {
            // Picks the highest UserCode among rows with this ParId, and the ordering compares
            // UserCode as text.
            string sqlstr = @"select top 1 UserCode from Bas_Equipment where ParId=@partypeId order by UserCode desc";
            SqlDbParameters dbparam = new SqlDbParameters();
            dbparam.Add("@partypeId",partypeId);
            string usercode ="";
            using (IDbContext db=IocInstance.Resolve<IDbContextFactory>().Create()) {
                usercode = db.ExecuteScalar<string>(sqlstr, dbparam);
            }
            // A null result, as when no row has this ParId, is returned to the caller as an empty
            // string.
            if (usercode != null) {
                return usercode;
            }
            else return "";
        }
        #endregion
    }
}
