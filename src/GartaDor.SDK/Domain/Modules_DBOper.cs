/*
 * Reads and writes the Sys_AllowModules table of licensed modules. GetWlt_DogInfo returns one WLT
 * row together with the dog number from Sys_SysData. ClearModules empties the table and
 * InsertModules adds rows, so calling ClearModules first makes InsertModules a full replacement
 * rather than an addition beside old rows.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia;
using GartaDor.SDK.DogModules;
using System.Text;
namespace GartaDor.SDK.Domain
{
    internal static class Modules_DBOper
    {
        internal static IHashObject GetWlt_DogInfo(DbHelper db, string goodsType)
        {
            // The filter uses the literal 'WLT'. If several WLT rows exist, TOP 1 with no ORDER BY
            // leaves the chosen row unspecified. dogno is NULL when Sys_SysData has no DogNo
            // entry.
            string selectsql = @"SELECT TOP 1 
                                  (SELECT top 1  subvalue FROM Sys_SysData where SubName='DogNo') as dogno  
                                  ,encrylicensecode
                                  ,goodstype
                                  ,moduletype
                                  ,expiringtime as enddate
                                  ,buyall
                                  ,usercount
                                  ,isstop
                                  ,token
                              FROM  Sys_AllowModules WHERE   GoodsType = 'WLT'";
            return db.SelectFirstRow(selectsql);
        }
        /// <summary>
        /// 实际插入到本地服务器
        /// </summary>
        /// <param name="db"></param>
        /// <param name="dogModule"></param>
        internal static void InsertDogModules(DbHelper db, DogModulesDto dogModule)
        {
            // A null entry is skipped silently, so InsertModules tolerates nulls inside its list.
            if (dogModule == null) { return; }
            StringBuilder cmdInsert = new StringBuilder();
            cmdInsert.Append(@"   INSERT INTO dbo.Sys_AllowModules
                                (   EncryLicenseCode ,GoodsType ,ModuleType,ExpiringTime,BuyAll
                                    ,UserCount,IsUse,IsStop,Token)
                                VALUES(");
            cmdInsert.Append(@"            @encrylicensecode,@goodstype, @moduletype, @expiringtime, @buyall ");
            // IsUse is written as the literal 0, so every new module starts unused. EndDate goes
            // into ExpiringTime as the string it holds.
            cmdInsert.Append(@"            ,@usercount,0, @isstop, @token )");

            db.AddParameter("@encrylicensecode", dogModule.EncryptLicenseCode);
            db.AddParameter("@goodstype", dogModule.GoodsType);
            db.AddParameter("@moduletype", dogModule.ModuleType);
            db.AddParameter("@expiringtime", dogModule.EndDate);
            db.AddParameter("@buyall", dogModule.BuyAll);
            db.AddParameter("@usercount", dogModule.UserCount);
            db.AddParameter("@isstop", dogModule.IsStop);
            db.AddParameter("@token", dogModule.Token);
            db.AddParameter("@IsUse", 0);
            db.ExecuteIntSQL(cmdInsert.ToString());
        }


        /// <summary>
        /// Removes every module row at once, including the WLT row read by GetWlt_DogInfo. Nothing
        /// in this method refills the table.
        /// </summary>
        internal static void ClearModules(DbHelper db)
        {
            string cmdTrUNCATESQL = " TRUNCATE TABLE  dbo.Sys_AllowModules;";
            db.ExecuteIntSQL(cmdTrUNCATESQL);
        }

        internal static void InsertModules(DbHelper db, List<DogModulesDto> items)
        {
            // Inserts run one statement per item in list order. A failure part-way leaves the
            // earlier rows in place unless the caller's transaction rolls back.
            if (items == null || items.Count <= 0) { return; }

            StringBuilder sb = new StringBuilder();
            foreach (var one in items)
            {
                InsertDogModules(db, one);
            }
        }
    }
}
