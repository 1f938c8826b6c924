/*
 * Reply for BOM type requests, holding only the inherited code and message, which the two-argument
 * constructor sets together.
 */
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBomTypeResponse : ResultInfo
    {
        public StandardBomTypeResponse()
        { }

        public StandardBomTypeResponse(string code, string msg)
        {
            Code = code; Msg = msg;
        }
    }
}
