/*
 * Pairs an uploaded HttpPostedFile and its name with a business type, id and comment.
 */
using System;
using System.Web;
namespace Ac.Model.System
{
	[Serializable]
	public class AcFileInfo
	{
		public long Id;
		public long BusinessId;
		public int BusinessType;
		public string Comment;
		public HttpPostedFile File;
		public string FileName;
	}
}
