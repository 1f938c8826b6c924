/*
 * Edits the account assigned to a single voucher template line, after checking permission and the
 * chosen account.
 */
using Ac.Core;
using Ac.Model;
using Galbenia.Web.Script;
using System.Linq;
using Models;
using SqlSugar;


namespace Ac.Web.Ui.Pages.BasicSet
{
    public class VoucherTemplateItemEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Limit_Voucher_Template_Update"] = UserPermission.Limit_Voucher_Template_Update;     //凭证模板权限
            
        }



        /// <summary>
        /// 保存凭证模板行科目
        /// </summary>
        /// <param name="par">凭证模板行</param>
        /// <returns>保存结果</returns>
        [Galbenia.Web.Ajax.WebMethod]
        public ObjResult<bool> Save(Ac_Bas_Template_Voucher_Item_Dto par)
        {
            if (!UserPermission.Limit_Voucher_Template_Update)
            {
                return ObjResult<bool>.Error("没有凭证模板修改权限");
            }


            // The account must exist, have no children (SonNum 0) and not be stopped.
            var isExist=DbManger
                .Queryable<Ac_Bas_Account_Db>()
                .Any(p => p.Id == par.Aid && p.SonNum == 0&&p.IsStop==false);

            if (!isExist)
            {
                return ObjResult<bool>.Error("当前所选科目不存在或不是子类科目或已停用");
            }

            // Only the Aid column of the line matching par.Id is changed. The result is true
            // whatever the affected row count.
            DbManger
                .Updateable<Ac_Bas_Template_Voucher_Item_Db>()
                .SetColumns(p => p.Aid == par.Aid)
                .Where(p => p.Id == par.Id)
                .ExecuteCommand();


            return new ObjResult<bool>(true);
        }
    }
}
