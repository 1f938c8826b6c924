/*
 * A memory-backed data provider for price-policy queries, built on MemoryDataProviderBase with
 * PmPriceInfoPageParams. The constructor passes the session connection string and the parameter
 * object to the base and keeps the same object. SetQueryParams overwrites that object's fields
 * from a new argument. Query turns the current values into parameters for QP_GP_Priceinfo and
 * returns the resulting table.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.PageRefrences;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.DataSources
{
    /// 查询分公司类型价格政策 
    [Serializable]
    public class PmPriceInfoDataSource : MemoryDataProviderBase<PmPriceInfoPageParams>
    {
        public PmPriceInfoDataSource(PmPriceInfoPageParams queryParams) :
             base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
            // Keeps the caller's object itself rather than a copy, so later writes made by
            // SetQueryParams are also visible to whoever passed it in.
            this.queryParams = queryParams;
        }

        public override void SetQueryParams(PmPriceInfoPageParams argument)
        {
            // Copies field by field into the existing object instead of replacing it; every listed
            // field is overwritten, even with null or default values from argument.
            this.queryParams.Units = argument.Units;
            this.queryParams.Pid = argument.Pid;
            this.queryParams.BrandID = argument.BrandID;
            this.queryParams.Pcid = argument.Pcid;
            this.queryParams.Usercode = argument.Usercode;
            this.queryParams.Entrycode = argument.Entrycode;
            this.queryParams.Standard = argument.Standard;
            this.queryParams.Type = argument.Type;
            this.queryParams.Area = argument.Area;
            this.queryParams.Unit = argument.Unit;
            this.queryParams.ShowStop = argument.ShowStop;
            this.queryParams.Sortfield = argument.Sortfield;
            this.queryParams.Sorttype = argument.Sorttype;
            this.queryParams.Displayzero = argument.Displayzero;
            this.queryParams.PriceType = argument.PriceType;
            this.queryParams.MaxPrice = argument.MaxPrice;
            this.queryParams.MinPrice = argument.MinPrice;
            this.queryParams.Kid = argument.Kid;
          
        }

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters pdRequest = new SqlDbParameters();

            // The operator id comes from the session, not from the page parameters.
            pdRequest.Add("@OperatorID", SessionManager.EID);
            pdRequest.Add("@Units", this.queryParams.Units);
            pdRequest.Add("@Pid", this.queryParams.Pid);
            // BrandID is the only value passed through AsEmptyTrimIfNull; the others go to the
            // procedure as they are, nulls included.
            pdRequest.Add("@BrandID", this.queryParams.BrandID.AsEmptyTrimIfNull());
            pdRequest.Add("@PCId", this.queryParams.Pcid);
            pdRequest.Add("@UserCode", this.queryParams.Usercode);
            pdRequest.Add("@entrycode", this.queryParams.Entrycode);
            pdRequest.Add("@standard", this.queryParams.Standard);
            pdRequest.Add("@type", this.queryParams.Type);
            pdRequest.Add("@area", this.queryParams.Area);
            pdRequest.Add("@unit", this.queryParams.Unit);
            pdRequest.Add("@displayzero", this.queryParams.Displayzero);
            // Sortfield and Sorttype from the parameters are not sent; the procedure always
            // receives "UserCode" and "ASC".
            pdRequest.Add("@SortField", "UserCode");
            pdRequest.Add("@SortType", "ASC");
            pdRequest.Add("@ShowStop", this.queryParams.ShowStop);
            pdRequest.Add("@priceType", this.queryParams.PriceType);
            pdRequest.Add("@MaxPrice", this.queryParams.MaxPrice);
            pdRequest.Add("@MinPrice", this.queryParams.MinPrice);
            pdRequest.Add("@kid", this.queryParams.Kid);
            DataTable dt = new DataTable();
            // The context comes from the base's DbContextFactory and is disposed right after the
            // table is filled; the empty DataTable created above is replaced by the query result.
            using (var dataContext = DbContextFactory.Create())
            {
                 dt = dataContext.QueryDataTable("QP_GP_Priceinfo", pdRequest, commandType: CommandType.StoredProcedure, buffered: true);
            }
            return dt;
        }


    }

    
}
