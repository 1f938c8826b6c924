/*
 * Returns a paged list of bill business types by running the Web_OtherBillOperation stored
 * procedure. GetOtherTypeList converts the body into OtherBillInput. GetOtherbillList turns that
 * input into procedure parameters and reads both the rows and the output row count. The result is
 * wrapped in ApiResultData and round-tripped through JSON into a dictionary for the response.
 * Failures are logged and returned as an error response carrying the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using Newtonsoft.Json;
using JalviTec.ORM;

namespace TelriDor.Web.Api.Invoker.Basic
{
    public class OtherBillOperationInvoker : BasicInvoker
    {

        protected override ApiResponse Execute(ApiParameter apiParameter) 
        {
            ApiResponse response = new ApiResponse(ApiCode.NULL);

            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "gettypelist":

                    response = this.GetOtherTypeList();

                    break;

                default:
                    break;

            }

            return response;
        }

        private ApiResponse GetOtherTypeList()
        {
            try
            {
                int intCount = 0;
                // A null conversion result is replaced by a default input, whose BillType 0
                // selects the empty bill-type filter and whose page number and size are both 0.
                OtherBillInput otherInput = this.ConvertEntity<OtherBillInput>(ApiParameter.Body)??new OtherBillInput();
                var details = this.GetOtherbillList(otherInput,out intCount);
               
                
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData { DetailList = details,  CountRows = intCount }));

                return new ApiResponse(ApiCode.SUCCESS, "获取业务类别列表成功！", data);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取业务类别列表失败，请确认后重试！失败原因：" + ex.Message);

            }


        }
        private List<OtherBillDto> GetOtherbillList(OtherBillInput input,out int intRowCount)
        {

            var sqlDbParameters = new SqlDbParameters();

            sqlDbParameters.Add("@SID", 2);

            // BillType picks the procedure's type filter: 201 sends "INTYPE", 202 sends "OUTTYPE",
            // and anything else, such as 0 from a default input, sends an empty string.
            if (input.BillType == 201)
            {
                sqlDbParameters.Add("@BillType", "INTYPE");
            }
            else if (input.BillType == 202)
            {
                sqlDbParameters.Add("@BillType", "OUTTYPE");

            }
            else
            {
                sqlDbParameters.Add("@BillType", "");
            }
            // The operator id comes from the current session, not from the request body.
            sqlDbParameters.Add("@OperatorId", SessionManager.EID);
            sqlDbParameters.Add("@Serch", input.Filter.AsEmptyIfNull());
            sqlDbParameters.Add("@intPageNo", input.intPageNo);
            sqlDbParameters.Add("@intPageSize", input.intPageSize);
            // The row count is declared as an Int32 output parameter so the procedure can return
            // the total alongside the page of rows.
            sqlDbParameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);

            using (var dbContext = IocManager.Resolve<IDbContextFactory>().Create())
            {
                var details = dbContext.Query<OtherBillDto>("Web_OtherBillOperation", sqlDbParameters, null, true, null, CommandType.StoredProcedure).ToList();
                // The output value is read only after ToList has consumed the result set, since
                // ADO.NET fills output parameters once the reader is closed.
                intRowCount = sqlDbParameters.Get<int>("@intRowCount");
                return details;
            }
        }

        public class OtherBillInput
        {
            public int BillType { get; set; }
            public string Filter { get; set; }
            public int intPageNo { get; set; }
            public int intPageSize { get; set; }
        }

        public class OtherBillDto
        {
            public int ID { get; set; }
            public string FullName { get; set; }
            public int aid1 { get; set; }
            public int aid { get; set; }
            public int inouttype { get; set; }
            public string inouttypename { get; set; }
            public string atypecode { get; set; }
            public string atypename { get; set; }
            public string atypecode1 { get; set; }
            public string atypename1 { get; set; }
            public int Deleted { get; set; }
            public int Deleted1 { get; set; }
        }
    }
}
