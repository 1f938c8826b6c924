/*
 * SqlSugar entity for table Ac_Sys_Attachment: an uploaded file's bytes, name, size and type, its
 * uploader, owning business record and a validity flag.
 */
using SqlSugar;
using System;
namespace Ac.Model.System
{
	[Serializable]
	[SugarTable("Ac_Sys_Attachment")]
	public class Ac_Sys_Attachment_Db : BaseDb
	{
		public bool IsValid { get; set; }
		public int BusinessType { get; set; }
		public long BusinessId { get; set; }
		public DateTime UploadDate { get; set; }
		public string Name { get; set; }
		public int Size { get; set; }
		public byte[] FileData { get; set; }
		public string FileType { get; set; }
		public int UploadId { get; set; }
		public string Comment { get; set; } = string.Empty;
	}
}
