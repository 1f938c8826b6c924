/*
 * Reply for substitute material edits; it carries only the inherited code and message, which the
 * second constructor fills together.
 */
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubstituteMaterialsEditResponse : ResultInfo
    {
        public SubstituteMaterialsEditResponse()
        { }

        public SubstituteMaterialsEditResponse(string code, string msg)
        {
            Code = code; Msg = msg;
        }
    }
}
