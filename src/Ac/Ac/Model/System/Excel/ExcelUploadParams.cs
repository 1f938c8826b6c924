/*
 * Carries only the ExcelImportType, without the uploaded file itself.
 */
using Ac.Model.Enum;
using System;
namespace Ac.Model.System.Excel
{
	[Serializable]
	public class ExcelUploadParams
	{
		public ExcelImportType ImportType;
	}
}
