/*
 * Holds the import type for bill imports, and its ExecuteImport returns an empty result without
 * reading or importing any rows.
 */
using Ac.Model.Enum;
using Ac.Model.System.Excel;
using System.Collections.Generic;

namespace Ac.Business.Import.Base
{
	public class BillImport : BaseImport
	{
		public BillImport(ExcelImportType importType)
		{
			this.importType = importType;
		}

		/// <summary>
		/// 导入
		/// </summary>
		/// <returns></returns>
		public override ObjResult<List<ImportExportBase>> ExecuteImport()
		{
			return new ObjResult<List<ImportExportBase>>();
		}


	}
}
