/*
 * Supplies material search rows for a selector by running the Web_MaterialSearch stored procedure
 * with the current MaterialDataParam values. SetQueryParams replaces the whole parameter object,
 * and Query reads whichever object is held at the moment it runs.
 */
using System;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.PageParam;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class MaterialDataProvider : MemoryDataProviderBase<MaterialDataParam>
    {
        public MaterialDataProvider(MaterialDataParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        { 
        }

        public override void SetQueryParams(MaterialDataParam argument)
        {
            this.queryParams = argument;
        }

        /// <summary>
        /// Opens a context from the IoC-resolved factory for this call only and disposes it before
        /// the table is returned. The nullable Muid and Mqty are handed to the parameter list as
        /// they stand.
        /// </summary>
        protected override DataTable Query()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@pid", this.queryParams.Pid);
                parameters.Add("@bomtype", this.queryParams.BomType);
                parameters.Add("@uid", this.queryParams.Muid);
                parameters.Add("@mqty", this.queryParams.Mqty);
                parameters.Add("@cid", this.queryParams.Cid);
                parameters.Add("@id", this.queryParams.Id);
                var ds = db.QueryDataTable("Web_MaterialSearch", parameters);
                return ds;
            }
        }
    }

    [Serializable]
    public class MaterialDataParam
    {
        public int Pid { get; set; }
        public int BomType { get; set; }
        public int? Muid { get; set; }
        public decimal? Mqty { get; set; }
        public int Cid { get; set; }

        public int Id { get; set; }

    }
}
