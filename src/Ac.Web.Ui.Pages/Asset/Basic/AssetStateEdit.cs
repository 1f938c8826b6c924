/*
 * Edits one asset usage state record. Initialize loads the record for modify or copy-add, proposes
 * a next code, and puts the record, the save permission and a title into the page context. Save
 * validates through Check, then updates when Id is positive and inserts otherwise.
 */
using Ac.IBusiness;
using Ac.IBusiness.S3Service;
using Ac.Model.Asset;
using Ac.Model.Enum;
using Ac.Model.S3.Enum;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Linq;
using Tallenex.Model.Asset;

namespace Ac.Web.Ui.Pages.Asset.Basic
{
    public class AssetStateEdit : PageController<Ac_Bas_Asset_State_Dto>
    {
        public override void Initialize()
        {
            base.Initialize();
            //根据用例添加或修改Page.Context中的参数
            var assetState = new Ac_Bas_Asset_State_Dto();
            if (pageParams.OperationType == OperationType.Modify || pageParams.OperationType == OperationType.CopyAdd)
            {
                // Modify and copy-add both start from the stored record matching pageParams.Id;
                // new-add starts from an empty object.
                assetState = DbManger.Queryable<Ac_Bas_Asset_State_Db>().First(p => p.Id == pageParams.Id).Mapping<Ac_Bas_Asset_State_Dto>();
            }

            // For any operation other than modify, a supplied UserCode is passed through EndAddOne
            // to propose a new code; modify keeps the stored code.
            if (pageParams.OperationType != OperationType.Modify && !pageParams.UserCode.IsNullOrEmpty())
            {
                assetState.UserCode = pageParams.UserCode.EndAddOne();
            }
            Context["obj"] = assetState;

            // Starts false, so an operation type other than new-add, copy-add or modify leaves
            // saving disabled.
            var permission = false;
            if (pageParams.OperationType == OperationType.NewAdd || pageParams.OperationType == OperationType.CopyAdd)
            {
                permission = UserPermission.Limit_AssetState_Add;
            }
            else if (pageParams.OperationType == OperationType.Modify)
            {
                permission = UserPermission.Limit_AssetState_Update;
            }
            Context["Limit_Save"] = permission;

            // Indexed by the operation type's integer value: position 1 is the blank new-add
            // title, 2 copy-add, 3 modify, and 0 empty. A value outside 0 to 3 throws
            // IndexOutOfRangeException.
            Context["Title"] = new string[] { "", "空白新增", "复制新增", "修改" }[(int)pageParams.OperationType];
        }

        [WebMethod]
        public ObjResult<bool> Save(Ac_Bas_Asset_State_Dto par)
        {
            // Check returns an empty string when the record is valid; any message stops the save
            // and is returned as the error.
            var errResult = Check(par);
            if (!errResult.IsNullOrEmpty())
            {
                return ObjResult<bool>.Error(errResult);
            }
            var addOrUpdate = par.Mapping<Ac_Bas_Asset_State_Db>();
            if (addOrUpdate.Id > 0)
            {
                addOrUpdate.EditFill();
                DbManger.Updateable(addOrUpdate);
            }
            else
            {
                addOrUpdate.AddFill();
                DbManger.Insertable(addOrUpdate);
            }


            return new ObjResult<bool>(true);
        }

        private string Check(Ac_Bas_Asset_State_Dto par)
        {
            // When Id is positive the record itself is excluded, so re-saving an unchanged code
            // does not clash with itself; a new record is compared with every row.
            if (DbManger.Queryable<Ac_Bas_Asset_State_Db>().WhereIF(par.Id > 0, p => p.Id != par.Id).Any(p => p.UserCode == par.UserCode))
            {
                return "当前使用状态编号已存在，不能保存，请修改！";
            }
            // Names follow the same rule as codes, and the code check runs first, so only one
            // message is returned.
            if (DbManger.Queryable<Ac_Bas_Asset_State_Db>().WhereIF(par.Id > 0, p => p.Id != par.Id).Any(p => p.FullName == par.FullName))
            {
                return "当前使用状态名称已存在，不能保存，请修改！";
            }
            return string.Empty;
        }
    }
}
