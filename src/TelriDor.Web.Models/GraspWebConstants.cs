namespace TelriDor.Web.Models
{
    /// <summary>
    ///  Web常量
    /// </summary>
    public class GraspWebConstants
    {
        /// <summary>
        /// 操作员ID
        /// </summary>
        public const int Op_TenantID = -9999;
    }
}
