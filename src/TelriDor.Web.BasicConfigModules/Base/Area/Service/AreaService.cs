/*
 * Reads area-related lookup data straight from SQL through the context DbHelper, for logged-in
 * operators: the code values of one code type, and the user-defined values of one area.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Base.Area.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.Area.Service
{
    [NeedLogin]
    public class AreaService : IAreaService
    {
        public DataTable GetCodeValue(int codeTypeID)
        {
            using (var db = Galbenia.Web.Script.DbHelper.GetContextDbHelper())
            {
                db.AddParameter("@codeTypeID", codeTypeID);
                // Only rows with Deleted 0 are returned, in ShowOrder order.
                return db.ExecuteSQL(@"select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue
                                        where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder");
            }
        }

        /// <summary>
        /// 获取浏览、打印所需的数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IHashObject GetCustomValueDto(int id)
        {
            using (var db = DbHelper.GetContextDbHelper())
            {
                db.AddParameter("@id", id);
                // Selects by arid, so id is the area's ARID; only the first matching row comes
                // back.
                return db.SelectFirstRow("select * from Bas_ARType_UserDefine where arid=@id");
            }
        }
        
    }

}
