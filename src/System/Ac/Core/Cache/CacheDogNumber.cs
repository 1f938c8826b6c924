/*
 * Caches one DogNumber string per company ID in a lazily created dictionary that every caller
 * shares. Data looks up the current login's AccountID and, on a miss, queries the master database
 * and stores the result. Invalid drops a company's entry, so the next Data read for that company
 * queries again, and logs the notice.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;

namespace Ac.Core.Cache;

/// <summary>
/// 获取狗号缓存
/// </summary>
public static class CacheDogNumber
{
    /// <summary>
    /// 获取查询sql
    /// </summary>
    /// <returns></returns>
    private static string GetData()
    {
        string sql = string.Empty;
        var comID = LoginUserInfo.AccountID;

        sql = "SELECT DogNumber FROM fmd_Rwxsysadmin WHERE CompanyID = @CompanyID";

        // Because of the ?? string.Empty fallback, a company with no matching row is cached as an
        // empty string and is not queried again until Invalid removes it.
        return DbManger.MasterDb.Ado.GetString(sql, new SugarParameter("@CompanyID", comID)) ?? string.Empty;
    }

    /// <summary>
    /// Keyed by AccountID. An entry stays until Invalid is called for that ID.
    /// </summary>
    static Lazy<Dictionary<long, string>> Container = new Lazy<Dictionary<long, string>>();

    /// <summary>
    /// 缓存租户 数据
    /// </summary>
    public static string Data {
        get
        {
            if (Container.Value.ContainsKey(LoginUserInfo.AccountID))
            {
                return Container.Value[LoginUserInfo.AccountID];
            }
            else
            {
                var tt = GetData();
                Container.Value.Add(LoginUserInfo.AccountID, tt);
                return tt;
            }
        }
    }
    /// <summary>
    /// 使脏
    /// </summary>
    public static void Invalid(long companyID)
    {
        // Removing an ID that is not cached does nothing, but the change notice is still logged.
        if (Container.Value.ContainsKey(companyID))
        {
            Container.Value.Remove(companyID);
        }

        LogTools.Info($"{companyID} DogNumberChangeNotice");
    }
}
