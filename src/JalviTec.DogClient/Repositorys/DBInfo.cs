/*
 * Static entry points that open a short-lived repository on a given SqlSugar client and return one
 * piece of master or account database data. That data is the admin record by company ID or dog
 * number, version info, master config or account counts. Each call builds a new repository, so
 * nothing is kept between calls.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using JalviTec.DogClient.Dtos;
using JalviTec.DogClient.Entitys;
using JalviTec.DogClient.Utils;

namespace JalviTec.DogClient.Repositorys;

internal static class DBInfo
{
    /// <summary>
    /// 获取master对应的管理员
    /// </summary>
    /// <param name="masterDB"></param>
    /// <param name="companyID"></param>
    /// <returns></returns>
    public static FMD_RENSATRASysadminEntity? GetRensatraSysAdmin(this ISqlSugarClient masterDB, long companyID)
    {
       // Declared as an extension on ISqlSugarClient, so it can be called as
       // masterDB.GetRensatraSysAdmin(id). The dog-number overload is not an extension and is
       // called through DBInfo.
       return new FMD_RensatraSysAdminRepository(masterDB).QueryWithCompanyID(companyID);
    }

    /// <summary>
    /// 获取master对应的管理员
    /// </summary>
    /// <param name="masterDB"></param>
    /// <param name="dogNo"></param>
    /// <returns></returns>
    public static FMD_RENSATRASysadminEntity? GetRensatraSysAdmin(ISqlSugarClient masterDB, string dogNo)
    {
        return new FMD_RensatraSysAdminRepository(masterDB).QueryAsDogNo(dogNo);
    }

    /// <summary>
    ///  获取Master数据库账套版本信息
    /// </summary>
    /// <param name="masterDB"></param>
    /// <returns></returns>
    public static AccountVersion GetMasterAccountVersion(ISqlSugarClient masterDB)
    {
        // The product tag from the master config names the table to read; a tag of abc reads
        // fmd_abcinfo.
        string productTag = new FMD_SysConfigRepository(masterDB).QueryWithProductType();

        string tableName = $"fmd_{productTag}info";
        // ver and releasedate are mapped to the version and release date. ProductTag's field is
        // the productTag value behind a "{string}:" prefix instead of a column name.
        var selects = new List<SelectModel>()
        {
            new SelectModel(){AsName="version",FieldName="ver"},
             new SelectModel(){AsName="releasedate",FieldName="releasedate"},
            new SelectModel(){AsName="ProductTag",FieldName="{string}:"+productTag}
        };

        // Only the first row is used, and an empty table gives a new, empty AccountVersion.
        return masterDB.Queryable(tableName, "pt").Select(selects).Select<AccountVersion>().First() ?? new AccountVersion();
    }
    /// <summary>
    /// 获取账套信息
    /// </summary>
    /// <param name="accountDBClient"></param>
    /// <returns></returns>
    public static AccountVersion GetAccountVersion(ISqlSugarClient accountDBClient)
    {
        // Delegates to AccountRepository, which logs errors and returns an empty object instead of
        // throwing.
        return new AccountRepository(accountDBClient).GetAccountVersion();
    }

    /// <summary>
    /// 获取Master数据库配置信息
    /// </summary>
    /// <param name="masterDBClient"></param>
    /// <returns></returns>
    public static SysConfigDto? GetMasterConfig(ISqlSugarClient masterDBClient)
    {
        return new FMD_SysConfigRepository(masterDBClient).GetMasterConfig();
    }

    /// <summary>
    /// 获取账套数量
    /// </summary>
    /// <param name="masterDBClient"></param>
    /// <param name="companyID"></param>
    /// <returns></returns>
    public static AccountSummary GetAccountCount(ISqlSugarClient masterDBClient, long companyID)
    {
        return new FMD_AccountListRepository(masterDBClient).GetAccountCount(companyID);
    }
}
