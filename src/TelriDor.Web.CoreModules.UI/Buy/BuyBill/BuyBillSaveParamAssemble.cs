using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.ParamIntercept;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyBill
{
    public class BuyBillSaveParamAssemble : IInterceptionParamAssemble, ITransientDependency
    {
        /// <summary>
        /// Reads the first intercepted argument; the empty catch means a null or empty argument
        /// array raises nothing to the caller.
        /// </summary>
        public void Invoke(object[] methodParams)
        {
            try
            {
                object firstParam = methodParams[0];
            }
            catch
            { }
        }
    }
}
