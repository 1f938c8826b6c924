/*
 * Decides whether a page request or a page method call is allowed. It resolves a validator type
 * from the IoC container and passes it an ILimitData built from the page and its attributes.
 * InvokePage reads the page's AuthorityProvider. InvokeMethod reads the page type's
 * AuthorityProviderAttribute together with the method's MethodAuthorityAttribute. Both return Skip
 * when nothing is configured, NonAuthority when the validator returns false, and Pass otherwise. A
 * page that implements ILimitValidatorInterceptor is handed the data before the validator runs.
 * BindContext_Limit asks a context binder, resolved from the same validator type, for key/value
 * pairs and writes them into the page context.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.Core.Operator
{
    public class LimitValidatorManager : ILimitValidatorManager
    {
        /// <summary>
        /// Used to resolve validators and context binders by type, each released at the end of its
        /// using block.
        /// </summary>
        private IocManager iocManager;
        public LimitValidatorManager(IocManager ioc)
        {
            this.iocManager = ioc;
        }
        /// <summary>
        /// Checks page-level access; a missing page, provider, validator type or limit key each
        /// leads to Skip.
        /// </summary>
        public LimitValidatorStatus InvokePage(TelriDor.Web.Core.Pages.IPageController page)
        {
            if (page == null)
            {
                return LimitValidatorStatus.Skip;
            }

            var authorityAttribute = page.AuthorityProvider;
            if (authorityAttribute == null)
            {
                return LimitValidatorStatus.Skip;
            }

            if (authorityAttribute.LimitValidatorType == null)
            {
                return LimitValidatorStatus.Skip;
            }

            Type type = authorityAttribute.LimitValidatorType;
            if (type == null)
            {
                return LimitValidatorStatus.Skip;
            }

            // PageLimitStr is set only when the attribute got a limit key, so pages declared with
            // just a validator type are skipped here.
            if (string.IsNullOrWhiteSpace(authorityAttribute.PageLimitStr))
            {
                return LimitValidatorStatus.Skip;
            }

            // MethodName and MethodParam stay null for a page check; only the class name, the
            // limit enum and the page params are filled.
            ILimitData limitData = new DefaultLimitData();
            limitData.ClassName = page.GetType().Name;
            limitData.LimitEnum = authorityAttribute.PageLimitKey;
            limitData.PageParams = page.Params;

            bool isValidator = false;

            // The interceptor runs before the log and the validator, so both see any change it
            // makes to limitData.
            var pageLimitValidatorIntercepter = page as ILimitValidatorInterceptor;
            if (pageLimitValidatorIntercepter != null)
            {
                pageLimitValidatorIntercepter.PageValidatorIntercepter(limitData);
            }            
            using (var limitValidator = iocManager.ResolveAsDisposable<ILimitValidator>(type))
            {
                ILogger log = IocInstance.Log;
                // Serializing only when debug logging is on avoids the JSON cost on normal
                // requests.
                if(log.IsEnabeld(LogLevel.Debug))
                {
                    var limite=Newtonsoft.Json.JsonConvert.SerializeObject(limitData);
                    log.DebugFormat("执行LimitValidatorManager.InvokePage，参数如下:{0}", limite);
                }
                

                // At page level a validator that cannot be resolved denies access, whereas
                // InvokeMethod returns Skip in the same case.
                var limitValidatorProvider = limitValidator.Object;
                if (limitValidatorProvider == null)
                {
                    return LimitValidatorStatus.NonAuthority;
                }
                isValidator = limitValidatorProvider.Invoke(limitData);
            }

            if (!isValidator)
            {
                return LimitValidatorStatus.NonAuthority;
            }

            return LimitValidatorStatus.Pass;
        }

        /// <summary>
        /// Checks method-level access; both the page's class attribute and the method's
        /// MethodAuthorityAttribute must exist, or the result is Skip.
        /// </summary>
        public LimitValidatorStatus InvokeMethod(TelriDor.Web.Core.Pages.IPageController page, System.Reflection.MethodInfo method, object[] methodParams)
        {
            // page is dereferenced here without a null check, so callers must pass a page.
            Type pageType = page.GetType();
            var pageAttribute = pageType.GetCacheCustomAttribute<AuthorityProviderAttribute>();
            if (pageAttribute == null)
                return LimitValidatorStatus.Skip;
            // The false argument means an attribute declared only on an overridden base method is
            // not found.
            var methodAttritbue = method.GetCacheCustomAttribute<MethodAuthorityAttribute>(false);
            if (methodAttritbue == null)
                return LimitValidatorStatus.Skip;

            if (pageAttribute.LimitValidatorType == null && methodAttritbue.LimitValidatorType == null)
            {
                return LimitValidatorStatus.Skip;
            }

            Type validatorPorvider = null;
            if (methodAttritbue.LimitValidatorType != null)
            {
                validatorPorvider = methodAttritbue.LimitValidatorType;
            }

            // The page's validator type is used only when the method names none, so when both are
            // set the method's own wins.
            if(validatorPorvider == null && pageAttribute.LimitValidatorType != null)
            {
                validatorPorvider = pageAttribute.LimitValidatorType;
            }

            if (validatorPorvider == null)
            {
                return LimitValidatorStatus.Skip;
            }


            ILimitData limitData = new DefaultLimitData();
            limitData.ClassName = pageType.Name;
            limitData.MethodName = method.Name;
            limitData.LimitEnum = methodAttritbue.LimitEnum;
            limitData.PageParams = page.Params;
            limitData.MethodParam = methodParams;
            // For a method named Save, PageParams gets an Ini member. It is 1 when the first
            // argument has an IsIni property that is true, else 0; for example, an argument with
            // IsIni = false yields Ini = 0, and one with no IsIni property also yields 0.
            if (method.Name == "Save")
            {
                // A null first argument would throw on GetType, so Save must receive a non-null
                // first argument when it has one.
                if (methodParams.Length > 0)
                    ((dynamic)limitData.PageParams).Ini = (methodParams[0].GetType().GetProperty("IsIni") != null && ((dynamic)methodParams[0]).IsIni) ? 1 : 0;
            }
            // The interceptor sees limitData after Ini is set and before the validator runs.
            var pageLimitValidatorIntercepter = page as ILimitValidatorInterceptor;
            if (pageLimitValidatorIntercepter!=null)
            {
                pageLimitValidatorIntercepter.MethodValidatorIntercepter(limitData);
            }

            bool isValidator = false;

            using (var limitValidator = iocManager.ResolveAsDisposable<ILimitValidator>(validatorPorvider))
            {
                ILogger log = IocInstance.Log;
                if(log.IsEnabeld(LogLevel.Debug))
                {
                    string limite = Newtonsoft.Json.JsonConvert.SerializeObject(limitData);
                    log.DebugFormat("执行LimitValidatorManager.InvokeMethod，参数如下:{0}", limite);
                }
               

                var limitValidatorProvider = limitValidator.Object;
                // Here a validator that cannot be resolved lets the call through as Skip.
                if (limitValidatorProvider == null)
                {
                    return LimitValidatorStatus.Skip;
                }
                isValidator = limitValidatorProvider.Invoke(limitData);
            }

            if (!isValidator)
            {
                return LimitValidatorStatus.NonAuthority;
            }

            return LimitValidatorStatus.Pass;
        }

        /// <summary>
        /// Copies limit settings into the page context; it returns quietly when there is no page,
        /// no provider or no binder.
        /// </summary>
        public void BindContext_Limit(TelriDor.Web.Core.Pages.IPageController pageController)
        {
            if (pageController == null)
            {
                return;
            }
            var context = pageController.Context;

            var authInfo = pageController.AuthorityProvider;
            if (authInfo == null)
            {
                return;
            }
            var limitValidatorType = authInfo.LimitValidatorType;
            BinderLimitList binderLimitList = new BinderLimitList();
            // The validator type may be null; which resolver runs in that case is up to
            // ResolveIsNullOrEmptyAsDisposable.
            using (var limitValidatorContextBinder = iocManager.ResolveIsNullOrEmptyAsDisposable<IPageContextWithLimitSettings>(limitValidatorType))
            {
                var limitValidatorContextProvider = limitValidatorContextBinder.Object;
                if (limitValidatorContextProvider == null)
                {
                    return;
                }

                binderLimitList = limitValidatorContextProvider.DataBind(pageController);
                // A binder that returns null is treated as an empty list, so the loop below does
                // not fail.
                binderLimitList = binderLimitList ?? new BinderLimitList();
            }

            foreach (var item in binderLimitList)
            {
                // Concatenating with an empty string turns the key into text, and a null key
                // becomes "".
                string key = "" + item.Key;
                context[key] = item.Value;
            }
        }
    }
}
