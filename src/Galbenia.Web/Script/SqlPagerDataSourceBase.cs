/*
 * Pages SQL query results for a grid. Subclasses fill a SqlPagerParams in DoPrepare, and
 * GetItemList turns it into a page query for MySQL or SQL Server 2000. The rows are returned in
 * the shape chosen by the optional tree, after-load and after-select interfaces. The row count and
 * summary data are computed once and kept in itemCount and sumCache until the parameters change or
 * the cache is invalidated.
 */
namespace Galbenia.Web.Script {
	using System;
	using Galbenia.Web.DataSources;

	[Serializable]
	public abstract class SqlPagerDataSourceBase : CustomDbPagerDataSource, IPagerDataSourceServerBinding, IPagerDataSourceSupportsShowAll, IPagerDataSourceGetQueryParams {
		/// <summary>
		/// -1 means the count is not known yet; GetItemCount recomputes it while the value is
		/// negative.
		/// </summary>
		private int itemCount = -1;
		//缓存的求和数据，类型是HashObject
		private IHashObject sumCache;
		
		/// <summary>
		/// Both flags are NonSerialized, so after deserialization they read false until they are
		/// set again.
		/// </summary>
		[NonSerialized]
		private bool serverBinding;
		[NonSerialized]
		private bool showAll;

		protected SqlPagerDataSourceBase(string connectionString) : base(connectionString) {
		}

		protected SqlPagerDataSourceBase() : base("") { }

		public override void SetQueryParams(IHashObject queryParams) {
			base.SetQueryParams(queryParams);
			// New parameters change the result set, so the cached count and sums are discarded.
			this.itemCount = -1;
			this.sumCache = null;
		}

		public override void InvalidateCache() {
			base.InvalidateCache();
			this.itemCount = -1;
			this.sumCache = null;
		}

		public override void SetFilter(DataFilter filter) {
			// Once a count is cached, a null filter is ignored, and the current filter and count
			// are kept.
			if (this.itemCount > -1 && filter == null) return;
			base.SetFilter(filter);
		}

		/// <summary>
		/// Returns the prefix plus the AND-joined filter SQL, or an empty string when there is no
		/// filter or it has no items. Any non-null filter invalidates the cached count and sums,
		/// even an empty one. Example: prefix " where " with one item a=1 gives " where (a=1)".
		/// </summary>
		public string GetFilterClause(DbHelper dbHelper, string prefix = "") {
			if (this.Filter == null) return "";
			this.InvalidateCache();
			if (this.Filter.Items.Length == 0) return "";
			return string.Format("{0}{1}", prefix, this.Filter.ToString(dbHelper));
		}

		public override int GetItemCount() {
			// The count is resolved in this order. First, DoSum may report it along with the sums.
			// If DoSum leaves -1, DoPrepareCount may put a count query in SelectClause. If that is
			// empty too, the normal select is wrapped as select count(*) from (...) __a. Without a
			// connection string only DoSum is asked, so the count can stay -1.
			if (this.itemCount < 0) {
				if (!string.IsNullOrWhiteSpace(this.ConnectionString)) {
					using (DbHelper dbHelper = this.CreateDbHelper()) {
						this.sumCache = this.DoSum(dbHelper, out this.itemCount);
						if (this.itemCount < 0) {
							SqlPagerParams pagerParams = new SqlPagerParams(0, 0);
							this.DoPrepareCount(dbHelper, pagerParams);

							string sql = pagerParams.SelectClause;
							if (string.IsNullOrEmpty(sql)) {
								this.InternalPrepare(dbHelper, pagerParams);
								sql = "select count(*) from (" + pagerParams.SelectClause + ") __a";
							}
							this.itemCount = Convert.ToInt32(dbHelper.ExecuteScalerSQL(sql));
						}
					}
				}
				else {
					this.sumCache = this.DoSum(null, out this.itemCount);
				}
			}
			return this.itemCount;
		}

		protected IHashObject GetSumData() {
			// Computing the sums also overwrites itemCount with whatever DoSum reports, possibly
			// -1.
			if (this.sumCache == null) {
				if (!string.IsNullOrWhiteSpace(this.ConnectionString)) {
					using (DbHelper dbHelper = this.CreateDbHelper()) {
						this.sumCache = this.DoSum(dbHelper, out this.itemCount);
					}
				}
				else {
					this.sumCache = this.DoSum(null, out this.itemCount);
				}
			}
			return this.sumCache;
		}

		public abstract object GetQueryParams();

		protected virtual void DoPrepareCount(DbHelper dbHelper, SqlPagerParams pagerParams) {
		}

		/// <summary>
		/// By default no count and no sums are reported, which sends GetItemCount on to its count
		/// query.
		/// </summary>
		protected virtual IHashObject DoSum(DbHelper dbHelper, out int itemCount) {
			itemCount = -1;
			return null;
		}

		protected abstract void DoPrepare(DbHelper dbHelper, SqlPagerParams pagerParams);

		void IPagerDataSourceServerBinding.SetServerBinding(bool value) {
			this.serverBinding = value;
		}

		void IPagerDataSourceServerBinding.SetShowAll(bool value) {
			this.showAll = value;
		}

