/*
 * JsZip takes the before and after script lists and returns one URI for each through out
 * parameters. JsLoadOrder names those two positions.
 */
using Galbenia.Dependency;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.Web.Core.GalbeniaImplementaction
{
    public interface IJsZip
    {
        void JsZip(List<string> before, out string beforeUri,List<string> after,out string afterUri);
    }

    public enum JsLoadOrder
    {
        Before,
        After
    }
}
