/*
 * Keeps one query-type setting per logged-in user and drop-down type in Ac_Sys_Config_DropDown.
 * GetDropDownInfo reads the saved QueryType, and DropDownChange upserts it.
 */
using System.Linq;
using Ac.Model.System.Config;
using SqlSugar;
using Galbenia.Web.Ajax;

namespace Ac.Web.Core.Selecter
{
    public class DropDownService : WebService
    {
        [Galbenia.Web.Ajax.WebMethod]
        public int GetDropDownInfo(Ac_Sys_Config_DropDown_Dto par)
        {
            // Rows are keyed by the current user's ID plus DropDownType, and only the QueryType
            // column of the first match is returned.
            return DbManger.Queryable<Ac_Sys_Config_DropDown_Db>().Where(it => it.Eid == LoginUserInfo.UserID && it.DropDownType == par.DropDownType).Select(it => it.QueryType).First();
        }

        [Galbenia.Web.Ajax.WebMethod]
        public void DropDownChange(Ac_Sys_Config_DropDown_Dto par)
        {
            var row = DbManger.Updateable<Ac_Sys_Config_DropDown_Db>((p) => new Ac_Sys_Config_DropDown_Db() { QueryType = par.QueryType }, (p) => p.Eid == LoginUserInfo.UserID && p.DropDownType == par.DropDownType);
            // A count of zero means no row exists yet for this user and type, so a new one is
            // built from the same key and value.
            if (row == 0)
            {
                var ent = new Ac_Sys_Config_DropDown_Db() { Eid = LoginUserInfo.UserID, DropDownType = par.DropDownType, QueryType = par.QueryType };
                DbManger.Insertable<Ac_Sys_Config_DropDown_Db>(ent);
            }
        }
    }
}
