/*
 * Base for the Excel import runners. A subclass constructor stores importType, and ExecuteImport
 * throws here unless a subclass overrides it. The helpers below read that type's uploaded rows
 * from session state and pick the class that imports each row. One enum value decides the DTO
 * type, the session key and the implementation type, so a new import type needs a branch in both
 * GetExcelDataList and GetImplementation.
 */
using Ac.Model.Enum;
using Ac.Model.System.Excel;
using Ac.Model.System.Excel.Entity;
using System;
using System.Collections.Generic;

namespace Ac.Business.Import.Base
{
	public class BaseImport
	{
		protected ExcelImportType importType;

		/// <summary>
		/// 导入
		/// </summary>
		/// <returns></returns>
		public virtual ObjResult<List<ImportExportBase>> ExecuteImport()
		{
			throw new Exception($"导入类型 {importType.ToString()} 未实现 ExecuteImport");
		}

		/// <summary>
		/// 获取上传到系统的数据集
		/// </summary>
		/// <returns></returns>
		protected IEnumerable<ImportExportBase> GetExcelDataList()
		{
			// AssetInit and AssetInventory share one DTO. A type without a branch here yields
			// null, not an empty list.
			if (importType == ExcelImportType.BasAccount)
			{
				return GetExcelDataList<Ac_Bas_Account_Import_Dto>();
			}
			if (importType == ExcelImportType.AssetInit || importType == ExcelImportType.AssetInventory)
			{
				return GetExcelDataList<Ac_Bas_Asset_Import_Dto>();
			}
			if (importType == ExcelImportType.CashierAccountBill)
			{
				return GetExcelDataList<Ac_Bill_Cashier_Account_Import_Dto>();
			}
			if (importType == ExcelImportType.CashierJournalBill)
			{
				return GetExcelDataList<Ac_Bill_Cashier_Journal_Import_Dto>();
			}
			if (importType == ExcelImportType.FinanceInit)
			{
				return GetExcelDataList<Ac_Bas_Finance_Init_Import_Dto>();
			}
			else
			{
				return default;
			}
		}

		/// <summary>
		/// 操作Session获取数
		/// </summary>
		/// <returns></returns>
		protected List<T> GetExcelDataList<T>()
		{
			// The key is "ExcelImport" plus the enum name, so BasAccount reads
			// "ExcelImportBasAccount". The stored value must be a List<T> of the matching DTO.
			return Ac.Core.Session.SessionTools.GetValue<List<T>>($"ExcelImport{importType.ToString()}");
		}

		/// <summary>
		/// Unlike the data lookup above, a type without a mapping throws here instead of returning
		/// null.
		/// </summary>
		protected Type GetImplementation()
		{
			if (importType == ExcelImportType.BasAccount)
			{
				return typeof(Tallenex.Business.Import.Normal.ImportAccountService);
			}
			if (importType == ExcelImportType.AssetInit || importType == ExcelImportType.AssetInventory)
			{
				return typeof(Tallenex.Business.Import.Normal.ImportAssetService);
			}
			if (importType == ExcelImportType.CashierAccountBill)
			{
				return typeof(Normal.ImportCashierAccountBillService);
			}
			if (importType == ExcelImportType.CashierJournalBill)
			{
				return typeof(Normal.ImportCashierJournalService);
			}
			if (importType == ExcelImportType.FinanceInit)
			{
				return typeof(Special.ImportFinanceInitService);
			}
			else
			{
				throw new Exception("未配置当前类型导入服务");
			}
		}

		/// <summary>
		/// Rows flagged IsErrorRow get Code -1 and the shared message. Every other row gets Code
		/// -100 and keeps its existing Message.
		/// </summary>
		protected void ErrorMessageSet<T>(List<T> list, string message) where T : ImportExportBase
		{
			list.ForEach(x =>
			{
				if (x.IsErrorRow)
				{
					x.Code = -1;
					x.Message = message;
				}
				else
				{
					x.Code = -100;
				}
			});
		}
	}
}
