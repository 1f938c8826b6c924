/*
 * Collects display values for a bill's user-defined columns that are linked to base data:
 * warehouse, employee, department and business-partner records, plus partner assist data, express
 * company and contacts. GetData loads the module's linked-column configuration, groups it by
 * source table and source column, and turns each group into a single-row SELECT. Two parallel
 * tasks then run those queries for the ids in the request, each on its own connection, and copy
 * every result into one shared HashObject. Result keys are billdisplay_ followed by the lowercased
 * user-defined column name. A failure inside a task is logged, and whatever that task already
 * copied stays in the result.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.UserDefine
{
	/// <summary>
	/// Holds no instance state apart from the constant query below; every call builds its own
	/// configuration dictionaries and opens its own connections.
	/// </summary>
	public class QueryRelativeBaseInfoProvider
	{
		/// <summary>
		/// 关联表基础数据CURD
		/// </summary>
		private const string sql = @"
                    SELECT rinfo.RelationField
                                , rinfo.FromTable
                                , ufName.UserDefineColumnName
                                ,rinfo.FromColumn
                    FROM dbo.Sys_Column_UserDefine uf
                    LEFT JOIN Sys_Column_UserDefineDisplayName ufName ON uf.ColumnID= ufName.ColumnID
                    LEFT JOIN Sys_Column_RelativeBaseInfo rinfo ON uf.FromColumnID= rinfo.FromColumnID
                    WHERE uf.IsDisplay= 1
                                AND uf.FromColumnID>0
                                AND uf.ConfigModuleID=@configModuleID AND uf.DetailPart=0 ";

		/// <summary>
		/// Returns one flat HashObject merged from every linked table that is configured for
		/// dto.ConfigModuleID. Each id in dto is looked up only if some column of the module points
		/// at that table and source column.
		/// </summary>
		public IHashObject GetData(QueryRelativeBaseInfoDto dto)
		{
			// Read once on the calling thread and captured by both tasks, so the worker threads do
			// not need access to the session.
			var connString = ConnectionUtils.GetSessionConnectionString;
			string configModuleID = dto.ConfigModuleID;
			// A missing module ID returns an empty object before any database access.
			if (string.IsNullOrEmpty(configModuleID)) return new HashObject();
			IHashObject rowData = new HashObject();
			// Keys are lowercased (table, source column) pairs, such as (bas_stock, stock); the
			// getters below rebuild these pairs to find their entries.
			Dictionary<TableBaseInfo, List<RelativeBaseInfo>> info = GetRelativeBaseInfo(dto.ConfigModuleID);
			// Prepared once and shared read-only by both tasks; tables without a key mapping or
			// without fields have no entry.
			IDictionary<TableBaseInfo, SqlItems> sqlList = ConvertSql(info);

			// Read before the tasks start, so both tasks see the same setting for the whole call.
			bool UsedThirdPartyPay = UserConfigSetting.UsedThirdPartyPay;
			// Warehouse, employee and department lookups run in sequence on one connection, while
			// the partner lookups run on a second connection at the same time.
			Task task1 = Task.Run(() =>
			{
				try
				{
					using (var conn = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connString))
					{
						GetStockInfo(conn, sqlList, dto.KId).CopyTo(rowData);
						GetEmployeeInfo(conn, sqlList, dto.EId).CopyTo(rowData);
						GetDepartmentInfo(conn, sqlList, dto.DId).CopyTo(rowData);
					}
				}
				catch (Exception ex)
				{
					IocInstance.Log.Error("task1:执行QueryRelativeBaseInfoProvider.GetData中产生异常", ex);
				};
			});
			Task task2 = Task.Run(() =>
			{
				try
				{
					using (var conn = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connString))
					{
						// The type strings must equal the lowercased FromColumn values in the
						// configuration, or the lookups find nothing.
						GetBTypeInfo(conn, sqlList, "dbtype", dto.DealBId).CopyTo(rowData);
						GetBAreaName(conn, info, "dbtype", dto.DealBId).CopyTo(rowData);//获取往来单位的辅助资料-密度
						GetExpressName(conn, info, "dbtype", dto.DealBId).CopyTo(rowData);//获取往来单位的辅助资料-配送快递
						// Returns every contact of the partner, so a field can point at the n-th
						// contact by an index suffix.
						GetLinkMain(conn, info, "dbtype", dto.DealBId).CopyTo(rowData);//获取往来单位的联系人

						if (dto.BillnumberId <= 0)//根据单据ID判断，当单据ID小于0时，说明是单据新建、复制、修改、红冲，等于0时是单据修改跳转到新建。只有在单据新建和复制时才需要显示默认联系人。
							GetLinkMainFirst(conn, info, "ts_dealbtype", dto.DealBId).CopyTo(rowData);

						// The second partner (BId) is looked up only when third-party payment is
						// enabled, using the btype entries instead of dbtype.
						if (UsedThirdPartyPay)
						{
							GetBTypeInfo(conn, sqlList, "btype", dto.BId).CopyTo(rowData);
							GetBAreaName(conn, info, "btype", dto.BId).CopyTo(rowData);//获取往来单位的辅助资料-密度
							GetExpressName(conn, info, "btype", dto.BId).CopyTo(rowData);//获取往来单位的辅助资料-配送快递
							GetLinkMain(conn, info, "btype", dto.BId).CopyTo(rowData);//获取往来单位的联系人

							if (dto.BillnumberId <= 0)//根据单据ID判断，当单据ID小于0时，说明是单据新建、复制、修改、红冲，等于0时是单据修改跳转到新建。只有在单据新建和复制时才需要显示默认联系人。
								GetLinkMainFirst(conn, info, "ts_btype", dto.BId).CopyTo(rowData);
						}
					}
				}
				catch (Exception ex)
				{
					IocInstance.Log.Error("task2:执行QueryRelativeBaseInfoProvider.GetData中产生异常", ex);
				}
			});

			// Query errors are caught inside each task, so this wait returns normally even when a
			// task failed and its values are missing.
			Task.WaitAll(task1, task2);
			return rowData;
		}
		/// <summary>
		/// getBTypeInfo and userDefine
		/// </summary>
		/// <param name="conn"></param>
		/// <param name="sqlList"></param>
		/// <returns></returns>
		private IHashObject GetBTypeInfo(IDbContext conn, IDictionary<TableBaseInfo, SqlItems> sqlList, string type, int id)
		{
			// Merges the partner's base row and its user-defined row. Each part runs only if
			// ConvertSql prepared SQL for that table under the given type.
			IHashObject rowData = new HashObject();

			//基础数据
			var bas_btype = new TableBaseInfo()
			{
				TBName = "bas_btype",
				Type = type
			};
			SqlItems bas_btype_sqlItems;
			if (sqlList.TryGetValue(bas_btype, out bas_btype_sqlItems))
			{
				var dbParam = new SqlDbParameters();
				// Params holds the key parameter name, such as @bid, which ConvertSql built from
				// the table's key.
				dbParam.Add(bas_btype_sqlItems.Params, id);
				IHashObject obj = conn.Select(bas_btype_sqlItems.Sql, dbParam).FirstOrDefault();
				// A missing record contributes nothing instead of failing.
				if (obj == null)
				{
					obj = new HashObject();
				}
				obj.CopyTo(rowData);
			}

			//单位自定义资料
			var bas_btype_userdefine = new TableBaseInfo()
			{
				TBName = "bas_btype_userdefine",
				Type = type
			};
			SqlItems bas_btype_userdefine_sqlItems;
			if (sqlList.TryGetValue(bas_btype_userdefine, out bas_btype_userdefine_sqlItems))
			{
				var dbParam = new SqlDbParameters();
				dbParam.Add(bas_btype_userdefine_sqlItems.Params, id);
				IHashObject obj = conn.Select(bas_btype_userdefine_sqlItems.Sql, dbParam).FirstOrDefault();
				if (obj == null)
				{
					obj = new HashObject();
				}
				obj.CopyTo(rowData);
			}

			return rowData;
		}

		/// <summary>
		/// 获取往来单位的辅助资料
		/// </summary>
		/// <param name="conn"></param>
		/// <param name="item"></param>
		/// <param name="type"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		private IHashObject GetBAreaName(IDbContext conn, Dictionary<TableBaseInfo, List<RelativeBaseInfo>> item, string type, int id)
		{
			// Returned unchanged when the assist table is not configured for this type or has no
			// key mapping.
			IHashObject rowData = new HashObject();

			var table = new TableBaseInfo()
			{
				TBName = "bas_btype_assist",
				Type = type
			};

			List<RelativeBaseInfo> list;
			if (!item.TryGetValue(table, out list)) return rowData;

			string key = getKey(table.TBName);
			StringBuilder str = new StringBuilder();
			if (key.IsNullOrWhiteSpace()) return rowData;
			str.Append($"SELECT  TOP 1  {key} ");
			string ARID = string.Empty;
			foreach (var relativeBaseInfo in list)
			{
				// The arid field is shown by the area's full name through a join; other fields
				// come straight from the assist row a. For example, with a key of bid, one arid
				// column Area and one plain field memo shown as Memo, the query is SELECT TOP 1
				// bid ,b.fullname as billdisplay_area,a.memo as billdisplay_memo FROM
				// bas_btype_assist a INNER JOIN dbo.Bas_AreaType b ON b.ARID = a.ArID WHERE
				// a.bid=@bid.
				if (relativeBaseInfo.RelationField == "arid")
				{
					str.Append($",b.fullname as billdisplay_{relativeBaseInfo.UserDefineColumnName.ToLower()}");
					ARID = "INNER JOIN dbo.Bas_AreaType b ON b.ARID = a.ArID";
				}
				else
					str.Append($",a.{FieldProcessing(relativeBaseInfo.RelationField, table.TBName)}  as billdisplay_{relativeBaseInfo.UserDefineColumnName.ToLower()}");

			}
			str.Append($" FROM {table.TBName} a {ARID} WHERE  a.{key}=@{key}");

			var dbParam = new SqlDbParameters();
			// The value is bound under the name @bid, while the WHERE clause uses the name
			// produced by getKey.
			dbParam.Add("@bid", id);
			// Because the join is INNER, a partner with no matching area row gives no row and
			// therefore an empty result.
			IHashObject obj = conn.Select(str.ToString(), dbParam).FirstOrDefault();
			if (obj == null)
			{
				obj = new HashObject();
			}
			return obj;
		}

		/// <summary>
		/// 获取往来单位的快递公司
		/// </summary>
		/// <param name="conn"></param>
		/// <param name="item"></param>
		/// <param name="type"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		private IHashObject GetExpressName(IDbContext conn, Dictionary<TableBaseInfo, List<RelativeBaseInfo>> item, string type, int id)
		{
			// Rebuilds the bas_btype query that ConvertSql prepared for the same entry, this time
			// with name joins. In GetData its output is copied in after GetBTypeInfo's.
			IHashObject rowData = new HashObject();
			var table = new TableBaseInfo()
			{
				TBName = "bas_btype",
				Type = type
			};

			List<RelativeBaseInfo> list;
			if (!item.TryGetValue(table, out list)) return rowData;

			string key = getKey(table.TBName);
			StringBuilder str = new StringBuilder();
			if (key.IsNullOrWhiteSpace()) return rowData;
			str.Append($"SELECT  TOP 1  {key} ");
			string sql = string.Empty;
			string joinEmployee = string.Empty;
			// Fields for expressid read the name through a joined table aliased b, and fields for
			// eid through one aliased e. All other fields are read from the partner row a.
			foreach (var relativeBaseInfo in list)
			{
				if (relativeBaseInfo.RelationField == "expressid")
				{
					str.Append($",b.fullname as billdisplay_{relativeBaseInfo.UserDefineColumnName.ToLower()}");
					sql = "INNER JOIN dbo.Bas_ExpressCompany b ON b.id = a.expressid";
				}
				else if (relativeBaseInfo.RelationField == "eid")
				{
					str.Append($",e.fullname as billdisplay_{relativeBaseInfo.UserDefineColumnName.ToLower()}");
					joinEmployee = "INNER JOIN dbo.Bas_Employee e ON e.eid = a.eid";
				}
				else
					str.Append($",a.{FieldProcessing(relativeBaseInfo.RelationField, table.TBName)}  as billdisplay_{relativeBaseInfo.UserDefineColumnName.ToLower()}");

			}
			// Each join is added only when its field is configured; both are INNER joins, so a
			// missing express company or employee removes the whole row.
			str.Append($" FROM {table.TBName} a {sql} {joinEmployee} WHERE  a.{key}=@{key}");

			var dbParam = new SqlDbParameters();
			dbParam.Add("@bid", id);
			IHashObject obj = conn.Select(str.ToString(), dbParam).FirstOrDefault();
			if (obj == null)
			{
				obj = new HashObject();
			}
			return obj;
		}

		//获取联系人表数据（此方法只查询一条）
		private IHashObject GetLinkMainFirst(IDbContext conn, Dictionary<TableBaseInfo, List<RelativeBaseInfo>> item, string type, int id)
		{
			// Only the contact with the lowest ShowOrder is read, and the birthday is formatted
			// with style 23 as yyyy-mm-dd text.
			string sqlMain = @"SELECT TOP 1
                                                  bid
                                                  ,linkman
                                                  ,linksex
                                                  ,CONVERT(nvarchar(100),linkbirthday,23) as  linkbirthday 
                                                  ,linkjob
                                                  ,linkcall
                                                  ,linktel
                                                  ,linkmobile
                                                  ,linkpost
                                                  ,linkaddress
                                                  ,linkemail
                                                  ,linkcomment
                                                  ,provincename
                                                  ,cityname
                                                  ,expareaname
                                                  ,showorder
                                                  FROM [Bas_BType_LinkMan] WHERE BID=@bid ORDER BY  ShowOrder";

			var table = new TableBaseInfo()
			{
				TBName = "bas_btype_linkman",
				Type = type
			};

			List<RelativeBaseInfo> list;
			// GetData uses the ts_dealbtype and ts_btype types here, so this runs only for columns
			// configured under those source columns.
			if (!item.TryGetValue(table, out list)) return new HashObject();

			IHashObject setting = new HashObject();

			var dbParam = new SqlDbParameters();
			dbParam.Add("@bid", id);
			IHashObject obj = conn.Select(sqlMain, dbParam).FirstOrDefault();
			if (obj == null)
			{
				obj = new HashObject();
			}

			IHashObject source = obj;
			// Column names are lowercased so that matching against RelationField ignores case.
			foreach (var pair in source)
			{
				string name = $"{pair.Key}".ToLower();
				setting[name] = pair.Value;
			}

			IHashObject reData = new HashObject();
			// Every configured column gets a key; a field with no value, or a partner with no
			// contact, yields an empty string instead of a missing key.
			list.ForEach(relativeBaseInfo =>
			{
				string key = $"billdisplay_{relativeBaseInfo.UserDefineColumnName.ToLower()}";
				if (setting.ContainsKey(relativeBaseInfo.RelationField.ToLower()))
				{
					reData[key] = setting[relativeBaseInfo.RelationField.ToLower()];
				}
				else
				{
					reData[key] = "";
				}
			});

			return reData;
		}

		//获取联系人表数据（此方法查询多条，并以 键1，键2 ，，，，，，来表示多条）
		private IHashObject GetLinkMain(IDbContext conn, Dictionary<TableBaseInfo, List<RelativeBaseInfo>> item, string type, int id)
		{
			// Unlike GetLinkMainFirst, this reads all contacts and does not format the birthday.
			string sqlMain = @"SELECT
                                                  bid
                                                  ,linkman
                                                  ,linksex
                                                  ,linkbirthday
                                                  ,linkjob
                                                  ,linkcall
                                                  ,linktel
                                                  ,linkmobile
                                                  ,linkpost
                                                  ,linkaddress
                                                  ,linkemail
                                                  ,linkcomment
                                                  ,provincename
                                                  ,cityname
                                                  ,expareaname
                                                  ,showorder
                                                  FROM [Bas_BType_LinkMan] WHERE BID=@bid ORDER BY  ShowOrder";

			var table = new TableBaseInfo()
			{
				TBName = "bas_btype_linkman",
				Type = type
			};

			List<RelativeBaseInfo> list;
			if (!item.TryGetValue(table, out list)) return new HashObject();

			IHashObject setting = new HashObject();

			var dbParam = new SqlDbParameters();
			dbParam.Add("@bid", id);
			IHashObjectList objList = conn.Select(sqlMain, dbParam);

			// Each column name gets the 1-based row number appended, so the second contact's
			// linkman becomes linkman2. A RelationField of linkman2 therefore picks that contact,
			// and it gets an empty string when fewer than two contacts exist.
			for (int i = 0; i < objList.Count; i++)
			{
				IHashObject source = objList[i];
				foreach (var pair in source)
				{
					string name = $"{pair.Key}{i + 1}".ToLower();
					setting[name] = pair.Value;
				}
			}

			IHashObject reData = new HashObject();
			list.ForEach(relativeBaseInfo =>
			{
				string key = $"billdisplay_{relativeBaseInfo.UserDefineColumnName.ToLower()}";
				if (setting.ContainsKey(relativeBaseInfo.RelationField.ToLower()))
				{
					reData[key] = setting[relativeBaseInfo.RelationField.ToLower()];
				}
				else
				{
					reData[key] = "";
				}
			});

			return reData;
		}

		private IHashObject GetDepartmentInfo(IDbContext conn, IDictionary<TableBaseInfo, SqlItems> sqlList, int did)
		{
			IHashObject rowData = new HashObject();
			// Fixed type that must match the lowercased FromColumn of the department configuration
			// rows.
			string type = "department";
			//基础数据
			var bas_department = new TableBaseInfo()
			{
				TBName = "bas_department",
				Type = type
			};
			SqlItems bas_department_sqlItems;
			if (sqlList.TryGetValue(bas_department, out bas_department_sqlItems))
			{
				var dbParam = new SqlDbParameters();
				// The same department id is bound to both the base query and the user-defined
				// query.
				dbParam.Add(bas_department_sqlItems.Params, did);
				IHashObject obj = conn.Select(bas_department_sqlItems.Sql, dbParam).FirstOrDefault();
				if (obj == null)
				{
					obj = new HashObject();
				}
				obj.CopyTo(rowData);
			}

			//部门自定义资料
			var bas_dtype = new TableBaseInfo()
			{
				TBName = "bas_dtype_userdefine",
				Type = type
			};
			SqlItems bas_dtype_sqlItems;
			if (sqlList.TryGetValue(bas_dtype, out bas_dtype_sqlItems))
			{
				var dbParam = new SqlDbParameters();
				dbParam.Add(bas_dtype_sqlItems.Params, did);
				IHashObject obj = conn.Select(bas_dtype_sqlItems.Sql, dbParam).FirstOrDefault();
				if (obj == null)
				{
					obj = new HashObject();
				}
				obj.CopyTo(rowData);
			}
			return rowData;
		}
		private IHashObject GetEmployeeInfo(IDbContext conn, IDictionary<TableBaseInfo, SqlItems> sqlList, int eid)
		{
			// Employee data comes from up to three tables (base, assist, user-defined), each
			// merged only if it is configured.
			string type = "employee";
			IHashObject rowData = new HashObject();
			//基础数据
			var bas_employee = new TableBaseInfo()
			{
				TBName = "bas_employee",
				Type = type
			};
			SqlItems bas_employee_sqlItems;
			if (sqlList.TryGetValue(bas_employee, out bas_employee_sqlItems))
			{
				var dbParam = new SqlDbParameters();
				dbParam.Add(bas_employee_sqlItems.Params, eid);
				IHashObject obj = conn.Select(bas_employee_sqlItems.Sql, dbParam).FirstOrDefault();
				if (obj == null)
				{
					obj = new HashObject();
				}
				obj.CopyTo(rowData);
			}

			//辅助资料
			var bas_employee_assist = new TableBaseInfo()
			{
				TBName = "bas_employee_assist",
				Type = type
			};
			SqlItems bas_employee_assist_sqlItems;
			if (sqlList.TryGetValue(bas_employee_assist, out bas_employee_assist_sqlItems))
			{
				var dbParam = new SqlDbParameters();
				dbParam.Add(bas_employee_assist_sqlItems.Params, eid);
				// Assist queries can contain the maxpre and birthday expressions produced by
				// FieldProcessing.
				IHashObject obj = conn.Select(bas_employee_assist_sqlItems.Sql, dbParam).FirstOrDefault();
				if (obj == null)
				{
					obj = new HashObject();
				}
				obj.CopyTo(rowData);
			}

			//自定义资料
			var bas_etype = new TableBaseInfo()
			{
				TBName = "bas_etype_userdefine",
				Type = type
			};
			SqlItems bas_etype_sqlItems;
			if (sqlList.TryGetValue(bas_etype, out bas_etype_sqlItems))
			{
				var dbParam = new SqlDbParameters();
				dbParam.Add(bas_etype_sqlItems.Params, eid);
				IHashObject obj = conn.Select(bas_etype_sqlItems.Sql, dbParam).FirstOrDefault();
				if (obj == null)
				{
					obj = new HashObject();
				}
				obj.CopyTo(rowData);
			}

			return rowData;
		}

		private IHashObject GetStockInfo(IDbContext conn, IDictionary<TableBaseInfo, SqlItems> sqlList, int kid)
		{
			IHashObject rowData = new HashObject();
			// Fixed type that must match the lowercased FromColumn of the warehouse configuration
			// rows.
			string type = "stock";
			//基础数据
			var bas_stock = new TableBaseInfo()
			{
				TBName = "bas_stock",
				Type = type
			};
			SqlItems bas_stock_sqlItems;
			if (sqlList.TryGetValue(bas_stock, out bas_stock_sqlItems))
			{
				var dbParam = new SqlDbParameters();
				dbParam.Add(bas_stock_sqlItems.Params, kid);
				IHashObject obj = conn.Select(bas_stock_sqlItems.Sql, dbParam).FirstOrDefault();
				if (obj == null)
				{
					obj = new HashObject();
				}
				obj.CopyTo(rowData);
			}

			//仓库自定义资料
			var bas_ktype = new TableBaseInfo()
			{
				TBName = "bas_ktype_userdefine",
				Type = type
			};
			SqlItems bas_ktype_sqlItems;
			if (sqlList.TryGetValue(bas_ktype, out bas_ktype_sqlItems))
			{
				var dbParam = new SqlDbParameters();
				dbParam.Add(bas_ktype_sqlItems.Params, kid);
				IHashObject obj = conn.Select(bas_ktype_sqlItems.Sql, dbParam).FirstOrDefault();
				if (obj == null)
				{
					obj = new HashObject();
				}
				obj.CopyTo(rowData);
			}

			return rowData;
		}

		private IDictionary<TableBaseInfo, SqlItems> ConvertSql(Dictionary<TableBaseInfo, List<RelativeBaseInfo>> tbList)
		{
			//key:表类型，value：该表涉及到的所有字段
			IDictionary<TableBaseInfo, SqlItems> reData = new Dictionary<TableBaseInfo, SqlItems>();
			foreach (var item in tbList)
			{
				TableBaseInfo table = item.Key;
				string tableName = table.TBName;
				// Tables with no name, no fields or no key mapping are left out, so the matching
				// getters skip them.
				if (tableName.IsNullOrWhiteSpace()) continue;

				List<RelativeBaseInfo> list = item.Value;
				if (list == null || !(list.Count > 0))
				{
					continue;
				}

				string key = getKey(tableName);
				StringBuilder str = new StringBuilder();
				if (key.IsNullOrWhiteSpace()) continue;
				str.Append($"SELECT  TOP 1  {key} ");
				foreach (var relativeBaseInfo in list)
				{
					// RelationField values are placed into the SQL text as given, after
					// FieldProcessing; only the id is passed as a parameter.
					str.Append($",{FieldProcessing(relativeBaseInfo.RelationField, tableName)}  as billdisplay_{relativeBaseInfo.UserDefineColumnName.ToLower()}");
				}
				str.Append($" FROM {tableName} A ");
				str.Append($" WHERE  A.{key}=@{key}");

				SqlItems sqls = new SqlItems();
				sqls.Sql = str.ToString();
				sqls.Params = $"@{key}";
				reData.Add(table, sqls);
			}
			return reData;
		}

		/// <summary>
		/// 查询结果值预处理
		/// </summary>
		/// <param name="field"></param>
		/// <param name="tbName"></param>
		/// <returns></returns>
		private string FieldProcessing(string field, string tbName)
		{
			// For the employee assist table, maxpre of -1 becomes NULL and other values go through
			// the database rounding and zero-trimming functions. Birthday becomes yyyy-mm-dd text,
			// and any other field is used as is.
			if (field.ToLower() == "maxpre" && tbName.ToLower() == "bas_employee_assist")
			{
				return " (CASE  maxpre WHEN  -1 THEN NULL ELSE    dbo.ClearZero(dbo.F_RoundData(maxpre,'total'))   END ) ";
			}
			else if (field.ToLower() == "birthday" && tbName.ToLower() == "bas_employee_assist")
			{
				return " (CONVERT(varchar(100), birthday, 23) ) ";
			}
			else
				return field;
		}

		/// <summary>
		/// Parses the table name case-insensitively as a TableWithKey member and returns that
		/// member's description text as the key column. A table with no matching member gives an
		/// empty string, which makes callers skip that table.
		/// </summary>
		private string getKey(string tbName)
		{
			TableWithKey billType;
			if (Enum.TryParse(tbName, true, out billType))
			{
				return TelriDor.EnumDescriptionAttribute.GetFieldText(billType);
			}
			else
				return string.Empty;
		}

		/// <summary>
		/// 查询一个单据类型上关联基础信息的自定义项
		/// </summary>
		/// <param name="configModuleID"></param>
		/// <returns>key:关联基础信息表，value:关联的字段</returns>
		private Dictionary<TableBaseInfo, List<RelativeBaseInfo>> GetRelativeBaseInfo(string configModuleID)
		{
			// Uses the factory's default connection, not the session connection string that
			// GetData passes to its tasks.
			using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				var dbParam = new SqlDbParameters();
				dbParam.Add("@configModuleID", configModuleID);
				// Lookups with freshly built TableBaseInfo keys find these groups only if
				// TableBaseInfo equality compares TBName and Type. A null FromTable or FromColumn,
				// which the LEFT JOIN allows, would make ToLower throw.
				var reData = conn.Query<RelativeBaseInfo>(sql, dbParam).GroupBy(item =>
				{
					return new TableBaseInfo
					{
						TBName = item.FromTable.ToLower(),
						Type = item.FromColumn.ToLower()
					};
				}).ToDictionary(keySelector => keySelector.Key, list => list.ToList());
				return reData;
			}
		}

		/// <summary>
		/// Same grouping as GetRelativeBaseInfo, but the module is found through its bill type, and
		/// the module's ID is returned through configModuleID.
		/// </summary>
		public Dictionary<TableBaseInfo, List<RelativeBaseInfo>> GetRelativeBaseInfoByBillType(BillType billType, out string configModuleID)
		{
			configModuleID = "";
			string sql = @"
                    SELECT uf.ConfigModuleID,rinfo.RelationField
                        , rinfo.FromTable
                        , ufName.UserDefineColumnName
                        ,rinfo.FromColumn
                    FROM dbo.Sys_Column_UserDefine uf
                    LEFT JOIN dbo.Sys_Column_ConfigMoudle scc ON uf.ConfigModuleID = scc.ConfigModuleID
                    LEFT JOIN Sys_Column_UserDefineDisplayName ufName ON uf.ColumnID= ufName.ColumnID
                    LEFT JOIN Sys_Column_RelativeBaseInfo rinfo ON uf.FromColumnID= rinfo.FromColumnID
                    WHERE uf.IsDisplay= 1
                        AND uf.FromColumnID>0
                        AND scc.BillType=@billType AND scc.DetailPart=0 AND uf.DetailPart=0 ";
			using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				var dbParam = new SqlDbParameters();
				dbParam.Add("@billType", (int)billType);
				var reader = conn.Query<RelativeBaseInfoEx>(sql, dbParam);
				// configModuleID stays empty when no row matches. When rows from several modules
				// match, they are all grouped together, but only the first row's ID is reported.
				if (reader != null && reader.Count() > 0)
				{
					configModuleID = reader.First().ConfigModuleID;
				}
				// Cast needs each RelativeBaseInfoEx to be a RelativeBaseInfo, or it throws
				// InvalidCastException while the rows are enumerated.
				var reData = reader.Cast<RelativeBaseInfo>().GroupBy(item =>
				{
					return new TableBaseInfo
					{
						TBName = item.FromTable.ToLower(),
						Type = item.FromColumn.ToLower()
					};
				}).ToDictionary(keySelector => keySelector.Key, list => list.ToList());
				return reData;
			}
		}

	}
}
