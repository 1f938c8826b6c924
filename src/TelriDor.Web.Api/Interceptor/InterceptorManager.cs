/*
 * Keeps a thread-safe registry of interceptors keyed by type name and forwards each pipeline stage
 * (parsing, parsed, invoking, invoked) to every registered one. Registering a second instance of
 * the same class replaces the first, so at most one interceptor per class name is active.
 * Interceptors run in the dictionary's enumeration order, which is not tied to registration order.
 */
using System.Collections.Concurrent;
using System.Linq;
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Interceptor
{
    public class InterceptorManager : IInterceptorManager
    {

        protected readonly ConcurrentDictionary<string, IInterceptor> _interceptors;

        public InterceptorManager()
        {
            _interceptors = new ConcurrentDictionary<string, IInterceptor>();
        }
         
        public InterceptorManager(params IInterceptor[] interceptors) : this()
        {

            Register(interceptors);
        }

        public void Register(params IInterceptor[] interceptors)
        {

            // A null array is ignored.
            if (interceptors == null)
            {
                return;
            }

            foreach (var interceptor in interceptors)
            {
                
                  // Only the short type name is the key, so two classes with the same name in
                  // different namespaces overwrite each other.
                  var name = interceptor.GetType().Name;

                 _interceptors.AddOrUpdate(name, interceptor, (k, v) =>
                 {

                     return interceptor;
                 });
            }
        }

        public void OnParsing(ApiParameter apiParameter)
        {
           
            if (_interceptors == null)
            {
                return;
            }

            // The values are copied into a list before iterating. An exception from one
            // interceptor stops the remaining ones for this stage, since nothing catches it.
            _interceptors.Values.ToList()?.ForEach((item) =>
            {

                item.OnParsing(apiParameter);
            });


         
        }

        public void OnParsed(ApiParameter apiParameter)
        {

            if (_interceptors == null)
            {
                return;
            }

            _interceptors.Values.ToList()?.ForEach((item) =>
            {

                item.OnParsed(apiParameter);
            });

        }

        public void OnInvoking(ApiParameter apiParameter)
        {
            if (_interceptors == null)
            {
                return;
            }
            _interceptors.Values.ToList()?.ForEach((item) =>
            {

                item.OnInvoking(apiParameter);
            });
        }

        /// <summary>
        /// Unlike the other stages, this one hands each interceptor the result rather than the
        /// request parameters.
        /// </summary>
        public void OnInvoked(ApiResultInfo result)
        {

            if (_interceptors == null)
            {
                return;
            }

            _interceptors.Values.ToList()?.ForEach((item) =>
            {

                item.OnInvoked(result);
            });
           
        }
    }
}
