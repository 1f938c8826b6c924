/*
 * Answers a request with an empty body: on initialization it clears the response, marks it as
 * text/json and ends it without writing anything.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using System.Web;

namespace TelriDor.Web.Api
{
    public class ApiCallback : BinaryContent
    {
        public override void Initialize()
        {
            base.Initialize();
            Response.Clear();
            Response.ContentType = "text/json";
            End();
        }
    }
}
