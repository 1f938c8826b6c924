/*
 * Fans each interceptor hook out to a list of child interceptors, so several can be registered as
 * one. Each of the four hooks calls the children in insertion order with the same argument. An
 * exception from one child stops the remaining children for that hook. Children can be added or
 * removed between calls.
 */
using TelriDor.VelraLia.Dto;
using System;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Interceptor
{
    /// <summary>
    /// 拦截器复合体
    /// </summary>
    public class CompositeInterceptor : IInterceptor
    {
        private List<IInterceptor> _interceptors;

        /// <summary>
        /// Stores the caller's list itself, so later changes the caller makes to that list affect
        /// this composite.
        /// </summary>
        public CompositeInterceptor(List<IInterceptor> interceptors)
        {
            if (interceptors == null)
            {
                throw new ArgumentNullException(nameof(interceptors));
            }
            _interceptors = interceptors;
        }

        public CompositeInterceptor()
        {
            this._interceptors = new List<IInterceptor>();
        }

        public void OnParsing(ApiParameter apiParameter)
        {
            if (_interceptors != null)
            {
                _interceptors.ForEach(item =>
                {
                    item.OnParsing(apiParameter);
                });
            }
        }

        public void OnParsed(ApiParameter apiParameter)
        {
            if (_interceptors != null)
            {
                _interceptors.ForEach(item =>
                {
                    item.OnParsed(apiParameter);
                });
            }
        }

        public void OnInvoking(ApiParameter apiParameter)
        {
            if (_interceptors != null)
            {
                _interceptors.ForEach(item =>
                {
                    item.OnInvoking(apiParameter);
                });
            }
        }

        public void OnInvoked(ExecuteResult executeResule)
        {
            if (_interceptors != null)
            {
                _interceptors.ForEach(item =>
                {
                    item.OnInvoked(executeResule);
                });
            }
        }

        public void AddInterceptor(IInterceptor interceptor)
        {
            // Null is ignored, and the composite cannot be added to itself, since its hooks would
            // then call themselves without end; duplicates are allowed and run twice.
            if (interceptor != null && this != interceptor)
            {
                if (_interceptors == null)
                {
                    this._interceptors = new List<IInterceptor>();
                }
                this._interceptors.Add(interceptor);
            }
        }

        public void RemoveInterceptor(IInterceptor interceptor)
        {
            if (interceptor != null && _interceptors != null)
            {
                // List.Remove drops only the first matching entry, so an interceptor added twice
                // stays registered once.
                _interceptors.Remove(interceptor);
            }
        }

    }
}
