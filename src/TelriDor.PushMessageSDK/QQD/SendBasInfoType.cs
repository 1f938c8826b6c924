/*
 * Lists the business type names that BasInfoService places in the "biztype" field. goodssku and
 * draft get special payload shapes there.
 */
namespace TelriDor.PushMessageSDK.QQD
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
        /// <summary>
        /// goodssku is sent with no operation type or ids.
        /// </summary>
        public const string goodssku = "goodssku";
        public const string stock = "stock";
        public const string serial = "serial";
        /// <summary>
        /// draft is the only type whose payload carries billtype, omstype and iserp.
        /// </summary>
        public const string draft = "draft";
        public const string finance = "finance";
    }
}