		/// <summary>
		/// Requires either a select or a ready-made limit select after DoPrepare. SQL Server 2000
		/// additionally needs PrimaryField for its not-in subquery.
		/// </summary>
		private void InternalPrepare(DbHelper dbHelper, SqlPagerParams pagerParams) {
			this.DoPrepare(dbHelper, pagerParams);
			if (string.IsNullOrEmpty(pagerParams.SelectClause) && string.IsNullOrEmpty(pagerParams.LimitSelectClause))
				throw new MissingAttributeException("数据源参数.SelectClause");
			if (dbHelper.DbType == DbType.Sql2000 && string.IsNullOrEmpty(pagerParams.PrimaryField))
				throw new MissingAttributeException("数据源参数.PrimaryField");
		}

		public override object GetItemList(int first, int count) {
			if (string.IsNullOrWhiteSpace(this.ConnectionString)) {
				return null;
			}
			using (DbHelper dbHelper = CreateDbHelper()) {
				SqlPagerParams pagerParams = new SqlPagerParams(first, count);
				InternalPrepare(dbHelper, pagerParams);
				// In a partial refresh, a missing limit select is set to the plain select, so
				// InternalLimitSql returns it unchanged and no paging is added.
				if (this.IsPartialRefresh && string.IsNullOrEmpty(pagerParams.LimitSelectClause)) {
					pagerParams.LimitSelectClause = pagerParams.SelectClause;
				}

				string sql = InternalLimitSql(first, count, dbHelper, pagerParams);
				// The result shape is chosen in order: tree loading first, then the after-load
				// DataTable path, then the plain or after-select list.
				if (this is ITreeGridDataLoad) {
					return ((ITreeGridDataLoad)this).DoPrepareData(dbHelper, pagerParams, sql);
				}
				if (this is ISqlPagerDataAfterLoad) {
					return GetPagerDataAfterLoad(dbHelper, pagerParams, sql, count);
				}

				return GetPagerDataAfterSelect(dbHelper, pagerParams, sql);
			}
		}

		private string InternalLimitSql(int first, int count, DbHelper dbHelper, SqlPagerParams pagerParams) {
			string sql = pagerParams.LimitSelectClause;
			// A limit select supplied by the subclass is used verbatim for any database type.
			if (!string.IsNullOrEmpty(sql)) return sql;
			if (dbHelper.DbType == DbType.MySql) {
				string orderClause = pagerParams.OrderClause;
				// A leading space is added to the order clause so that it does not run into the
				// select text.
				if (orderClause != null && !orderClause.StartsWith(" ")) {
					orderClause = " " + orderClause;
				}
				sql = pagerParams.SelectClause + orderClause;
				// Show-all or a negative count returns all rows. Example: first 20 and count 10
				// append " limit 20,10", giving rows 21 to 30.
				if (!this.showAll && !(count < 0)) {
					sql = sql + " limit " + first + "," + count;
				}
			}
			else if (dbHelper.DbType == DbType.Sql2000) {
				// This paging needs a bounded page, so show-all and negative counts throw.
				if (this.showAll || count < 0) {
					throw new NotImplementedException();
				}
				// Takes the top first+count rows in order, then excludes those whose key is among
				// the top first rows. Example: first 20 and count 10 take the top 30 and drop the
				// keys of the top 20, leaving rows 21 to 30.
				int newCount = first + count;
				sql = string.Concat(
					new object[]{
							"select * from   (select top ",
							newCount,
							" * from (\r\n",
							pagerParams.SelectClause,
							"\r\n) __end ",
							pagerParams.OrderClause,
							") __result\r\n"
						}
				);
				if (first > 0) {
					sql = string.Concat(
						new object[]{
								sql,
								" where ",
								pagerParams.PrimaryField,
								" not in    (select top ",
								first,
								" ",
								pagerParams.PrimaryField,
								" from (\r\n",
								pagerParams.SelectClause,
								"\r\n) __start ",
								pagerParams.OrderClause,
								")",
								pagerParams.OrderClause
							}
					);
				}
			}
			else {
				// Other database types throw unless the subclass supplies LimitSelectClause.
				throw new InvalidOperationException();
			}
			return sql;
		}

		private object GetPagerDataAfterSelect(DbHelper dbHelper, SqlPagerParams pagerParams, string sql) {
			// Without server binding or an after-select hook, the rows go straight to an item
			// list. Otherwise a hash-object list is built, so the hook can modify it and it can be
			// returned as it is.
			if (!this.serverBinding && !(this is ISqlPagerDataAfterSelect)) {
				return dbHelper.ExecuteItemList(sql);
			}
			else {
				IHashObjectList list = dbHelper.Select(sql);
				if (this is ISqlPagerDataAfterSelect) {
					((ISqlPagerDataAfterSelect)this).AfterSelect(dbHelper, pagerParams, list);
				}
				return list;
			}
		}

		private object GetPagerDataAfterLoad(DbHelper dbHelper, SqlPagerParams pagerParams, string sql, int count) {
			System.Data.DataTable result = dbHelper.ExecuteSQL(sql);
			((ISqlPagerDataAfterLoad)this).AfterLoad(dbHelper, pagerParams, result);
			// A negative count means all rows, so it is replaced by the table's row count before
			// conversion; with server binding, the DataTable itself is returned.
			if (count < 0) count = result.Rows.Count;
            return this.serverBinding ? result : DbHelper.DataTableToItemList(result, 0, count);
		}
	}
}
