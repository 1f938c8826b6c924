namespace TelriDor.Web.FrameWorks.ParamIntercept
{
    /// <summary>
    /// A hook that takes an intercepted method's arguments before the method runs (the purchase bill's save hook implements it).
    /// </summary>
    public interface IInterceptionParamAssemble
    {
        void Invoke(object[] methodParams);
    }
}
