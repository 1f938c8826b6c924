/*
 * Builds digit settings for DigitType values by reading each type's show type and rounding digits
 * from DigitConfigSetting, either for one case-insensitive name or for every enum name at once,
 * keyed by that name.
 */
using System;
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor;
using Galbenia.Web.Script.UI.Columns;
using Galbenia.Web.Script.UI.Configurations;

namespace TelriDor.Web.Config.ControlsEx
{
    public class FxNumberColumnDigitConfiguration : IFxNumberColumnDigitConfiguration, ISingletonDependency, INumberDigitConfiguration
    {
        public FxNumberColumnDigitConfigModel LoadDecimalDigit(string typeName)
        {
            FxNumberColumnDigitConfigModel numberDigitConfigModel = new FxNumberColumnDigitConfigModel();
            DigitType digitType;

            // Parsing ignores case, and an unrecognised name returns null rather than a default
            // model.
            if (!Enum.TryParse(typeName, true, out digitType))
            {
                return null;
            }

            // A show type of 1 turns on zero padding, and any other value leaves it off.
            numberDigitConfigModel.SupplyZero = DigitConfigSetting.GetShowType(digitType) == 1 ? true : false;
            numberDigitConfigModel.Digits = DigitConfigSetting.GetRountDigit(digitType);

            return numberDigitConfigModel;
        }

        /// <summary>
        /// The digits of every digit type by its name (the numeric columns' INumberDigitConfiguration)
        /// </summary>
        public IDictionary<string, NumberDigitEntity> TypeNameList()
        {
            var list = new Dictionary<string, NumberDigitEntity>();
            foreach (var typeName in Enum.GetNames(typeof(DigitType)))
            {
                // The name comes from Enum.GetNames, so parsing succeeds and model is never null
                // here.
                var model = LoadDecimalDigit(typeName);
                list.Add(typeName, new NumberDigitEntity { TypeName = typeName, Digits = model.Digits, SupplyZero = model.SupplyZero });
            }
            return list;
        }
    }
}
