/*
 * Lists the operation names sent in the "type" field of a push.
 */
namespace TelriDor.PushMessageSDK.QQD
{
    public static class SendOperationType
    {
        public const string add = "add";
        public const string update = "update";
        public const string delete = "delete";
        public const string post = "post";
    }
}
