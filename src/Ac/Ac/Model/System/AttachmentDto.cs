namespace Ac.Model.System
{
	/// <summary>
	/// Links an upload to its business record. IsOperateAttachment marks uploads made while a new
	/// bill is being created.
	/// </summary>
	public class AttachmentDto
	{
		/// <summary>
		/// 业务类型
		/// </summary>
		public int FileBusinessType { get; set; }
		/// <summary>
		/// 业务ID
		/// </summary>
		public long FileBusinessId { get; set; }
		/// <summary>
		/// 是否业务新增单据上传附件
		/// </summary>
		public bool IsOperateAttachment { get; set; }
	}
}
