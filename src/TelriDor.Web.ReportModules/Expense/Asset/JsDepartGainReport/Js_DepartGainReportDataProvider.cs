/*
 * Builds a report whose extra columns come in pairs and are paged sideways. The constructor and
 * SetQueryParams fill queryParams and the column paging settings. Query runs the
 * web_DepartGainReport stored procedure and keeps the result in table. ExpandColumn reads that
 * table's column names to build captions and pairs of data-field names. AddSummaryItems counts
 * matching Bas_Department rows under _customercount. ExpandColumn depends on Query having run
 * first; before that, table has no columns and nothing is added.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Data;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.ExpandColumn;

namespace TelriDor.Web.ReportModules.Expense.Asset.JsDepartGainReport {
	[Serializable]
	public class Js_DepartGainReportDataProvider : ExpandColumnProvider<Js_DepartGainReportPageParam> { 
		/// <summary>
		/// Holds the latest Query result; ExpandColumn reads column names only from here.
		/// </summary>
		DataTable table = new DataTable();
		//第一次开关
		public Js_DepartGainReportDataProvider(Js_DepartGainReportPageParam queryParams)
			: base(ConnectionUtils.GetSessionConnectionString, queryParams, true) {
			table = new DataTable();
			this.queryParams = queryParams;
			this.queryParams.OperatorID = SessionManager.EID;
			// Column layout: starting at index 7, every 2 columns form one group, and ExpandColumn
			// walks the table with these two values.
			this.CustomerCount = 2;
			this.ColumnPageIndex = 0;
			this.CustomerStartIndex = 7;
			// ColumnPageSize is replaced only by a positive value; 0 or a negative size keeps the
			// current setting.
			int pageSize = queryParams.ColumnPageSize;
			if(pageSize > 0) {
				this.ColumnPageSize = pageSize;
			}
			// type 1 marks the query as not the first; any other value, including the default 0,
			// marks it as first.
			if(queryParams.type == 1) {
				this.IsFirstQuery = false;
			} else {
				this.IsFirstQuery = true;
			}
		}

		/// <summary>
		/// <see cref="Galbenia.Web.Script.DbPagerDataSource{T}.Query"/>
		/// <remarks>e9就存储过程的改动,需要区分预览还是报表，预览的情况</remarks>
		/// </summary>
		protected override DataTable Query() {
			using(IDbContext context = IocInstance.Resolve<IDbContextFactory>(IocComponentName.MainFactory).Create()) {
				// Flag is overwritten here from IsReporting (1 when reporting, 0 otherwise), so
				// the value copied in SetQueryParams never reaches the procedure.
				if(this.IsReporting) {
					queryParams.Flag = 1;
				} else {
					queryParams.Flag = 0;
				}

				SqlDbParameters parameters = new SqlDbParameters();
				parameters.Add("@stypeid", queryParams.stypeid);
				parameters.Add("@dtypeid", queryParams.dtypeid);
				parameters.Add("@intBpageNo", queryParams.intBpageNo);
				parameters.Add("@OperatorID", queryParams.OperatorID);
				parameters.Add("@Flag", queryParams.Flag);
				parameters.Add("@startdate", queryParams.startdate);
				parameters.Add("@enddate ", queryParams.enddate);
				parameters.Add("@HideZero", queryParams.HideZero);
				parameters.Add("@itemLevel", queryParams.level);
				// @nPageColSize comes from the global DefaultRowCount setting, not from
				// ColumnPageSize.
				parameters.Add("@nPageColSize", Galbenia.Web.Script.Settings.DefaultRowCount);
				table = context.QueryDataTable("web_DepartGainReport", parameters, null, null, System.Data.CommandType.StoredProcedure, true);
				// The row count is recorded before the table is returned.
				SetItemCount(table.Rows.Count);
				return table;
			}
		}

		/// <summary>
		/// 设置合计
		/// </summary>
		private void SetSummary(DataTable dt) {
		}

		public override void ExpandColumn(ColumnExpandInfo info) {
			info.Name = "Customer";//客户一列
			string strCustomerCode = string.Empty;
			// Columns are visited from CustomerStartIndex in steps of CustomerCount; with 7 and 2
			// that is 7, 9, 11 and so on, and the second column of each pair is never read.
			for(int i = CustomerStartIndex; i < this.table.Columns.Count; i += this.CustomerCount) {
				string strColumnName = this.table.Columns[i].ColumnName;
				string strCustomerName = this.table.Columns[i].ColumnName;
				// Only a '|' after the first character splits the name into its text and a code. A
				// name without one reuses the code from the previous visited column, or "" for the
				// first.
				if(strColumnName.IndexOf('|') > 0) {
					strColumnName = strCustomerName.Substring(0, strColumnName.IndexOf('|'));
					strCustomerCode = strCustomerName.Substring(strCustomerName.IndexOf('|') + 1);
				}

				// The first four characters are dropped, so each visited name needs at least four
				// before any '|'. For example, "ABCDNorth|07" gives caption "North" and data
				// fields "期末金额North|07" and "本期发生额North|07".
				strColumnName = strColumnName.Substring(4);
				// A caption already present is skipped, so a repeated name adds one caption and
				// one pair of data fields only once.
				if(!info.Captions.Contains(strColumnName)) {
					info.Captions.Add(strColumnName);
					info.DataFields.Add("期末金额" + strColumnName + '|' + strCustomerCode);
					info.DataFields.Add("本期发生额" + strColumnName + '|' + strCustomerCode);
				}
			}
		}

		public override void AddSummaryItems(SummaryItemCollection items) {
			int cCount = 0;
			// With no query rows the database is not asked and _customercount is reported as 0.
			if(this.QueryData.Rows.Count > 0) {
				using(IDbContext context = IocInstance.Resolve<IDbContextFactory>(IocComponentName.MainFactory).Create()) {
					SqlDbParameters parameters = new SqlDbParameters();
					parameters.Add("@OperatorID", queryParams.OperatorID);
					// By default, count rows from F_BaseGetManDetailDType for the operator whose
					// Bas_Department row has sonnum 0 and a typeid other than '00000'.
					string strSql = "SELECT isnull(COUNT(*),0) AS count " + " FROM F_BaseGetManDetailDType(@OperatorID)"
						+ "a INNER join dbo.Bas_Department b ON a.DID = b.DID WHERE b.sonnum=0 AND b.typeid<>'00000'";
					// When dtypeid is given, only rows whose typeid starts with one of the values
					// f_split returns for that comma list are counted.
					if(!string.IsNullOrEmpty(queryParams.dtypeid)) {
						parameters.Add("@dtypeid", queryParams.dtypeid);
						strSql = "SELECT isnull(COUNT(*),0) AS count FROM F_BaseGetManDetailDType(@OperatorID) a"
						+ " INNER JOIN (SELECT * FROM  dbo.f_split(@dtypeid,',')) b ON left(a.typeid,len(b.a))=b.a"
						+ " INNER JOIN dbo.Bas_Department c  ON a.DID = c.DID WHERE c.sonnum = 0" + " AND a.typeid <> '00000'";
					}

					DataRow dr = context.ExecuteFirstRowSQL(strSql, parameters);
					if(dr != null) {
						// Convert.ToInt16 needs the count to fit in Int16, at most 32767; if no
						// row comes back, the count stays 0.
						cCount = Convert.ToInt16(dr["count"]);
					}
				}
			}

			items.Add("_customercount", cCount);
		}

		public override void SetQueryParams(Js_DepartGainReportPageParam argument)
		{
			// Any call here marks the query as not first, whatever type was.
			this.IsFirstQuery = false;
			queryParams.stypeid = argument.stypeid;
			queryParams.dtypeid = argument.dtypeid;
			queryParams.intBpageNo = argument.intBpageNo;
			// OperatorID is always taken from the session, never from the argument.
			queryParams.OperatorID = SessionManager.EID;
			queryParams.Flag = argument.Flag;
			queryParams.startdate = argument.startdate;
			queryParams.enddate = argument.enddate;
			queryParams.HideZero = argument.HideZero;
			queryParams.level = argument.level;
			int pageSize = argument.ColumnPageSize;
			if(pageSize > 0) {
				this.ColumnPageSize = pageSize;
			}
			// ColumnPageIndex is always copied, while ColumnPageSize changes only when positive.
			this.ColumnPageIndex = argument.ColumnPageIndex;
		}
	}

	[Serializable]
	public class Js_DepartGainReportPageParam : Core.Pages.PageBaseParams {
		/// <summary>
		/// The operator id is filled from the session as soon as the parameters are created.
		/// </summary>
		public Js_DepartGainReportPageParam()
			: base() {
			this.OperatorID = SessionManager.EID;
		}
		/// <summary>
		/// intBpageNo starts at 1 and ColumnPageSize at 5; int properties without an initializer
		/// start at 0.
		/// </summary>
		public int intBpageNo {
			get;
			set;
		} = 1;
		public int OperatorID {
			get;
			set;
		}
		public string stypeid {
			get;
			set;
		}
		public int SID {
			get;
			set;
		}
		public string dtypeid {
			get;
			set;
		}
		public string dfullname {
			get;
			set;
		}
		//0报表，1预览，-1 l查询定位SQL语句必须出现并加上EID
		public int Flag {
			get;
			set;
		}
		public string startdate {
			get;
			set;
		}
		public string enddate {
			get;
			set;
		}
		//上传客户表达式tempCstmName type=1
		public int type {
			get;
			set;
		}
		//会计期间
		public string period {
			get;
			set;
		}

		/// <summary>
		/// 获取客户一页的列数为查询客户一页的数据服务
		/// </summary>
		public int ColumnPageSize {
			get;
			set;
		} = 5;
		/// <summary>
		/// 列分页序号，用于查询客户一页数据
		/// </summary>
		public int ColumnPageIndex {
			get;
			set;
		}

		public int HideZero {
			get;
			set;
		}

		public int level {
			get;
			set;
		}
	}
}
