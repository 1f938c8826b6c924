/*
 * Backs a popup for saving a voucher template. Initialize exposes the template-add permission as
 * Limit_Save, and CheckUserCode reports whether a template code is still free.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Models;


namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 生成凭证模板[弹窗]
    /// </summary>
    public class SaveVoucherPopup : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Limit_Save"] = UserPermission.Limit_VoucherTemplate_Add;
        }


        /// <summary>
        /// 检查编号是否已存在
        /// </summary>
        /// <param name="userCode"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> CheckUserCode(string userCode)
        {
            // The lookup covers every template row with no Sid filter. A code already in use
            // returns false with a message naming it; otherwise the result is true.
            if (DbManger.Queryable<Ac_Bas_Common_Voucher_Db>().Any(p => p.UserCode == userCode))
            {
                return new ObjResult<bool>(false) { message = $"编号【{userCode}】已存在" };
            }

            return new ObjResult<bool>(true);
        }
    }
}
