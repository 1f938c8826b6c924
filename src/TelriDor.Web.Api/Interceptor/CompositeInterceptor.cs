/*
 * Fans each pipeline hook out to a list of interceptors. They are called in list order with the
 * same parameter or result object, so later interceptors see changes made by earlier ones. The
 * list can be changed after construction through AddInterceptor and RemoveInterceptor.
 */
using TelriDor.Web.Api.Dto;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Api.Interceptor
{
    public class CompositeInterceptor : IInterceptor
    {
        private List<IInterceptor> _interceptors;

        /// <summary>
        /// The given list is kept by reference, so items the caller adds to it later also take part
        /// in the hooks.
        /// </summary>
        public CompositeInterceptor(List<IInterceptor> interceptors)
        {
            if (interceptors == null)
            {
                throw new ArgumentNullException("interceptors");
            }
            _interceptors = interceptors;
        }

        public CompositeInterceptor()
        {
            _interceptors = new List<IInterceptor>();
        }

        public void OnParsing(ApiParameter apiParameter)
        {
            if (_interceptors != null)
            {
                _interceptors.ForEach(item => item.OnParsing(apiParameter));
            }
        }

        public void OnParsed(ApiParameter apiParameter)
        {
            if (_interceptors != null)
            {
                _interceptors.ForEach(item => item.OnParsed(apiParameter));
            }
        }

        public void OnInvoking(ApiParameter apiParameter)
        {
            if (_interceptors != null)
            {
                _interceptors.ForEach(item => item.OnInvoking(apiParameter));
            }
        }

        public void OnInvoked(ApiResultInfo executeResule)
        {
            if (_interceptors != null)
            {
                _interceptors.ForEach(item => item.OnInvoked(executeResule));
            }
        }

        public void AddInterceptor(IInterceptor interceptor)
        {
            // Ignores null and the composite itself, because adding itself would make every hook
            // call recurse without end. Duplicates are accepted and would run twice.
            if (interceptor == null || this == interceptor)
            {
                return;
            }
            if (_interceptors == null)
            {
                _interceptors = new List<IInterceptor>();
            }

            _interceptors.Add(interceptor);
        }
        public void RemoveInterceptor(IInterceptor interceptor)
        {
            if (interceptor == null || _interceptors == null)
            {
                return;
            }
            // List.Remove drops only the first matching entry, so an interceptor added twice still
            // runs once afterwards.
            _interceptors.Remove(interceptor);
        }
    }
}
