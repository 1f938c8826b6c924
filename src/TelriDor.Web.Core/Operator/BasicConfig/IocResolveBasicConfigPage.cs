/*
 * Declares a basic-config page type over the two-parameter OperatorPage with the same constraints,
 * so constructing one runs the base constructor's permission-object creation and ajax method
 * check.
 */
using System;
using System.Web.SessionState;
using Galbenia.Web.Script;
using TelriDor.Web.Core.GalbeniaImplementaction;

namespace TelriDor.Web.Core.Operator.BasicConfig
{
    /// <summary>
    /// Adds no members; the finalizer is empty.
    /// </summary>
    public class IocResolveBasicConfigPage<TPageAction, TPageParams> : OperatorPage<TPageAction, TPageParams>, IDisposable
        where TPageAction : Power.IPageLimit
        where TPageParams : Pages.PageBaseParams
    {
        /// <summary>
        /// This can throw when the URL names an ajax method on this page type that does not exist.
        /// </summary>
        public IocResolveBasicConfigPage()
            : base()
        {
        }

        ~IocResolveBasicConfigPage()
        {
        }
    }
}
