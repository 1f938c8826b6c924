namespace TelriDor.Web.BillPublicService.Common.Dto.AuditDefine
{
    /// <summary>
    /// The reason keys of the base-info custom field checks, lower-cased (AuditingReasonSet
    /// HeadBasDefine, BodyBasDefine, DownBodyBasDefine)
    /// </summary>
    public static class BillDefineSetKeyName
    {
        public const string headbasdefine = "headbasdefine";

        public const string bodybasdefine = "bodybasdefine";

        public const string downbodybasdefine = "downbodybasdefine";
    }
}
