/*
 * Delegate for a parameterless yes-or-no power check; any context it needs has to be captured by
 * the closure.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using System.Web.SessionState;

namespace TelriDor.Web.Core.Operator.Power
{
    public delegate bool HasItemPower();
}
