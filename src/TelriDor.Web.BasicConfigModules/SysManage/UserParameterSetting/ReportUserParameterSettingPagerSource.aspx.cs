/*
 * Defines two script pages, ReportUserParamSelector and ColumnExpression, whose Initialize only
 * runs the base page setup and adds nothing of its own.
 */
using System.Web;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserParameterSetting
{
    public class ReportUserParamSelector : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

    }

    public class ColumnExpression : Galbenia.Web.Script.Page
    {

        public override void Initialize()
        {
            base.Initialize();
        }
    }

}
