/*
 * Reply for the standard BOM page, holding only the inherited code and message, which the second
 * constructor sets together.
 */
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBomPageResponse : ResultInfo
    {
        public StandardBomPageResponse()
        { }

        public StandardBomPageResponse(string code, string msg)
        {
            Code = code; Msg = msg;
        }
    }
}
