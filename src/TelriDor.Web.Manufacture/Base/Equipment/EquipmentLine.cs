/*
 * Builds the equipment list page. After base initialization it wraps the page params in a data
 * provider exposed as Equipments. It picks the title from isline and the stopped-records label
 * from Deleted. It then copies each equipment permission flag into Context so the view can show or
 * hide the matching actions.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Domain.Base.Equipment;

namespace TelriDor.Web.Manufacture.Base.Equipment
{
    public class EquipmentLine : EquipmentPage<EquipmentPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            var module = new Core.Domain.Base.Equipment.EquipmentDataProvider(this.pageParams, false);
            Context["Equipments"] = module;
            Context["title"] = (this.pageParams.isline) ? "设备线性表" : "设备信息查询";
            // The label text depends only on whether Deleted is 0; any other value selects the
            // second label.
            Context["ShowStopTitle"] = (this.pageParams.Deleted == 0) ? "显示停用资料" : "不显示停用资料";

            Context["isAdd"] = LimitSetting.LIMIT_EQUIPMENT_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_EQUIPMENT_BASE_MODIFY;
            Context["isClassify"] = LimitSetting.LIMIT_EQUIPMENT_BASE_ADDLOWERLIMIT;
            Context["isStop"] = LimitSetting.LIMIT_EQUIPMENT_BASE_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_EQUIPMENT_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_EQUIPMENT_BASE_PRINT;
            Context["isImport"] = LimitSetting.LIMIT_EQUIPMENT_BASE_IMPORT;
            Context["isExport"] = LimitSetting.LIMIT_EQUIPMENT_BASE_EXPORT;
            Context["ShowPath"] = this.pageParams.ShowPath;
        }

    }
}
