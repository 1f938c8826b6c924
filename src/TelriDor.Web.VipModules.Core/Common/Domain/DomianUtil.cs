/*
 * Converts a typed list into a DataTable, with one column per public property of T and one row per
 * item, filled by reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.VipModules.Core.Common.Domain
{
	/// <summary>
	/// 领域层工具类
	/// </summary>
	public class DomianUtil
	{
		/// <summary>
		/// 集合转datatable
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="list"></param>
		/// <returns></returns>
		public static DataTable ListToTable<T>(List<T> list)
		{
			var entityPropertys = typeof(T).GetProperties();
			var dt = new DataTable();

			foreach (var p in entityPropertys)
			{
				// DataTable columns cannot be Nullable<T>, so an int? property becomes an Int32
				// column.
				dt.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
			}

			foreach (var entity in list)
			{
				var row = dt.NewRow();
				foreach (var prop in entityPropertys)
				{
					var obj = prop.GetValue(entity);
					// Null values are skipped, leaving the cell as DBNull; an empty list yields
					// columns with no rows, and a null list throws when iterated.
					if (obj != null)
					{
						row[prop.Name] = obj;
					}
				}

				dt.Rows.Add(row);
			}

			return dt;
		}
	}
}
