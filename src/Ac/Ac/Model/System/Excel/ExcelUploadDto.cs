/*
 * Pairs an uploaded HttpPostedFile with the ExcelImportType it is for.
 */
using Ac.Model.Enum;
using System;
using System.Web;
namespace Ac.Model.System.Excel
{
	[Serializable]
	public class ExcelUploadDto
	{
		public ExcelImportType ImportType;
		public HttpPostedFile File;
	}
}
