/*
 * Drives the equipment list page. Initialize puts one permission flag per action into Context,
 * along with a list data provider built from the page parameters and a category tree rooted at the
 * requested parent id. TreeView rebuilds the tree from the fixed root 00000 for the client, and
 * Delete removes an equipment entry through the page's service.
 */
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Domain.Base.Equipment;
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.Base.Equipment
{
    public class EquipmentList : EquipmentPage<EquipmentPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["isAdd"] = LimitSetting.LIMIT_EQUIPMENT_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_EQUIPMENT_BASE_MODIFY;
            Context["isClassify"] = LimitSetting.LIMIT_EQUIPMENT_BASE_ADDLOWERLIMIT;
            Context["isStop"] = LimitSetting.LIMIT_EQUIPMENT_BASE_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_EQUIPMENT_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_EQUIPMENT_BASE_PRINT;
            Context["isImport"] = LimitSetting.LIMIT_EQUIPMENT_BASE_IMPORT;
            Context["isExport"] = LimitSetting.LIMIT_EQUIPMENT_BASE_EXPORT;

            //列表数据
            var dataSource = new EquipmentDataProvider(this.pageParams, false);
            Context["dataSourceA"] = dataSource;

            //tree
            Context["tre1"] = GetTree(pageParams.ParID);
        }


        [WebMethod]
        public object TreeView()
        {
            return Galbenia.Web.Script.UI.TreeView.GetNodeScriptData(GetTree("00000"));
        }

        public DbTreeDataSource GetTree(string parId)
        {
            var dtree = BaseUtils.GetTreeViewData(parId, "bas_Equipment", 0);
            // Rows are bound with fullname as the node text, typeid as the node id and parid as
            // the parent link.
            return new DbTreeDataSource(dtree, "fullname", "typeid", "parid", "root");
        }

        [WebMethod]
        public string Delete(string typeid)
        {
            try
            {
                this.Service.DeleteEquipment(typeid);
                // An empty string means success and an exception message means failure, so the
                // client must test the reply text rather than expect an error.
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
