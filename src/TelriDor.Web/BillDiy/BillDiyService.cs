/*
 * Supplies client pages with display data for base-data types and with user-defined fields.
 * GetBaseData drops duplicate requests, calls Web_CustomLoadDisplayField once per distinct item
 * inside one transaction, and returns each first row keyed by the item's trimmed, lower-cased
 * Type. GetUserDefine returns the rows of Web_GetUserDefine for one configuration module.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;


namespace TelriDor.Web.BillDiy
{
    public class BillDiyService :WebService
    {
        #region 动态加载基础资料
        [Serializable]
        public  class BaseData
        {
            public string Type { get; set; }
            public int TypeID { get; set; }
        }


        /// <summary>
        /// 动态加载基础类型
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        [WebMethod(ReadOnlySession = true)]
        public IHashObject GetBaseData(IList<BaseData> items)
        {
            IHashObject data = new HashObject();
            // Duplicates are matched on TypeID and Type, case-sensitively. For example,
            // [{Unit,1},{Unit,1},{unit,2}] leaves two items, and both map to the key "unit", so
            // the second result overwrites the first.
            var tmp = items.Distinct(new BaseDataCompare());
            // Distinct is lazy, so Count() runs the de-duplication once here and the foreach below
            // runs it again.
            if(tmp == null || tmp.Count()<=0)
            {
                return data;
            }

       

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                // All lookups share one transaction and commit together after the loop; an
                // exception in any lookup skips the commit.
                dbContext.BeginTransaction();

                foreach (var item in tmp)
                {
                    var res = (IHashObject)dbContext. SelectFirstRow("Web_CustomLoadDisplayField", new { @type = item.TypeID, @item = item.Type }, dbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // A null Type becomes an empty key instead of throwing.
                    data[item.Type.AsEmptyTrimIfNull().ToLower()] = res;
                }
                dbContext.Commit();
            }
            return (data);
        }

        internal class BaseDataCompare : IEqualityComparer<BaseData>
        {
            public bool Equals(BaseData x, BaseData y)
            {
                // String == compares ordinally, so "Unit" and "unit" count as different items.
                return (x.TypeID == y.TypeID)   &&   (x.Type == y.Type);
            }

            public int GetHashCode(BaseData obj)
            {
                // The hash combines the same two fields Equals compares, and a null Type hashes as
                // 0, so equal items always land in the same bucket.
                return obj.TypeID.GetHashCode() ^ (obj.Type == null ? 0 : obj.Type.GetHashCode());
            }
        }

        #endregion


        #region 用户自定义字段

        /// <summary>
        /// 获取用户自定义字段
        /// </summary>
        /// <returns></returns>

        [WebMethod]
        public object GetUserDefine(string configModuleID)
        {
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@ConfigModuleID", configModuleID);
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The module ID is the procedure's only input, and the selected rows are returned
                // as they are.
                return context.Select("Web_GetUserDefine", parm, commandType: CommandType.StoredProcedure);
            }
        }

        #endregion
    }
}
