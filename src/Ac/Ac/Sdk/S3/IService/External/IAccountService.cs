/*
 * Declares the external account contract: a parameterless Test returning a string, and Query,
 * which returns an ApiResult wrapping a list of accounts.
 */
using Tallenex.Sdk.S3.Model;
using Ac.Sdk.S3.Model;
using Ac.Sdk.S3.Model.Request.External;
using Ac.Sdk.S3.Model.Response;
using Ac.Sdk.S3.Model.Response.External;
using System.Collections.Generic;

namespace Ac.Sdk.S3.IService.External
{
    public interface IAccountService
    {
        string Test ();
        /// <summary>
        /// 查询科目
        /// </summary>
        /// <param name="request">查询科目查询参数</param>
        ApiResult<List<ResponseAccountQuery>> Query(RequestAccountQuery request);
    }
}
