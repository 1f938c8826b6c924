/*
 * Selector page for equipment. Initialize gives the grid a data provider built from the page
 * parameters, shows five page buttons, enables the header checkbox when IfMult is set and exposes
 * the add permission. GetMaxUsercode returns the highest UserCode under a parent.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Linq;

namespace TelriDor.Web.CommonModules.ReportSelectors.EquipmentSelector
{
    public class EquipmentSelector : ParamsPagerController<EquipmentSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["PagerDataSource"] = new EquipmentSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["ADD"] = LimitSetting.LIMIT_EQUIPMENT_BASE_ADD;
        }

        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            string sql = "select top 1 UserCode from bas_equipment where ParId=@partypeId order by UserCode desc";
            var parameters = new TelriDor.DbConnection.SqlDbParameters();
            parameters.Add("@partypeId", partypeId);
            string userCode = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                userCode = db.ExecuteScalar<string>(sql, parameters);
            }
            // The scalar is null when no equipment has this parent, and the caller then gets an
            // empty string.
            if (userCode != null)
            {
                return userCode;
            }
            return "";
        }
    }
}
