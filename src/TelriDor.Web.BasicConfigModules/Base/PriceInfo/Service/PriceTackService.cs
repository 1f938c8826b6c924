/*
 * Implements IPriceTackService by turning price-tracking DTOs into parameter sets for stored
 * procedures or direct SQL. Each call opens its own database context from the IoC container inside
 * a using block, so the context is disposed on every exit path. Wherever an operator id is sent,
 * it comes from SessionManager.EID rather than the DTO, and missing or zero sales ids fall back to
 * values in UserInfoSetting. Add or modify, batch delete, batch update and copy return the
 * procedure's return value, while record deletion builds DELETE statements against tables that
 * PriceTrackHelper picks from the tracking type. Option saving updates Bas_PriceTrackConfig row by
 * row in one transaction and clears the PriceTrackSetting cache only on success.
 */
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Collections.Generic;
using TelriDor.Web.OpManage.Core;
using TelriDor.DbConnection;
namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service
{
    /// <summary>
    /// 价格跟踪算法
    /// </summary>
    public class PriceTackService : IPriceTackService
    {
        /// <summary>
        /// 新增价格算法
        /// </summary>
        public int AddOrModify(PriceTrackDto dto)
        {
            int result = 0;
            // The factory is resolved from the IoC container on each call, and the using block
            // disposes the context even when the procedure throws.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
  
                //参数准备
                var parameters = new SqlDbParameters();
                parameters.Add("@OperatorId", SessionManager.EID);//操作人
                // Null ids are sent as 0, so the procedure never receives a database null for bid,
                // pid, cid or uid; for example BID = null and PID = 15 send @bid = 0 and @pid =
                // 15.
                parameters.Add("@bid", dto.BID ?? 0);//主表Id
                parameters.Add("@pid", dto.PID ?? 0);//商品Id
                // A null SID falls back to the current UserInfoSetting.SID, not to 0.
                parameters.Add("@sid", dto.SID ?? UserInfoSetting.SID);//客户Id,直接取当前服务中心
                parameters.Add("@cid", dto.CID ?? 0);//公司Id
                parameters.Add("@uid", dto.UID ?? 0);//用户ID
                parameters.Add("@Price", dto.Price);//价格
                parameters.Add("@nType", dto.LX);//价格跟踪具体分类编号
                parameters.Add("@discountrate", dto.DiscountRate);//折扣率
                parameters.Add("@discountprice", dto.DiscountPrice);//折扣价
                parameters.Add("@tax", dto.Tax);//税率
                parameters.Add("@taxprice", dto.TaxPrice);//含税价率
                parameters.Add("@IsFirstInput", 1);//是否是第一次录入
                // Exact, case-sensitive match: only "a" is treated as an add and sends empty
                // strings for @sbid and @spid and 0 for @scid and @suid. Null, "A" or any other
                // value is treated as a modification, sending SBID and SPID (null becomes 0),
                // while @scid and @suid repeat the current CID and UID.
                if (dto.Mode == "a")
                {
                    //新增
                    parameters.Add("@sbid", "");
                    parameters.Add("@spid", "");
                    parameters.Add("@scid", 0);
                    parameters.Add("@suid", 0);
                }
                else
                {
                    //修改
                    parameters.Add("@sbid", dto.SBID ?? 0);
                    parameters.Add("@spid", dto.SPID ?? 0);
                    parameters.Add("@scid", dto.CID ?? 0);
                    parameters.Add("@suid", dto.UID ?? 0);
                }
                // The procedure's return value goes straight back to the caller; an exception from
                // the call is not caught here and propagates after the context is disposed.
                result = dbContext.ExecuteReturnValueProcedure("Gp_DealPriceTrackInfo", parameters);
            }
            return result;
        }
     
      

        /// <summary>
        /// 批量删除价格算法
        /// </summary>
        public int BatchDel(PriceTrackBatchDelDto dto)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                try
                {
                    parameters.Add("@chrOperatorID", SessionManager.EID);
                    parameters.Add("@BTypeId", dto.BTypeId);
                    parameters.Add("@PTypeId", dto.PTypeId);
                    // Only null falls back to UserInfoSetting.StypeID; an empty string is passed
                    // through unchanged.
                    parameters.Add("@STypeId", dto.STypeId == null ? UserInfoSetting.StypeID : dto.STypeId);
                    parameters.Add("@QueryType", dto.LX);
                    parameters.Add("@PUserCode", dto.PUserCode);
                    parameters.Add("@PFullName", dto.PFullName);
                    parameters.Add("@BUserCode", dto.BUserCode);
                    parameters.Add("@BFullName", dto.BFullName);
                    parameters.Add("@Flag", dto.ShowZero);
                    parameters.Add("@cid", dto.Cid);
                    parameters.Add("@uid", dto.Uid);
                    // The procedure's return value is returned unchanged.
                    var rowedited = dbContext.ExecuteReturnValueProcedure("Gp_PriceTrackBatchDel", parameters);
                    return rowedited;
                }
                catch
                {
                    // Any exception from building the parameters or running the procedure is
                    // replaced by a new Exception carrying only this message, with the original
                    // not attached as an inner exception.
                    throw new Exception("执行批量删除算法出错！");
               }
            }
        }


        /// <summary>
        /// 批量修改算法
        /// </summary>
        public int BatchUpdate(PriceTrackBatchUpdateDto dto)
        {
            // The try also wraps context creation, so any failure in this method, from the
            // database or elsewhere, surfaces as the single message thrown in the catch below.
            try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {

                    var parameters = new SqlDbParameters();
                    parameters.Add("@OperatOrId", SessionManager.EID);
                    parameters.Add("@Bid", dto.BID ?? 0);
                    parameters.Add("@BtypeId", dto.BtypeId);
                    parameters.Add("@PtypeId", dto.PtypeId);
                    // A Sid of 0, the int default, falls back to the current UserInfoSetting.SID;
                    // any other value is used as given.
                    parameters.Add("@sid", dto.Sid == 0 ? UserInfoSetting.SID : dto.Sid);
                    parameters.Add("@StypeId", dto.StypeId);
                    // Price, Caculate and ZhengLiang are passed as strings without parsing, so a
                    // non-numeric value reaches the procedure unchanged.
                    parameters.Add("@Price", dto.Price);
                    parameters.Add("@Caculate", dto.Caculate);
                    parameters.Add("@ZhengLiang", dto.ZhengLiang);
                    parameters.Add("@QueryType", dto.LX);
                    parameters.Add("@PUserCode", dto.PUserCode);
                    parameters.Add("@PFullName", dto.PFullName);
                    parameters.Add("@BUserCode", dto.BUserCode);
                    parameters.Add("@BFullName", dto.BFullName);
                    parameters.Add("@Flag", dto.ShowZero);
                    parameters.Add("@cid", dto.Cid);
                    parameters.Add("@uid", dto.Uid);
                    parameters.Add("@pricetype", dto.PriceType);
                    parameters.Add("@rule", dto.Rule);
                    // LX is a string: "8" or "9" selects Gp_SubcontractPriceTraceUpdate, and
                    // anything else, including an empty string, takes GP_PriceTraceUpdate. A null
                    // LX makes ToString throw, which ends in the catch below.
                    if(dto.LX.ToString() == "8" || dto.LX.ToString() == "9")
                    {
                        var rowedited = dbContext.ExecuteReturnValueProcedure("Gp_SubcontractPriceTraceUpdate", parameters);
                        return rowedited;
                    }
                    else
                    {
                        var rowedited = dbContext.ExecuteReturnValueProcedure("GP_PriceTraceUpdate", parameters);
                        return rowedited;
                    }
                }
            }
            catch
            {
             // Every exception, whatever its cause, is rethrown as this one message without the
             // original as an inner exception.
             throw new Exception("您输入的数据过大，将导致部分数据溢出，请重新输入！");
            }
        }


        /// <summary>
        /// 执行价格跟踪复制算法
        /// </summary>
        public int Copy(PriceTrackCopyDto dto)
        {
            int result = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                try
                {
                    // The transaction is begun before the parameters are built and is passed to
                    // the procedure call, so the Commit or Rollback below settles the procedure's
                    // work as one unit.
                    var transaction = dbContext.BeginTransaction();
                    parameters.Add("@YBid", dto.YBid);
                    parameters.Add("@MBBid", dto.MBBid);
                    parameters.Add("@QueryType", dto.LX);
                    parameters.Add("@IsCoverBtype", dto.IsCoverBtype);
                    parameters.Add("@chrOperatorID", SessionManager.EID);
                    parameters.Add("@YSid", dto.SID);
                    // An empty string or "0" targets the current UserInfoSetting.SID as text, so
                    // SID1 = "0" becomes that id's string; null matches neither test and is passed
                    // on as null.
                    parameters.Add("@MBSid", dto.SID1 == "" || dto.SID1 == "0" ? UserInfoSetting.SID.ToString() : dto.SID1);
                    result = dbContext.ExecuteReturnValueProcedure("Gp_PriceTrackCopy", parameters, transaction);
                    // Commit runs only if the procedure call returned without throwing, so the
                    // result returned below always comes from a committed call.
                    dbContext.Commit();
                }
                catch
                {
                    // On any failure the transaction is rolled back before a generic exception
                    // replaces the original.
                    dbContext.Rollback();
                    throw new Exception("执行价格跟踪复制算法出错！");
                }
            }
            return result;
        }
     
        /// <summary>
        /// 删除记录
        /// </summary>
        public int DelRecord(PriceTrackDto dto)
        {
           
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                // These parameters are shared by both SQL statements in whichever branch runs;
                // null ids become 0 and a null SID falls back to UserInfoSetting.SID.
                parameters.Add("@bid", dto.BID ?? 0);
                parameters.Add("@pid", dto.PID ?? 0);
                parameters.Add("@sid", dto.SID ?? UserInfoSetting.SID);
                parameters.Add("@cid", dto.CID ?? 0);
                parameters.Add("@uid", dto.UID ?? 0);
                // This flag is compared with the BtypeFlag column only in the first branch below;
                // the branch for types 8 and 9 adds the parameter but never references it.
                parameters.Add("@btypeflag", PriceTrackHelper.GetBtypeValue(dto.LX.ToString())); //订单类型标识，以后用于订单判断

                try
                {
                    int result = 0;
                    //分不同价格跟踪分别进行指定生产厂商的删除与全部产地的删除
                    if (dto.LX.ToString() != "8" && dto.LX.ToString() != "9")
                    {
                        // Outside types 8 and 9, rows are deleted first from the table
                        // GetPriceTrackTableAll names, matched without sid, and then from the
                        // table GetPriceTrackTable names, matched with sid; both statements also
                        // match BtypeFlag. For example LX = 3 takes this branch. Table names are
                        // inserted with string.Format, while every matched value travels as an SQL
                        // parameter.
                        var sql = string.Format(@"IF EXISTS(SELECT 1 FROM {0} WHERE bid = @bid
	                        AND pid = @pid AND UId = @uid AND CId = @cid AND BtypeFlag = @btypeflag)
                        BEGIN
	                        DELETE {0} WHERE bid = @bid
	                            AND pid = @pid AND UId = @uid AND CId = @cid AND BtypeFlag = @btypeflag
                        END", PriceTrackHelper.GetPriceTrackTableAll(dto.LX.ToString()));
                        // The return of this first Execute is discarded; the method returns only
                        // what the second statement's Execute reports.
                        dbContext.Execute(sql, parameters);


                        var sql2 = string.Format(@"IF EXISTS(SELECT 1 FROM {0} WHERE bid = @bid
	                        AND pid = @pid AND sid = @sid AND UId = @uid AND CId = @cid AND BtypeFlag = @btypeflag)
                        BEGIN
	                        DELETE {0} WHERE bid = @bid
	                            AND pid = @pid AND sid = @sid AND UId = @uid AND CId = @cid AND BtypeFlag = @btypeflag
                        END", PriceTrackHelper.GetPriceTrackTable(dto.LX.ToString()));
                        result = dbContext.Execute(sql2, parameters);
                    }
                    else
                    {

                        // Types 8 and 9 run the same two deletes without the BtypeFlag condition,
                        // so matching rows of every flag value for that bid, pid, uid and cid are
                        // removed.
                        var sql3 = string.Format(@"IF EXISTS(SELECT 1 FROM {0} WHERE bid = @bid
	                        AND pid = @pid AND UId = @uid AND CId = @cid)
                        BEGIN
	                        DELETE {0} WHERE bid = @bid
	                            AND pid = @pid AND UId = @uid AND CId = @cid
                        END", PriceTrackHelper.GetPriceTrackTableAll(dto.LX.ToString()));
                        dbContext.Execute(sql3, parameters);

                        var sql4 = string.Format(@"IF EXISTS(SELECT 1 FROM {0} WHERE bid = @bid
	                        AND pid = @pid AND sid = @sid AND UId = @uid AND CId = @cid)
                        BEGIN
	                        DELETE {0} WHERE bid = @bid
	                            AND pid = @pid AND sid = @sid AND UId = @uid AND CId = @cid
                        END", PriceTrackHelper.GetPriceTrackTable(dto.LX.ToString()));
                        result =dbContext.Execute(sql4, parameters);
                    }
                    return result;
                }
                catch (Exception)
                {
                   // Any exception from either branch is replaced by this generic one without the
                   // original as an inner exception.
                   throw new Exception("执行删除算法出错！");
                }
            }
        }


        /// <summary>
      /// 保存选项配置
      /// </summary>
        public bool SavePriceTackOptions(Dictionary<string, object> dic)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();

                var enumerator = dic.GetEnumerator();
                // One transaction covers every UPDATE, so either all option rows are committed
                // together or the whole batch is rolled back.
                var trans = dbContext.BeginTransaction();
                try
                {
                    // An empty dictionary skips the loop entirely, then commits, clears the cache
                    // and returns true.
                    while (enumerator.MoveNext())
                    {
                        var NextSQL = "UPDATE Bas_PriceTrackConfig SET Value = @Value WHERE Name = @Name";
                        SqlDbParameters NextParam = new SqlDbParameters();
                        NextParam.Add("@Name",enumerator.Current.Key);
                        // Convert.ToInt32 turns "1" or true into 1 and null into 0, while a value
                        // such as "abc" throws; the catch turns that throw into a rollback and a
                        // false result.
                        NextParam.Add("@Value",Convert.ToInt32(enumerator.Current.Value));
                        // If Execute returns zero or less for any entry, the whole transaction,
                        // including earlier updates, is rolled back and false is returned at once.
                        if (dbContext.Execute(NextSQL, NextParam,trans)<=0)
                        {
                            dbContext.Rollback();
                            return false;
                        }
                    }
                  }
                catch
                {
                    dbContext.Rollback();
                    return false;
                }
                // Commit runs only after every entry succeeded, and the PriceTrackSetting cache is
                // invalidated only after the new values are committed.
                dbContext.Commit();
                //清除缓存
                PriceTrackSetting.InvalidateCache();
                return true;
            }
        }
    }
}
