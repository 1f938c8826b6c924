/*
 * Answers a request with an empty body: on initialization it clears any buffered output, marks it
 * as text/json and ends the response.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using System.Web;

namespace TelriDor.VelraLia
{
    public class ApiCallback : BinaryContent
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Response.Clear();
            this.Response.ContentType = "text/json";
            this.End();
        }
    }
}
