/*
 * Builds the data a department edit form starts from. GetEditData reads typeid, parid and typeid1
 * from the page parameters and loads one bas_DepartMent row, by typeid1 when that is set and by
 * typeid otherwise. It returns that row as a hash object, or an empty one, with typeid and parid
 * overwritten by the incoming values.
 */
using Galbenia.Web.Script;
using System;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using System.Linq;
using System.Web;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Pages;

using TelriDor.Web.BasicConfigModules.Base.Department.PageRefrences;

namespace TelriDor.Web.BasicConfigModules.Base.Department
{
    [Serializable]
    public class DeptPageHelper
    {
        /// <summary> 

        /// 获取编辑数据 
        /// </summary> 
        /// <param name="pageParams"></param> 
        /// <returns></returns> 
        public static IHashObject GetEditData(IHashObject pageParams)
        {
            string typeid = pageParams.GetValue<string>("typeid", "");//部门编号
            string parid = pageParams.GetValue<string>("parid", "");//父部门编号
            string typeId1 = pageParams.GetValue<string>("typeid1", "");//新增
            IHashObject ts = new HashObject();
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                  SqlDbParameters p = new SqlDbParameters();
                // A non-empty typeid1 means copying: that department's row is loaded, but typeid
                // is later set to the incoming value, so the result carries the copied fields
                // under the incoming typeid and not the source's.
                if (typeId1 != "")
                {
                    p.Add("@typeidCopy", typeId1);
                    ts = context.SelectFirstRow("select * from bas_DepartMent where typeid=@typeidCopy", p);
                }
                else
                {
                    p.Add("@typeid", typeid);
                    ts = context.SelectFirstRow("select * from bas_DepartMent where typeid=@typeid", p);
                    // Only the non-copy branch raises the deleted-department error, and only when
                    // a non-empty typeid finds no row; an empty typeid yields an empty object.
                    TelriDor.Web.BaseModules.Utils.ApplicationUtil.CheckError(typeid != "" && ts == null, "部门已被删除！");
                }

                if (ts == null)
                {
                    ts = new HashObject();
                }
                // These two assignments overwrite whatever the loaded row held.
                ts["typeid"] = typeid;
                ts["parid"] = parid;
            }

            return ts;
        }
    }
}
