/*
 * Operation names sent as the type field; post changes only the draft body.
 */
namespace TelriDor.QuanQDSDK
{
    public static class SendOperationType
    {
        public const string add = "add";
        public const string update = "update";
        public const string delete = "delete";
        public const string post = "post";
    }
}
