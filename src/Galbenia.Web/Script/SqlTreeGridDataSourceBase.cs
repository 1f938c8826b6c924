/*
 * Loads tree data for a grid. The page query supplies the top rows, then the children of each row
 * are fetched recursively through DoPrepareChildData and appended after the top rows in one flat
 * list.
 */
namespace Galbenia.Web.Script {
	using System;

	[Serializable]
	public abstract class SqlTreeGridDataSourceBase : SqlPagerDataSourceBase, ITreeGridPagerDataSource, ITreeGridDataLoad {
		protected SqlTreeGridDataSourceBase(string connectionString, string expandIDField, string expandParentIDField, object expandRootValue) : base(connectionString) {
			// All three expand settings are required; an empty field name or a null root value
			// throws.
			if (string.IsNullOrEmpty(expandIDField) || string.IsNullOrEmpty(expandParentIDField) || expandRootValue == null) {
				throw new Exception("SqlTreeGridDataSourceBase必须指定expandIDField、expandParentIDField、expandRootValue参数，不能为空.");
			}
			this.ExpandIDField = expandIDField;
			this.ExpandParentIDField = expandParentIDField;
			this.ExpandRootValue = expandRootValue;
		}

		public string ExpandIDField {
			get;
			set;
		}

		public string ExpandParentIDField {
			get;
			set;
		}

		public object ExpandRootValue {
			get;
			set;
		}

		public object DoPrepareData(DbHelper dbHelper, SqlPagerParams pagerParams, string sql) {
			HashObjectList datalist = (HashObjectList)dbHelper.Select(sql);
			// The after-select hook runs on the top rows only. An after-load hook is rejected
			// because no DataTable is produced here.
			if (this is ISqlPagerDataAfterSelect) {
				((ISqlPagerDataAfterSelect)this).AfterSelect(dbHelper, pagerParams, datalist);
			} else if (this is ISqlPagerDataAfterLoad) {
				throw new Exception("ITreeGridDataLoad数据源下面，请将ISqlPagerDataAfterLoad接口改用ISqlPagerDataAfterSelect实现");
			}

			// Iterates a copy of the top rows, so that appending children to datalist does not
			// change the list being walked.
			HashObjectList loopList = new HashObjectList();
			loopList.AddRange(datalist);
			this.BindChildData(dbHelper, pagerParams, loopList, datalist);
			return datalist;
		}

		/// <summary>
		/// Appends each node's children, then recurses into them. For top rows A and B, where A has
		/// children a1 and a2, the list becomes A, B, a1, a2, the children of a1, the children of
		/// a2, then B's children. A null child list ends that branch.
		/// </summary>
		protected virtual void BindChildData(DbHelper dbHelper, SqlPagerParams pagerParams, IHashObjectList list, HashObjectList sourceList) {
			foreach (HashObject rootHash in list) {
				IHashObjectList childIList = DoPrepareChildData(dbHelper, pagerParams, rootHash);
				if (childIList == null) {
					continue;
				}
				sourceList.AddRange(childIList);

				BindChildData(dbHelper, pagerParams, childIList, sourceList);
			}
		}

		/// <summary>
		/// Returns null by default, so the tree holds only the top-level rows unless a subclass
		/// overrides this.
		/// </summary>
		public virtual IHashObjectList DoPrepareChildData(DbHelper dbHelper, SqlPagerParams pagerParams, HashObject rootHash) {
			return null;
		}

	}
}
