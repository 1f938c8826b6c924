using Galbenia.Web.Script;

namespace TelriDor.VelraLia
{
    /// <summary>
    /// Endpoint that only sets a JSON content type and ends the response with an empty body.
    /// </summary>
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
