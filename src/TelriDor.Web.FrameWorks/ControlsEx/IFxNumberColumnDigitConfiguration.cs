/*
 * Contract that looks up an FxNumberColumnDigitConfigModel for a given type-name string.
 */
namespace TelriDor.Web.FrameWorks.ControlsEx {
    public interface IFxNumberColumnDigitConfiguration {
        FxNumberColumnDigitConfigModel LoadDecimalDigit(string typeName);
    }
}
