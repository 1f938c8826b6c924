using System;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor;

namespace TelriDor.Web.Config.ControlsEx
{
    public class FxNumberColumnDigitConfiguration : IFxNumberColumnDigitConfiguration, ISingletonDependency
    {
        public FxNumberColumnDigitConfigModel LoadDecimalDigit(string typeName)
        {
            FxNumberColumnDigitConfigModel numberDigitConfigModel = new FxNumberColumnDigitConfigModel();
            DigitType digitType;

            // Case-insensitive parse; any name not matching a DigitType member, including null or
            // empty, yields null rather than a default model.
            if (!Enum.TryParse(typeName, true, out digitType))
            {
                return null;
            }

            // Only a show type of exactly 1 turns on zero padding; every other value leaves it
            // off.
            numberDigitConfigModel.SupplyZero = DigitConfigSetting.GetShowType(digitType) == 1 ? true : false;
            numberDigitConfigModel.Digits = DigitConfigSetting.GetRountDigit(digitType);

            return numberDigitConfigModel;
        }
    }
}
