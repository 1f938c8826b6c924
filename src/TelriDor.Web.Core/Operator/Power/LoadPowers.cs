/*
 * Delegate that builds a map from string keys to string lists using the session and a DbHelper, so
 * callers can plug in the loading logic.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;

namespace TelriDor.Web.Core.Operator.Power
{
    public delegate Dictionary<string, List<string>> LoadPowers(System.Web.SessionState.HttpSessionState session, Galbenia.Web.Script.DbHelper db);
}
