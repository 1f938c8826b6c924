using System;

namespace Galbenia.Web.GraspCloundPrint
{
    /// <summary>
    /// The result of registering a cloud print account: its data is the company's id on the server.
    /// </summary>
    [Serializable]
    public class GraspCloundResponse_RegisterUser : GraspCloundResponseObject
    {
        public object Data { get; set; }
    }
}
