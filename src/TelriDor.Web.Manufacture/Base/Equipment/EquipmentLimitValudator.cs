/*
 * Maps an equipment power limit to its configured permission flag. View, modify and add each
 * return their LimitSetting value, and any other limit value falls through to true.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.Manufacture.Base.Equipment
{
    public class EquipmentLimitValudator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // LimitEnum is cast directly, so it is expected to hold an EquipmentPowerLimit value.
            var flag = (EquipmentPowerLimit)data.LimitEnum;
            switch (flag)
            {
                case EquipmentPowerLimit.SeePage:
                    return LimitSetting.LIMIT_EQUIPMENT_BASE_VIEW;

                case EquipmentPowerLimit.Modify:
                    return LimitSetting.LIMIT_EQUIPMENT_BASE_MODIFY;

                case EquipmentPowerLimit.Add:
                    return LimitSetting.LIMIT_EQUIPMENT_BASE_ADD;
            }
            return true;
        }
    }
}
