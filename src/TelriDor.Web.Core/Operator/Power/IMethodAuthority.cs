using TelriDor.Web.Core.Operator.Common;
using System;

namespace TelriDor.Web.Core.Operator.Power
{
    /// <summary>
    /// This interface is internal
    /// </summary>
    interface IMethodAuthority
    {
        /// <summary>
        /// Action checked and the type it belongs to.
        /// </summary>
        string ActionName { get; }

        Type Type { get; }
    }
}
