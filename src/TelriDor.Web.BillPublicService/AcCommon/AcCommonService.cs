/*
 * Blocks full modification of a bill that is linked to a voucher in state 3, but only while the
 * finance setting is on. CheckCredence finds such a voucher through Ac_Bill_Voucher_Relation and
 * Ac_Bill_Voucher_Index. It then reads the bill's own code from its index table and passes both
 * codes to BillHandleResultException.ThrowError. It uses the caller's context when one is given,
 * and otherwise opens one from the factory and disposes it.
 */
using System;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.AcCommon
{
    public class AcCommonService : IAcCommonService, ITransientDependency
    {
        private readonly IDbContextFactory _factory;

        public AcCommonService(IDbContextFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// 验证订单是否可以全面修改
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberid">订单id,前端传过来什么就是什么</param>
        /// <param name="billtype">订单类型,前端传过来什么就是什么</param>
        public void CheckCredence(long billnumberid, BillType billtype, IDbContext dbContext = null)
        {
            // With the finance setting off, no query runs and no bill is blocked.
            if (!Config.UserConfigSetting.Finance)
            {
                return;
            }

            // The finally block disposes only a context this call created, never one the caller
            // passed in.
            var generateDbContextNew = dbContext == null;
            try
            {
                if (generateDbContextNew)
                {
                    dbContext = _factory.Create();
                }
                //验证单据是否存在已确认的凭证
                var parm = new SqlDbParameters();
                parm.Add("@billtype", billtype);
                parm.Add("@billnumberid", billnumberid);
                // The code is a per-type prefix (types 1, 2 and 3 each have one, and any other
                // type gets a fourth), then an underscore and VoucherNo. With no matching voucher
                // the query returns an empty string.
                var ac_sql =
                    @"if exists(select * from Ac_Bill_Voucher_Index bv inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=bv.id  
	                        where  bv.BillState=3 and vr.billnumberid=@billnumberid and vr.billtype=@billtype)
	                        select case bv.Type when 1 then '记' when 2 then '收' when 3 then '付' else '转' end+'_'+cast(bv.VoucherNo  as nvarchar) as billcode from Ac_Bill_Voucher_Index bv inner join Ac_Bill_Voucher_Relation vr on vr.VoucherId=bv.id  
	                        where  bv.BillState=3 and vr.billnumberid=@billnumberid and vr.billtype=@billtype
                            else
	                        begin
                                select '' as billcode
	                        end";
                // When several vouchers match, only the first row is used.
                var result = dbContext.SelectFirstRow(ac_sql, parm);
                var billcode = result.GetValue<string>("billcode", "");
                if (!string.IsNullOrEmpty(billcode))
                {
                    //表单状态
                    var sql = $"select billcode from {BillTypeOfTable.GetIndexTable(billtype)} where billnumberid=@billnumberid and billtype=@billtype";
                    var sheetbillcode = dbContext.ExecuteScalar<string>(sql, new { billnumberid, billtype });
                    //表单已经有关联记账凭证:单号:ZS_0000008记账凭证
                    BillHandleResultException.ThrowError(true, "【" + sheetbillcode + "】已经有记账凭证【" + billcode + "】，无法全面修改！");
                }
            }
            finally
            {
                if (generateDbContextNew && dbContext != null)
                {
                    dbContext.Dispose();
                }
            }
        }
    }
}
