/*
 * Loads one warehouse row from Bas_SType for the edit form. When typeid1 is given, that row is
 * read as a source to copy from. Otherwise the row for typeid is read, and a non-empty typeid with
 * no matching row raises an error. In both cases typeid and parid from the request overwrite the
 * loaded values before the object is returned.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.Stype.DataSources;
using TelriDor.Web.FrameWorks;
using System;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Base.Stype
{
    /// <summary>
    /// 仓库编辑UI
    /// </summary>
    [Serializable]
    public class StockPageHelper
    {
        /// <summary>
        /// 获取仓库信息
        /// </summary>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        public static IHashObject GetEditData(IHashObject pageParams)
        {
            var typeid = pageParams.GetValue<string>("typeid", "");
            var parid = pageParams.GetValue<string>("parid", "");
            var typeid1 = pageParams.GetValue<string>("typeid1", "");

            IHashObject entity = new HashObject();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var paras = new SqlDbParameters();
                // Example: with typeid1 = "A" and typeid = "", the result carries row A's other
                // fields, but its typeid is set to the empty request value.
                if (typeid1 != "")
                {
                    paras.Add("@typeidCopy", typeid1);
                    entity = dbContext.SelectFirstRow("select * from Bas_SType where typeid=@typeidCopy", paras);
                }
                else
                {
                    paras.Add("@typeid", typeid);
                    entity = dbContext.SelectFirstRow("select * from Bas_SType where typeid=@typeid", paras);
                    ApplicationUtil.CheckError(typeid != "" && entity == null, "仓库已被删除！");
                }
                // A missing copy source, or an empty typeid with no row, yields an empty object
                // rather than null.
                if (entity == null) entity = new HashObject();

                entity["typeid"] = typeid;
                entity["parid"] = parid;
                return entity;
            }
        }
    }
}
