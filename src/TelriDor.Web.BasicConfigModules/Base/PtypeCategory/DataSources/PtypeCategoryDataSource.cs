/*
 * Supplies the product category tree grid with rows from the Web_PtypeCategorySelector stored
 * procedure, in two forms: an in-memory provider that exposes its tree layout through fixed
 * properties, and a database tree source that gets the same layout through its base constructor.
 * Both link rows by typeid to parid with "00000" as the root value. Both return an empty table
 * without touching the database when no query parameters are set.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Dtos;
using System.Data;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory.DataSources
{
  [Serializable]
  public class PtypeCategoryDataSource : MemoryDataProviderBase<PtypeCategoryPageParams>, ITreeGridPagerDataSource
  {
    public PtypeCategoryDataSource(PtypeCategoryPageParams argument):base(ConnectionUtils.GetSessionConnectionString,argument) { }
    #region ITreeGridPagerDataSource成员
    /// <summary>
    /// The tree keys are fixed, and the setters discard assigned values, so the grid always links
    /// rows by typeid to parid.
    /// </summary>
    public string ExpandIDField
    {
      get { return "typeid"; }
      set { }
    }

    public string ExpandParentIDField
    {
      get { return "parid"; }
      set { }
    }

    public object ExpandRootValue
    {
      get { return "00000"; }
      set { }
    }

    #endregion

    #region Override MemoryDataProviderBase

    public override void SetQueryParams(PtypeCategoryPageParams queryParams)
    {
      this.queryParams = queryParams;
    }

    protected override DataTable Query()
    {
      if (this.queryParams == null)
      {
        return new DataTable();
      }
      using (DbHelper db = base.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
      {
        // Unlike PtypeCategorySource, this query also passes @parid, set to the root value
        // "00000".
        db.AddParameter("@OperatorID", SessionManager.EID)
      .AddParameter("@Filter", queryParams.Filter)
      .AddParameter("@TypeId", queryParams.TypeID)
      .AddParameter("@ptypeid", queryParams.PID)
          .AddParameter("@parid", ExpandRootValue);
        return db.ExecuteProcedure("Web_PtypeCategorySelector");
      }
    }
    #endregion
  }

    [Serializable]
    public class PtypeCategorySource : DbTreeGridDataSource<PtypeCategoryPageParams>
    {

        /// <summary>
        /// Uses the same typeid, parid and "00000" layout as the class above, but hands it to the
        /// base class instead of exposing it as properties.
        /// </summary>
        public PtypeCategorySource(PtypeCategoryPageParams pageParams) : base("typeid", "parid", "00000")
        {
            queryParams = pageParams;
        }

        #region Override DbPagerDataSource<TQueryParams>
        protected override DataTable DoQuery()
        {
            if (queryParams == null)
            {
                return new DataTable();
            }
            using (DbHelper db = base.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                db.AddParameter("@OperatorID", SessionManager.EID)
                .AddParameter("@Filter", queryParams.Filter)
                .AddParameter("@TypeId", queryParams.TypeID)
                .AddParameter("@ptypeid", queryParams.PID);
                return db.ExecuteProcedure("Web_PtypeCategorySelector");
            }

        }
        #endregion
    }
}
