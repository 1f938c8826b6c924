/*
 * Lists the foreign-currency balances due for period-end exchange adjustment and posts the
 * adjustment voucher for them. GetList sums opening balances and posted vouchers for accounts
 * flagged for valid currency and final adjustment, then adds account, rate and auxiliary names.
 * CreateVouchers turns the chosen rows into voucher items, each followed by an offsetting item on
 * index.Aid. It writes the header, the items and the new currency rates in one transaction.
 */
using Ac.Business.Core.Bill;
using Ac.Business.Core.Extension;
using Ac.Core.Cache;
using Ac.IBusiness.Accounting;
using Ac.Model.Accounting;
using Ac.Model.Bill;
using Ac.Model.Cache;
using Ac.Model.Enum.Bill;
using Ac.Model.FinanceProcess;
using Models;
using SqlSugar;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Data;


namespace Ac.Business.TypeS.FinanceProcess
{
    public class EndPeriodAdjustService: IEndPeriodAdjustService
    {
        public ObjResult<List<EndPeriodAdjustListDto>> GetList(int[] cids)
        {
            // When IsAccountOpening(2) is false, the call returns code -3 and no query runs.
            if (!PeriodService.IsAccountOpening(2))
            {
                return new ObjResult<List<EndPeriodAdjustListDto>> { code = -3, message = "系统未开账!" };
            }

            string cidsStr = string.Join(",", cids);
            // Opening rows take the item amounts when an item exists, else the header amounts, and
            // missing auxiliary ids become 0. Voucher rows are signed by the account's direction:
            // for Direction 0, Borrow 100 and Loan 0 with Total 15 give Total 100 and TotalY 15.
            // Only vouchers with BillState 3, RedState 0 and a date up to the period's FEndData
            // count. Rows whose sums are both zero are dropped.
            List<EndPeriodAdjustListDto> list = DbManger.SqlQueryable<EndPeriodAdjustListDto>(
                $@"
SELECT ac.UserCode ausercode,ac.FullName afullname, ac.Direction ,a2.Rate, t1.* FROM (
	SELECT t.Aid,t.Cid, t.Bid,t.Did,t.Eid,t.Pid,SUM(t.Total) Total,SUM(t.TotalY) TotalY
	FROM (
	/*期初数据*/
	 SELECT main.Aid,main.Cid,
	  ISNULL(detail.Bid, 0) Bid,ISNULL(detail.Did, 0) Did,ISNULL(detail.Eid, 0) Eid,ISNULL(detail.Pid, 0) Pid,
	 SUM(ISNULL(detail.IniTotal,main.IniTotal))Total ,
	 SUM(ISNULL(detail.IniTotalY,main.IniTotalY))TotalY
	 FROM Ac_Bas_Finance_Init main 
	 JOIN dbo.Ac_Bas_Account ac ON ac.Id = main.Aid AND ac.ValidCurrency = 1 AND ac.FinalAdjustment = 1
	 LEFT JOIN Ac_Bas_Finance_Init_Item detail ON main.Id = detail.Mid
	 WHERE main.Sid = 2 AND main.Cid IN ({cidsStr})
	 GROUP BY main.Aid,main.Cid,detail.Bid,detail.Did,detail.Eid,detail.Pid
	 UNION ALL
	/*业务数据*/
	  SELECT detail.Aid,detail.Cid, detail.Bid,detail.Did,detail.Eid,detail.Pid,
	 SUM(CASE WHEN ac.Direction = 0 THEN detail.BorrowTotal - detail.LoanTotal ELSE detail.LoanTotal - detail.BorrowTotal END  ) Total,
	 SUM(CASE WHEN ac.Direction = 0 
	 THEN 
		CASE WHEN detail.BorrowTotal <> 0 THEN detail.Total ELSE -detail.Total END 
	 ELSE 
		CASE WHEN detail.LoanTotal <> 0 THEN detail.Total ELSE -detail.Total END 
	 END  ) TotalY
	 FROM dbo.Ac_Bill_Voucher_Index main 
	 JOIN dbo.Ac_Bill_Voucher_Item detail ON main.Id = detail.Mid AND detail.Cid IN ({cidsStr}) 
	 JOIN dbo.Ac_Bas_Account ac ON ac.Id = detail.Aid AND ac.ValidCurrency = 1 AND ac.FinalAdjustment = 1
	 WHERE main.Sid = 2 AND main.BillDate <= '{CachePeriod.GetData(2).FEndData.Format("yyyy-MM-dd")}' AND main.BillState = 3 AND main.RedState = 0
	 GROUP BY detail.Aid,detail.Cid, detail.Bid,detail.Did,detail.Eid,detail.Pid 
	 ) t GROUP BY  t.Aid,t.Cid, t.Bid,t.Did,t.Eid,t.Pid
 ) 
 t1 JOIN Ac_Bas_Account ac ON t1.Aid = ac.Id
 JOIN dbo.Ac_Currency a2 ON t1.Cid = a2.CID
 WHERE t1.Total !=0 OR t1.TotalY != 0 ").ToList();

            // Names are looked up only when rows exist, for the four auxiliary ids.
            if (list.Count>0)
            {
                list.SetFullName(s => s.Eid, s => s.efullname, BasType.Etype);
                list.SetFullName(s => s.Bid, s => s.bfullname, BasType.Btype);
                list.SetFullName(s => s.Did, s => s.dfullname, BasType.Dtype);
                list.SetFullName(s => s.Pid, s => s.pfullname, BasType.Ptype);
            }
            
            
            return new ObjResult<List<EndPeriodAdjustListDto>>(list);
        }

        /// <summary>
        /// 期末调汇生成凭证
        /// </summary>
        /// <param name="index"></param>
        /// <param name="details"></param>
        /// <returns></returns>
        public ObjResult<bool> CreateVouchers(EndPeriodAdjustVoucherDto index, List<EndPeriodAdjustListDto> details, List<EndPeriodAdjustRateDto> currency)
        {
            Ac_Bill_Voucher_Index_Db indexModel = new();
            // The period cache comes from the logged-in user's Sid and supplies FYear and FMonth
            // for the header.
            Ac_Bas_Period_Cache period = CachePeriod.GetData(LoginUserInfo.Sid);
            indexModel.AddFill();
            indexModel.CreateId = LoginUserInfo.UserID;
            indexModel.Sid = LoginUserInfo.Sid;
            indexModel.BillDate = DateTime.Parse(index.BillDate);
            // The voucher number is drawn from the Sid and the parsed bill date, so BillDate must
            // parse before this call.
            indexModel.VoucherNo = BillCodeService.GetNewVocherNo(new VocherNoCodeDto { Sid = indexModel.Sid, BillDate = indexModel.BillDate });
            indexModel.Type = (BillVoucherType)index.Type;
            indexModel.Comment = index.Comment;
            indexModel.FYear = period.FYear;
            indexModel.FMonth = period.FMonth;
            indexModel.SourceType = (byte)BillSourceType.FinanceRateAdjust;
            // Each detail row maps to one voucher item, and the item's Id and Mid are overwritten
            // below.
            List<Ac_Bill_Voucher_Item_Db> itemListModel = details.MappingList<Ac_Bill_Voucher_Item_Db>();
            List<Ac_Bill_Voucher_Item_Db> itemSyListModel = new(itemListModel.Count);
            itemListModel.ForEach(x =>
            {
                x.Total = x.Total.ToTotal();
                // With PostImmediately, Direction alone picks the side and a negative amount stays
                // negative. Otherwise a positive amount goes to the account's own side and a
                // negative one goes to the other side as its absolute value: Direction false with
                // Total -30 gives LoanTotal 30.
                if (index.PostImmediately)
                {
                    if (x.Direction)
                    {
                        x.LoanTotal = x.Total;
                    }
                    else
                    {
                        x.BorrowTotal = x.Total;
                    }
                }
                else
                {
                    if (x.Total > 0)
                    {
                        if (x.Direction)
                        {
                            x.LoanTotal = x.Total;
                        }
                        else
                        {
                            x.BorrowTotal = x.Total;
                        }
                    }
                    else
                    {
                        if (x.Direction)
                        {
                            x.BorrowTotal =Math.Abs(x.Total);
                        }
                        else
                        {
                            x.LoanTotal = Math.Abs(x.Total);
                        }
                    }
                }
                x.Comment = index.Comment;
                // The amount now lives only in BorrowTotal or LoanTotal, so Total is cleared.
                x.Total = 0;
                x.Mid = indexModel.Id;
                x.Id = IdTools.NextId();
                // The offset item uses currency 1 at rate 1 on the account chosen in index.Aid.
                Ac_Bill_Voucher_Item_Db syItemModle = new()
                {
                   Aid=index.Aid,Comment=index.Comment,Cid=1,Mid=indexModel.Id,Id=IdTools.NextId(),Rate = 1
                };
                // The offset mirrors the item's side so the pair balances. If both sides are zero,
                // the offset carries no amount.
                if (x.LoanTotal !=0)
                {
                    syItemModle.BorrowTotal = x.LoanTotal;
                }
                else if (x.BorrowTotal != 0)
                {
                    syItemModle.LoanTotal = x.BorrowTotal;
                }
                // Total takes the one nonzero side of the offset.
                syItemModle.Total = syItemModle.BorrowTotal == 0 ? syItemModle.LoanTotal : syItemModle.BorrowTotal;
                itemSyListModel.Add(syItemModle);
            });
            List<Ac_Bill_Voucher_Item_Db> createItemList = new();
            // Items are interleaved so each adjusted item is followed directly by its offset.
            for (int i = 0; i < itemListModel.Count; i++)
            {
                createItemList.Add(itemListModel[i]);
                createItemList.Add(itemSyListModel[i]);
            }

            // Only the rate column of these currency rows is written, at the update below.
            List<S3_Ac_Currency_Db> currencyList =currency.MappingList<S3_Ac_Currency_Db>();

            try
            {
                // The header, the items and the rates commit together. Any exception rolls all of
                // them back and returns false with the exception message.
                DbManger.BizDb.Ado.BeginTran();
                DbManger.Insertable(indexModel);
                DbManger.InsertableList(createItemList);
                DbManger.UpdateableAppointColumns<S3_Ac_Currency_Db>(currencyList, m => new { rate = m.rate });
                // The currency cache is invalidated before commit, so later reads load the updated
                // rates.
                CacheManager.InvalidCurrency();
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                DbManger.BizDb.Ado.RollbackTran();
                return new ObjResult<bool>(false){message = $"{ex.Message}"};
            }
            

            return new ObjResult<bool>(true);
        }
    }
}
