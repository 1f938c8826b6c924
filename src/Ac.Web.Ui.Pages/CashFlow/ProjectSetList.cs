/*
 * Lists cash-flow projects. Initialize publishes the user's five project-set permission flags to
 * the page. The Ajax methods forward directly to the project-set service, which is resolved from
 * the container on every call.
 */
using Ac.IBusiness.CashFlow;
using Ac.Model.Asset;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Web.Ui.Pages.CashFlow
{
    public class ProjectSetList : Page
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["Limit_Flow_Project_Set_Add"] = UserPermission.Limit_Flow_Project_Set_Add;
            Context["Limit_Flow_Project_Set_Update"] = UserPermission.Limit_Flow_Project_Set_Update;
            Context["Limit_Flow_Project_Set_Delete"] = UserPermission.Limit_Flow_Project_Set_Delete;
            Context["Limit_Flow_Project_Set_Print"] = UserPermission.Limit_Flow_Project_Set_Print;
            Context["Limit_Flow_Project_Set_Export"] = UserPermission.Limit_Flow_Project_Set_Export;

            // The query returns 1 when any project row with Sid 2 exists, so import is shown only
            // while that set is empty and the user may add.
            Context["showImport"] =
                DbManger.Ado.GetInt("select top 1 1 from Ac_Report_Cash_Project_Index where sid = 2") == 0 &&
                UserPermission.Limit_Flow_Project_Set_Add;
        }

        #region Ajax

        /// <summary>
        /// 单据是否有引用
        /// </summary>
        [WebMethod]
        public ObjResult<bool> UsingData()
        {
            // The service decides whether projects are referenced elsewhere; the page only returns
            // its result.
            return IocManager.Resolve<IProjectSetListService>().UsingData();
        }

        [WebMethod]
        public ObjResult<List<Ac_Report_Cash_Project_Index_Dto>> GetList()
        {
            return IocManager.Resolve<IProjectSetListService>().GetList();
        }

        [WebMethod]
        public ObjResult<bool> Delete(long id)
        {
            return IocManager.Resolve<IProjectSetListService>().Delete(id);
        }
        #endregion
    }
}
