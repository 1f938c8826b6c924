/*
 * In-memory pager data source for the barcode summary list. Query runs Web_QueryPtypeMultiCode
 * with the session operator and the DTO's filters, and returns a DataTable. It passes true as the
 * base's third argument, where the line source passes false.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core;
using TelriDor.Web.BasicConfigModules.Base.PtypeDbm.Dtos;
using Newtonsoft.Json;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDbm.DataSources
{
    [Serializable]
    public class PTypeDbmSetPagerDataSource : MemoryDataProviderBase<PTypeDbmSetDto>
    {
        public PTypeDbmSetPagerDataSource(PTypeDbmSetDto queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            
        }    

        /// <summary>
        /// The stored DTO is swapped for the new argument as a whole.
        /// </summary>
        public override void SetQueryParams(PTypeDbmSetDto argument)
        {
                base.queryParams = argument;
        
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {
            using (var dct = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperatorID", SessionManager.EID);
                // ParID falls back to "00000" when it is null or empty. For example, "" and null
                // both send "00000", while "00012" is sent unchanged.
                param.Add("@PParId", string.IsNullOrEmpty(queryParams.ParID) ? "00000" : queryParams.ParID);
                param.Add("@BtypeId", queryParams.BId);
                param.Add("@PtypeId", queryParams.PTypeID);
                    // The B user code is always empty, so only BId and BFullName filter the B
                    // side.
                    param.Add("@BUserCode", "");
                    param.Add("@BFullName", queryParams.BFullName);
                    param.Add("@PUserCode", queryParams.UserCode);
                    param.Add("@PFullName", queryParams.FullName);
                    // IfTree is always 1.
                    param.Add("@IfTree", 1);
                return dct.QueryDataTable("Web_QueryPtypeMultiCode", param, null, null, CommandType.StoredProcedure);

            
            }
        }
    }
}
