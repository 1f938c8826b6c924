namespace Galbenia.Web.Script {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// One condition of a grid filter, as an expression on the row's fields. NullFieldList and
	/// NotNullFieldList name the fields whose "= ''" / "<> ''" parts only apply to text columns.
	/// </summary>
	[Serializable]
	public sealed class DataFilterItem {
		public DataFilterItem() {
			this.NullFieldList = new List<string>();
			this.NotNullFieldList = new List<string>();
		}

		public DataFilterItem(string sqlExpr) : this() {
			this.SqlExpr = sqlExpr;
		}

		public string SqlExpr { get; set; }

		public List<string> NullFieldList { get; set; }

		public List<string> NotNullFieldList { get; set; }

		public bool IsValid {
			get { return !string.IsNullOrWhiteSpace(this.SqlExpr); }
		}

		public string GetSqlExpr(DbHelper db) {
			return this.SqlExpr;
		}
	}
}
