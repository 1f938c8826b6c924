/*
 * Defines the response envelope with a numeric code, a text code, a message and a result, plus
 * extensions that convert it to and from other result types and test it for success. Constructors
 * taking a text code set Code to -1. Those taking an ApiCode store both its numeric value and its
 * enum name.
 */
using System;
using Newtonsoft.Json;

namespace TelriDor.Web.Api.Dto
{
    /// <summary>
    /// 服务端返回对象
    /// </summary>
    [Serializable]
    public class ApiResponse
    {
        public int Code { get; set; }

        public string Code_Str { get; set; }

        public string Msg { get; set; } = string.Empty;

        public object Result { get; set; }


        public ApiResponse(string code_Str, string msg, object result)
        {
            this.Code = -1;

            this.Code_Str = code_Str;
            this.Msg = msg;


            this.Result = result;
        }


        public ApiResponse(string code_Str, string msg, string result)
        {
            this.Code = -1;
            this.Code_Str = code_Str;
            this.Msg = msg;
            this.Result = result;
        }

        public ApiResponse(ApiCode code, string msg, string result)
        {
            this.Code = (int)code;
            this.Code_Str = code.ToString();
            this.Msg = msg; 
            this.Result = result;
        }
        public ApiResponse(ApiCode code, string msg, object result)
        {
            this.Code = (int)code;
            this.Code_Str = code.ToString();
            this.Msg = msg;
            this.Result = result;
        }
        /// <summary>
        /// Result stays null with this overload.
        /// </summary>
        public ApiResponse(ApiCode code, string msg)
        {
            this.Code = (int)code;
            this.Code_Str = code.ToString();
            this.Msg = msg;
        }
        /// <summary>
        /// Msg is set to an empty string and Result stays null.
        /// </summary>
        public ApiResponse( ApiCode code)
        {
            this.Code = (int)code;
            this.Code_Str = code.ToString();
            this.Msg = "";
        }
    }


    public static class ApiResponseExtension
    {
        public static ExecuteResult ToExecuteResult(this ApiResponse response)
        {
            return new ExecuteResult(response.Code_Str, response.Code, response.Msg, response.Result);
        }

        public static ApiResponse ToResponse(this ResultInfo resultInfo)
        {
            if (resultInfo == null)
            {
                // A null ResultInfo becomes an "Error" response with Code -1 and no result.
                return new ApiResponse("Error","无结果返回", (string)null);
            }
            else
            {
                // Only the code and message carry over; Result is null.
                return new ApiResponse(resultInfo.Code, resultInfo.Msg, (string)null);
            }
        }
        public static ApiResponse ToResponse(this ResultOutput resultInfo)
        {
            if (resultInfo == null)
            {
                return new ApiResponse("Error", "无结果返回", (string)null);
            }
            else
            {
                // Unlike the ResultInfo overload, ResultData is carried over as the result object.
                return new ApiResponse(resultInfo.Code, resultInfo.Msg, (object)resultInfo.ResultData); 
            }
        }

        public static bool IsSuccess(this ApiResponse response)
        {
            // The comparison trims and upper-cases Code_Str, so " Success " counts as success. A
            // null response is not a success.
            return response != null &&
                   response.Code_Str.Trim().ToUpper() == "SUCCESS".Trim().ToUpper();
        }

        /// <summary>
        /// Only Result is serialized, not the envelope. A null response or a null Result yields an
        /// empty string rather than the JSON text "null".
        /// </summary>
        public static string ToResultJsonString(this ApiResponse response)
        {

            if (response == null)
            {
                return string.Empty;
            }

            if (response.Result == null)
            {
                return string.Empty;
            }
        
             
            return JsonConvert.SerializeObject(response.Result);
        }
         
    }
}
