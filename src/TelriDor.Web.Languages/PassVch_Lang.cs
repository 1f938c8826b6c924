/*
 * Holds the Chinese messages returned when posting a bill fails, including the reasons that come
 * from its audit state.
 */
namespace TelriDor.Web.Languages
{
	public class PassVch_Lang
	{
		/// <summary>
		/// One text covers both a missing bill and a bill that is not a draft, so it does not say
		/// which case applied.
		/// </summary>
		public const string PASSVCH_DRAFT_MSG = "该单据不存在或不是草稿状态";

        /// <summary>
        ///单据过账失败！
        /// </summary>
        public const string PASSVCH_Error_MSG = "单据过账失败！";

        /// <summary>
        ///单据过账失败！失败原因：{0}
        /// </summary>
        public const string PASSVCH_Error_MSG_Reason = "单据过账失败！失败原因：{0}";

        /// <summary>
        ///单据审核中，不能过账！
        /// </summary>
        public const string PASSVCH_Audting_MSG_Reason = "单据审核中，不能过账！";

        /// <summary>
        ///单据审核不通过，不能过账！
        /// </summary>
        public const string PASSVCH_Audit_TurnDown_MSG_Reason = "单据审核不通过，不能过账！";

        /// <summary>
        ///单据待审核，不能过账！
        /// </summary>
        public const string PASSVCH_Audit_WaitAudit_MSG_Reason = "单据待审核，不能过账！";
	}
}
