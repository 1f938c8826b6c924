/*
 * Hooks that run around controller method calls. Before a call, a target that is an
 * IPageController is checked through its LimitManager, and a refusal throws a PromptException. If
 * the call is allowed, every APIParamInterceptionAttribute on the method receives the parameter
 * array. After a call, the method, its parameters and its result go to
 * OperationLogBaseHandler.RecordLog. Both exception hooks do no work.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.BusinessLog;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using System.Threading.Tasks;

namespace TelriDor.Web.Core.GalbeniaImplementaction
{
    public class ControllerMethodIntercept : IMethodIntercept, IMethodResultIntercept
    {
        private Galbenia.Dependency.IocManager iocManager;
        public ControllerMethodIntercept(IocManager ioc)
        {
            iocManager = ioc;
        }
        public void MethodIntercept(Object target, System.Reflection.MethodInfo methodInfo, Object[] methodParams)
        {

            // Targets that are not page controllers skip both the limit check and the parameter
            // attributes.
            if (target is IPageController controller)
            {
                // A NonAuthority result here means the method is refused, so the call is stopped
                // before any parameter interceptor runs.
                if (controller.LimitManager.InvokeMethod(target as IPageController, methodInfo, methodParams) == LimitValidatorStatus.NonAuthority)
                {
                    throw new PromptException("操作失败，您没有继续操作的权限");
                }

                // Every attribute gets the same params array, so a change one Execute makes to it
                // is seen by the attributes that run after it.
                var attrList = methodInfo.GetCustomAttributes<APIParamInterceptionAttribute>();
                if (attrList != null && attrList.Count() > 0)
                {
                    foreach (var item in attrList)
                    {
                        item.Execute(methodParams);
                    }
                }
            }
        }
        /// <summary>
        /// Runs for any target, page controller or not, so logging does not depend on the limit
        /// check above.
        /// </summary>
        public void MethodResultIntercept(Object target, System.Reflection.MethodInfo methodInfo, Object[] methodParams, Object result)
        {
            OperationLogBaseHandler.RecordLog(methodInfo, methodParams, result);
        }
        public void ExceptionInvoke(Object target, System.Reflection.MethodInfo methodInfo, Object[] methodParams, Exception e)
        {
        }


        /// <summary>
        /// Returns a task that finishes without doing anything, so a caller awaiting it continues
        /// at once.
        /// </summary>
        public Task ExceptionIntercept(Object target, System.Reflection.MethodInfo methodInfo, Object[] methodParams, Exception e)
        {
            return Task.Run(() =>
            {
            });
        }
    }
}
