/*
 * Reads department lookup data through a context DbHelper; each method adds its parameter before
 * the SQL call and disposes the helper afterwards.
 */
using TelriDor.Web.BasicConfigModules.Base.Department.PagerRefrences;
using Galbenia.Web.Script;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Base.Department.Services
{
	public class DepartmentService : IDepartmentService
	{
        #region 自定义值域
        /// <summary>
        /// Returns only the non-deleted code values of one code type, ordered by ShowOrder.
        /// </summary>
        public DataTable GetCodeValue(int codeTypeID)
        {
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                dbHelper.AddParameter("@codeTypeID", codeTypeID);
                return dbHelper.ExecuteSQL("select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder");
            }
        }
        #endregion

        #region 自定义属性数据
        /// <summary>
        /// Returns the first user-defined row whose Did matches the given integer id.
        /// </summary>
        public IHashObject GetCustomValueDto(int id)
        {
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                dbHelper.AddParameter("@id", id);
                return dbHelper.SelectFirstRow("select * from Bas_DType_UserDefine where Did=@id");
            }
        }
        #endregion
    }
}
