/*
 * Edits the simple code records shared by custom items (pagetype 1) and settlement methods
 * (pagetype 2). Initialize loads the record for copy or modify, remembers its original UserCode,
 * and sets the title, captions and save permission by page type. Save checks the permission again
 * on the server from the DTO's Type and operationtype. It then makes sure the UserCode is unique
 * within that Type through CheckUesrCode, and inserts or updates.
 */
using System;
using Models;
using System.Linq;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

namespace Ac.Web.Ui.Pages.BasicSet
{
    [NeedLogin]
    public class BasSimpleEdit : PageController<BasSimpleEditParams>
	{
        public override void Initialize()
        {
            base.Initialize();

            var edit = new Ac_Bas_Simple_Dto();
            // Copy (2) and modify (3) start from the stored record looked up by id; blank add
            // keeps an empty DTO.
            if (pageParams.operationtype > 1)
            {
                edit = DbManger.Queryable<Ac_Bas_Simple_Db>().First(p=>p.Id==pageParams.id)
                    .Mapping<Ac_Bas_Simple_Dto>();
                // Keeping the loaded code lets CheckUesrCode skip the duplicate query when a
                // modify leaves the code unchanged.
                edit.OldUserCode = edit.UserCode;
            }
            edit.Type = pageParams.pagetype;
            edit.operationtype = pageParams.operationtype;
            Context["obj"] = edit;

            string title = string.Empty;
            string[] caption = new string[4];
            if (pageParams.pagetype == 1)
            {
                title = "自定义项目";
                caption[0] = "编号";
                caption[1] = "名称";
                caption[2] = "助记码";
                caption[3] = "备注";

                if (pageParams.operationtype == 1 || pageParams.operationtype == 2)
                {
                    Context["Limit_Save"] = UserPermission.Limit_CustomItem_Add;
                }
                else if (pageParams.operationtype == 3)
                {
                    Context["Limit_Save"] = UserPermission.Limit_CustomItem_Update;
                }
            }
            else if (pageParams.pagetype == 2)
            {
                title = "结算方式";
                caption[0] = "编号";
                caption[1] = "名称";
                caption[2] = "助记码";
                caption[3] = "备注";

                if (pageParams.operationtype == 1 || pageParams.operationtype == 2)
                {
                    Context["Limit_Save"] = UserPermission.Limit_SettlementMethod_Add;
                }
                else if (pageParams.operationtype == 3)
                {
                    Context["Limit_Save"] = UserPermission.Limit_SettlementMethod_Update;
                }
            }
            // Index 0 gives an empty suffix; values outside 0 to 3 throw IndexOutOfRangeException.
            Context["Title"] = title + " - " + new[] { "", "空白新增", "复制新增", "修改" }[edit.operationtype];
            Context["UserCodeCaption"] = caption[0];
            Context["FullNameCaption"] = caption[1];
            Context["PyCodeCaption"] = caption[2];
            Context["CommentCaption"] = caption[3];
        }

        [WebMethod]
        public ObjResult<bool> Save(Ac_Bas_Simple_Dto par)
        {
            bool isAdd = par.operationtype == 1 || par.operationtype == 2;
            // Any Type other than 1 or 2 yields no permission, so the save is refused.
            bool canSave = par.Type == 1 ? (isAdd ? UserPermission.Limit_CustomItem_Add : UserPermission.Limit_CustomItem_Update)
                : par.Type == 2 ? (isAdd ? UserPermission.Limit_SettlementMethod_Add : UserPermission.Limit_SettlementMethod_Update)
                : false;
            if (!canSave)
            {
                return new ObjResult<bool>(false)
                {
                    message = "没有权限!"
                };
            }
            if (CheckUesrCode(par))
            {
                par.Name = par.Name ?? string.Empty;
                par.Comment = par.Comment ?? string.Empty;
                var item = par.Mapping<Ac_Bas_Simple_Db>();

                // Copy is saved as a new record just like blank add; any other operationtype
                // updates the existing one.
                if (par.operationtype == 1 || par.operationtype == 2)
                {
                    item.AddFill();
                    DbManger.Insertable(item);
                }
                else
                {
                    DbManger.Updateable(item);
                }
            }
            else
            {
                return new ObjResult<bool>(false)
                {
                    message = string.Format("编号{0}已存在!", par.UserCode)
                };
            }
            return new ObjResult<bool>(true);
        }

        private bool CheckUesrCode(Ac_Bas_Simple_Dto par)
        {
            // A modify that keeps its original code passes without a query. Otherwise the code
            // must not exist among rows of the same Type: changing 01 to 02 succeeds only if no
            // row of that Type already uses 02.
            if (par.operationtype == 3 && par.OldUserCode == par.UserCode)
            {
                return true;
            }
            return !DbManger.Queryable<Ac_Bas_Simple_Db>().Any(p => p.Type == par.Type && p.UserCode == par.UserCode);
        }

    }
    [Serializable]
    public class BasSimpleEditParams 
    {
        /// <summary>
        /// 操作类型 1：空白新增，2：复制新增，3：修改
        /// </summary>
        public int operationtype { get; set; }
        /// <summary>
        /// 页面类型 1：自定义项目，2：结算方式
        /// </summary>
        public int pagetype { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public long id { get; set; }
    }
}
