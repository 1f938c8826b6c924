/*
 * Builds the edit form for an asset location record and saves it. Initialize picks the starting
 * model from the operation type: blank for a new record, or loaded from the database by
 * pageParams.Id for copy-add or modify. For any non-modify case a carried-over code is passed
 * through EndAddOne. It then publishes the model with the save permission and a title. Save runs
 * Check first and writes only when the returned message is empty; a positive Id means update,
 * otherwise insert.
 */
using Ac.IBusiness.Asset.Basic;
using Ac.Model.Asset;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using Tallenex.Model.Asset;

namespace Ac.Web.Ui.Pages.Asset.Basic
{
    /// <summary>
    /// 资产地点档案
    /// </summary>
    public class AssetAddressEdit : PageController<Ac_Bas_Asset_Address_Dto>
    {
        public override void Initialize()
        {
            base.Initialize();
            Ac_Bas_Asset_Address_Dto model = new Ac_Bas_Asset_Address_Dto();

            // 复制新增、修改
            if (pageParams.OperationType == Ac.Model.Enum.OperationType.CopyAdd
                || pageParams.OperationType == Ac.Model.Enum.OperationType.Modify)
            {
                model = DbManger.Queryable<Ac_Bas_Asset_Address_Db>().First(p => p.Id == pageParams.Id).Mapping<Ac_Bas_Asset_Address_Dto>();
            }

            // 如果不是修改用户编码 需要自动递增  复制新增时会把数据来源的编码带到pageParams.UserCode上
            if (pageParams.OperationType != Ac.Model.Enum.OperationType.Modify && !pageParams.UserCode.IsNullOrEmpty())
            {
                // On copy-add this replaces the code copied from the source row, so the new record
                // does not start with the same code as its source.
                model.UserCode = pageParams.UserCode.EndAddOne();
            }

            Context["obj"] = model;
            // limit stays false for any operation type not handled below, which leaves saving
            // disabled.
            bool limit = false;
            if (pageParams.OperationType == Ac.Model.Enum.OperationType.NewAdd
                 || pageParams.OperationType == Ac.Model.Enum.OperationType.CopyAdd)
            {
                limit = UserPermission.Limit_AssetAddress_Add;
            }
            else if (pageParams.OperationType == Ac.Model.Enum.OperationType.Modify)
            {
                limit = UserPermission.Limit_AssetAddress_Update;
            }

            Context["Limit_Save"] = limit;
            // The label is picked by using the enum's integer value as an index into this array,
            // so the order of the entries must match OperationType; a value above 3 would throw.
            Context["Title"] = new string[] { "", "空白新增", "复制新增", "修改" }[(int)pageParams.OperationType];
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> Save(Ac_Bas_Asset_Address_Dto par)
        {
            // Validation runs before mapping, so a duplicate code or name returns the message and
            // nothing is written.
            var msg = Check(par);
            if (!msg.IsNullOrEmpty())
            {
                return ObjResult<bool>.Error(msg);
            }

            var model = par.Mapping<Ac_Bas_Asset_Address_Db>();
            // A positive Id marks an existing row and is updated; zero or less is inserted, with
            // the matching fill call made before the write in each branch.
            if (model.Id > 0)
            {
                model.EditFill();
                DbManger.Updateable<Ac_Bas_Asset_Address_Db>(model);
            }
            else
            {
                model.AddFill();
                DbManger.Insertable<Ac_Bas_Asset_Address_Db>(model);
            }

            // Success is reported once Check passes; the values returned by Updateable or
            // Insertable are not inspected.
            return new ObjResult<bool>(true);
        }

        private string Check(Ac_Bas_Asset_Address_Dto par)
        {
            // When editing, the row being saved is excluded, so it may keep its own code: saving
            // Id 5 with code "01" fails only if some other row has "01". On insert (Id 0) every
            // row is compared.
            if (DbManger.Queryable<Ac_Bas_Asset_Address_Db>().
                WhereIF(par.Id > 0, p => p.Id != par.Id).
                Any(p => p.UserCode == par.UserCode))
            {
                return "当前存放地点编号已存在，不能保存，请修改！";
            }

            // The name is checked only after the code passes, so when both clash the code message
            // is the one returned.
            if (DbManger.Queryable<Ac_Bas_Asset_Address_Db>().
                WhereIF(par.Id > 0, p => p.Id != par.Id).
                Any(p => p.FullName == par.FullName))
            {
                return "当前存放地点名称已存在，不能保存，请修改！";
            }
            return string.Empty;
        }
    }
}
