/*
 * Declares two callback contracts: one receives a target object, a reflected method and an
 * argument array, and the other receives the same plus a result object.
 */
using NPOI.SS.UserModel;
using Newtonsoft.Json;

namespace Galbenia.Web.Script {
    public interface IMethodIntercept {
        void MethodIntercept(object target, System.Reflection.MethodInfo methodInfo, object[] methodParams);
    }
    public interface IMethodResultIntercept
    {
        void MethodResultIntercept(object target, System.Reflection.MethodInfo methodInfo, object[] methodParams, object result);
    }
}
