/*
 * Imports the session rows for the stored type one at a time. Each row gets a fresh importer of
 * the mapped implementation, which runs SimpleVerification and then Import. Successful rows are
 * only relabelled. The returned data lists failed rows alone, each as a new entry with Code -1,
 * the row's line number and the error text.
 */
using Ac.IBusiness.Import;
using Ac.Model.Enum;
using Ac.Model.System.Excel;
using System;
using System.Collections.Generic;

namespace Ac.Business.Import.Base
{
	public class NormalImport : BaseImport
	{
		public NormalImport(ExcelImportType importType)
		{
			this.importType = importType;
		}

		/// <summary>
		/// 导入
		/// </summary>
		/// <returns></returns>
		public override ObjResult<List<ImportExportBase>> ExecuteImport()
		{
			ObjResult<List<ImportExportBase>> objResult = new ObjResult<List<ImportExportBase>>
			{
				data = new List<ImportExportBase>()
			};

			IEnumerable<ImportExportBase> dataList = GetExcelDataList();
			// 实现类型
			Type type = GetImplementation();

			foreach (ImportExportBase item in dataList)
			{
				string errorMsg = string.Empty;

				try
				{
					// Activator needs a parameterless constructor here, and the cast fails unless
					// the mapped type derives from ImportBase.
					var importer = (ImportBase)Activator.CreateInstance(type);
					importer.Initialization(item, importType);
					// 简单校验
					errorMsg = importer.SimpleVerification();

					// 通过简单校验
					if (errorMsg.IsNullOrEmpty())
					{
						errorMsg = importer.Import();
						if (errorMsg.IsNullOrEmpty())
						{
							item.Message = "导入成功";
							continue;
						}
					}
				}
				catch (Exception ex)
				{
					// An exception message becomes the row's error in the same way as a returned
					// message, so one bad row does not end the loop.
					errorMsg = ex.Message;
				}

				var errorData = new ImportExportBase()
				{
					Code = -1,
					DataRowLineNumber = item.DataRowLineNumber,
					Message = errorMsg
				};
				item.Code = -1;
				item.Message = errorData.Message;
				objResult.data.Add(errorData);
			}
			return objResult;
		}
	}
}
