/*
 * Describes an attachment without its bytes, adding an explicit Id, the uploader's full name and a
 * text FileSize; Comment defaults to empty text.
 */
using System;
namespace Ac.Model.System
{
	[Serializable]
	public class Ac_Sys_Attachment_Dto
	{
		public long Id { get; set; }
		public bool IsValid { get; set; }
		public int BusinessType { get; set; }
		public long BusinessId { get; set; }
		public DateTime UploadDate { get; set; }
		public string Name { get; set; }
		public int Size { get; set; }
		public int UploadId { get; set; }
		public string UploadFullName { get; set; }
		public string FileSize { get; set; }
		public string Comment { get; set; } = string.Empty;
	}
}
