/*
 * Names of the data types sent as biztype; BasInfoService gives goodssku and draft their own body
 * shapes, while the rest share the default shape.
 */
namespace TelriDor.QuanQDSDK
{
    public static class SendBasInfoType
    {
        public const string dept = "dept";
        public const string employee = "employee";
        public const string user = "user";
        public const string btype = "btype";
        public const string whs = "whs";
        public const string whspt = "whspt";
        public const string goods = "goods";
        public const string goodssku = "goodssku";
        public const string stock = "stock";
        public const string serial = "serial";
        public const string draft = "draft";
        public const string finance = "finance";
    }
}
