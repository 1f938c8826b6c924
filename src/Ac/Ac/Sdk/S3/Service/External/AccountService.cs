/*
 * Searches accounts by code or full name and returns each with its currency and unit codes and
 * names; Test returns a string built from the current time.
 */
using Tallenex.Sdk.S3.Model;
using Ac.Sdk.S3.Model.Request.External;
using Ac.Model.System;
using Ac.Sdk.S3.Model.Response.External;
using Ac.Sdk.S3.Model;

namespace Ac.Sdk.S3.Service.External;

/// <summary>
/// 科目接口实现
/// </summary>
public class AccountService : IService.External.IAccountService
{
    /// <summary>
    /// 科目查询接口
    /// </summary>
    /// <param name="request">科目查询请求参数</param>
    /// <returns></returns>
    public ApiResult<List<ResponseAccountQuery>> Query(RequestAccountQuery request)
    {
        // Null or blank text becomes empty, and any other text is trimmed.
        request.Text = request.Text.IsNullOrWhiteSpace() ? string.Empty : request.Text.Trim();
        System.Text.StringBuilder str = new System.Text.StringBuilder(1000);
        // The left joins keep accounts that have no currency or unit, and ISNULL turns their
        // missing codes and names into empty strings. where 1=1 lets every filter start with and.
        str.Append(@"  SELECT ISNULL( b.UserCode,'') as CurrencyCode , ISNULL( b.FullName,'') as CurrencyName ,
            ISNULL( c.UserCode,'') as UnitCode , ISNULL( c.FullName,'') as UnitName ,
            a.* FROM Ac_Bas_Account a 
            left join Ac_Currency b on a.ValidCid = b.CID
            left join Bas_PType_Unit c on a.UnitId = c.UID
            where 1=1 ");
        // 查询条件
        if (!request.Text.IsNullOrWhiteSpace())
        {
            // The text matches anywhere in the code or full name, e.g. 10 becomes %10%; empty text
            // skips this clause.
            str.Append(" and ( a.UserCode like @Text or a.FullName like @Text ) ");
        }
        // Unless IsStop is set, stopped accounts are left out; unless IsParent is set, only
        // accounts with no children are returned.
        if (!request.IsStop)
        {
            str.Append(" and a.isstop = 0 ");
        }
        if (!request.IsParent)
        {
            str.Append(" and a.SonNum = 0 ");
        }
        var param = new { Text = $"%{request.Text}%" };
        var data = DbManger.Ado.SqlQuery<ResponseAccountQuery>(str.ToString(), param);
        return new ApiResult<List<ResponseAccountQuery>>(data);
    }

    /// <inheritdoc/>
    public string Test()
    {
        return $"{DateTime.Now.ToString("调用Ac.Sdk.S3 IAccountService.Test 接口 ：返回 yyyy-MM-dd HH:mm:ss:ffff")}";
    }
}
