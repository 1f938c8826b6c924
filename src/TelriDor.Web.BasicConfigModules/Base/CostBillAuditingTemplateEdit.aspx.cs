/*
 * Prepares the login-only cost bill template edit page by seeding the page Context before render:
 * the charge-off type dropdown starts at index 1 and is visible, at most 10 rows are allowed, and
 * the template is marked as the standard one.
 */
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Dependency;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	/// 成本明细单抽单方式模板编辑
	/// </summary>
	[NeedLogin]
	public class CostBillAuditingTemplateEdit : Page
	{
        public override void Initialize()
        {
            base.Initialize();
            InitializeContext();
        }

        private void InitializeContext()
        {          
            Context["ddlChargeOffTypeIndex"] = 1;
            Context["ddlChargeOffTypeVisible"] = true;
            this.Context["MaxRowCount"] = 10;
            //表示当前模板是标准
            Context["isBase"] = true;
        }  
    }
}
