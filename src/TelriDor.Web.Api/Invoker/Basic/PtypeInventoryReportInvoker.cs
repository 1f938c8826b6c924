/*
 * Returns stock rows for a caller-supplied list of product and warehouse codes, one page at a
 * time, from a stored procedure. Execute sends the "getptypeinventorylist" method to
 * GetPtypeInventoryList. That method reads the request body and calls GetApiPtypeInventoryList,
 * which loads the codes into a DataTable and runs the procedure with the paging values. It then
 * reads the total back through an output parameter. The rows and the total are returned together
 * in the response data.
 */
namespace TelriDor.Web.Api.Invoker.Basic
{
    using Galbenia.Dependency;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using TelriDor.Web.Api.Dto;
    using TelriDor.DbConnection;
    using System.Data;
    using System.Linq;
    using TelriDor.Web.Api.Invoker.Dto.PtypeRepertory;
    using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
    using TelriDor.Web.Api.OtherParameterTask;
    using Newtonsoft.Json;

    public class PtypeInventoryReportInvoker : BasicInvoker
    {
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var response = new ApiResponse(ApiCode.NULL);

            // The method name is lower-cased before matching. Any unmatched name returns the
            // initial ApiCode.NULL response unchanged.
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "getptypeinventorylist":
                    response = this.GetPtypeInventoryList();
                    break;
            }
            return response;
        }


        /// <summary>
        /// 库存查询
        /// </summary>
        /// <returns></returns>
        private ApiResponse GetPtypeInventoryList()
        {
            try
            {
                int count = 0;

                var btypeApp = IocManager.Resolve<TelriDor.Web.BasicConfigModules.Application.Services.Btype.IBtypeAppService>();
                // A missing or empty body falls back to a new ApiPtypeInventoryList, whose input
                // list starts empty. The procedure then receives a table with zero rows and page
                // values of 0.
                var apiPtypeInventoryList = ConvertEntity<ApiPtypeInventoryList>(ApiParameter.Body) ?? new ApiPtypeInventoryList();
                var apiPtypeInventoryOutPut = this.GetApiPtypeInventoryList(apiPtypeInventoryList, out count);
                var listResult = new ApiResultData
                {
                    DetailList = apiPtypeInventoryOutPut,
                    CountRows = count
                };

                // The JSON round trip turns the typed ApiResultData into a Dictionary<string,
                // object> for the response payload.
                var dataDto = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(listResult));

                return new ApiResponse(ApiCode.SUCCESS, "查询库存列表成功！", dataDto);
            }
            catch (Exception ex)
            {
                // Every exception from the lookup or the query ends here: only the message is
                // logged and echoed back, with the GetBtypeInfoException code.
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "查询库存列表成功失败，请确认后重试！失败原因：" + ex.Message);
            }
        }

        /// <summary>
        /// 查询库存
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="rowCount">总行数</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public List<ApiPtypeInventoryOutPut> GetApiPtypeInventoryList(ApiPtypeInventoryList dto, out int rowCount)
        {
            var dbContextFactory = IocManager.Resolve<IDbContextFactory>();
            using (var _context = dbContextFactory.Create())
            {
                var ptypeListTable = new DataTable();
                ptypeListTable.Columns.Add("pusercode");
                ptypeListTable.Columns.Add("pfullname");
                ptypeListTable.Columns.Add("kusercode");
                ptypeListTable.Columns.Add("kfullname");

                // If the body sets ApiPtypeInventoryInputList to null explicitly, this foreach
                // throws, and the caller's catch turns that into an error response.
                foreach (var item in dto.ApiPtypeInventoryInputList)
                {
                    // Values are added by position, so their order must match the four columns
                    // added above.
                    ptypeListTable.Rows.Add(item.PUserCode, item.PFullName, item.KUserCode, item.KFullName);
                }

                var parameters = new SqlDbParameters();
                parameters.Add("@PTypeList", ptypeListTable);
                // Page size and number are passed through unchecked; zero or negative values reach
                // the procedure as sent.
                parameters.Add("@intPageSize", dto.intPageSize);
                parameters.Add("@intPageNo", dto.intPageNo);
                parameters.Add("@intTotalCount", 0, DbType.Int32, ParameterDirection.Output);
                // ToList reads every row while the context is still open and before the output
                // parameter is read below.
                var execResult = _context.Query<ApiPtypeInventoryOutPut>("Web_ApiPtypeInventoryBatch", parameters, commandType: CommandType.StoredProcedure)
                    .ToList();

                // rowCount gets whatever the procedure wrote to @intTotalCount.
                // GetPtypeInventoryList reports it as CountRows.
                rowCount = parameters.Get<int>("@intTotalCount");
                return execResult;
            }
        }

    }
}
