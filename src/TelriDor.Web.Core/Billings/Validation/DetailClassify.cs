namespace TelriDor.Web.Core.Billings.Validation
{
    /// <summary>
    /// 表体的出入类型，WithGridClassify 的 inOrOut：0 入库表体，1 出库表体
    /// </summary>
    public static class DetailClassify
    {
        public const int 入库 = 0;

        public const int 出库 = 1;
    }
}
