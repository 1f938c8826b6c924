/*
 * Implements the external voucher operations: paged querying, single and batch creation, and
 * single and batch deletion. Query first runs QueryVerify, which rejects bad input and also
 * rewrites the request in place (trimmed codes, deduplicated states, a non-null state array).
 * Query then builds a dynamic WHERE clause from that cleaned request and runs one SQL batch that
 * returns a row per voucher item. Those rows are regrouped into vouchers with their details.
 * Creation goes through VoucherCreateService, and deletion goes through IDeleteVoucherService
 * resolved from IocManager.
 */
using Tallenex.Sdk.S3.Model;
using Tallenex.Sdk.S3.Service.External;
using Ac.IBusiness.Accounting;
using Ac.Model.Accounting;
using Ac.Sdk.S3.IService.External;
using Ac.Sdk.S3.Model;
using Ac.Sdk.S3.Model.Request.External;
using Ac.Sdk.S3.Model.Response;
using Ac.Sdk.S3.Model.Response.External;
using SqlSugar;
using Models;
using System.Text;

namespace Ac.Sdk.S3.Service.External;

public class VoucherService : Ac.Sdk.S3.IService.External.IVoucherService
{
    #region 查询

    /// <summary>
    /// 根据参数查询凭证
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public ApiResult<ResponsePageData<List<ResponseVoucherQuery>>> Query(RequestVoucherQuery request)
    {
        // A null result means the request passed. The SQL below relies on the in-place cleanup
        // QueryVerify does, so it must run first.
        var query = QueryVerify(request);
        if (query != null)
        {
            return query;
        }

        // An optional filter is appended only when its field holds a non-default value. A blank
        // code, Type 0, a voucher number of 0 or less, an empty VoucherState array and SourceType
        // -1 each mean "no filter" for that field.
        StringBuilder strWhere = new StringBuilder(500);
        strWhere.Append("  main.BillDate between @DateStart and @DateEnd ");
        strWhere.AppendIf(!string.IsNullOrWhiteSpace(request.UserCodeStart), " and account.UserCode >= @UserCodeStart ");
        strWhere.AppendIf(!string.IsNullOrWhiteSpace(request.UserCodeEnd), " and account.UserCode <= @UserCodeEnd ");
        strWhere.AppendIf(request.Type != 0, " and main.Type = @Type ");
        strWhere.AppendIf(request.VoucherNoStart > 0, " and main.VoucherNo >= @VoucherNoStart ");
        strWhere.AppendIf(request.VoucherNoEnd > 0, " and main.VoucherNo <= @VoucherNoEnd ");
        // States are joined into the SQL text rather than bound as parameters. QueryVerify has
        // already limited them to 0 and 3, so for example [3,0,3] becomes " and main.BillState in
        // (3,0)".
        strWhere.AppendIf(request.VoucherState.Length > 0, " and main.BillState in (" + string.Join(",", request.VoucherState) + ")");
        strWhere.AppendIf(request.SourceType != -1, " and main.SourceType = @SourceType ");

        // The inner query picks distinct voucher ids where any item's account matches, numbers
        // them by id and counts them all. It keeps rows (PageIndex-1)*PageSize+1 through
        // PageIndex*PageSize, so PageIndex 2 with PageSize 20 keeps rows 21–40. Those ids go into
        // #TempData, and the second select joins back to return every item of each paged voucher,
        // with TotalCount repeated on each row.
        string sqlPage = $@" 
               
                WITH PageData AS (
	                select t.id ,
		                ROW_NUMBER() OVER(ORDER BY t.id) AS RowNum,
		                COUNT(1) OVER() AS TotalCount
	                from (
		                select distinct(main.id )id
		                from Ac_Bill_Voucher_Index main
		                join Ac_Bill_Voucher_Item item on main.Id = item.Mid
                        join Ac_Bas_Account account on item.Aid = account.Id
                        where {strWhere} 
	                )t
                )
                SELECT * INTO #TempData FROM PageData
                WHERE RowNum BETWEEN ((@PageIndex - 1) * @PageSize + 1)  AND (@PageIndex * @PageSize);
          
                select tm.TotalCount, main.Id ,main.BillDate,main.TypeNo, main.VoucherNo, main.[type], main.BillState, main.AttachCount,main.SourceType,
	                main.Comment as 'headComment' , main.CreateDate,main.BookDate,
	                main.CreateId ,e1.UserCode as CreateCode,e1.FullName as CreateName,
	                main.BookId ,e2.UserCode as BookCode,e2.FullName as BookName,

                item.Id as itemId, item.Aid, item.Bid, item.Did, item.Eid, item.Kid, item.Brid, item.PrId, item.Sid, item.Pid, item.Cid, 
                CONVERT(float,item.Rate) as Rate, item.UnitId, CONVERT(float,item.Qty) as Qty, CONVERT(float,item.Price) as Price, 
                CONVERT(float,item.Total) as Total, CONVERT(float,item.BorrowTotal) as BorrowTotal, CONVERT(float,item.LoanTotal) as LoanTotal,
                item.Comment, 

                account.UserCode as accountCode,account.FullName as accountName,
                currency.UserCode as currencyCode,currency.FullName as currencyName,
                unit.UserCode as UnitCode,unit.FullName as UnitName,
                bb.UserCode as btypeCode,bb.FullName as BtypeName,
                dd.UserCode as dtypeCode,dd.FullName as DtypeName,
                ee.UserCode as etypeCode,ee.FullName as EtypeName,
                pp.UserCode as ptypeCode,pp.FullName as PtypeName

                from Ac_Bill_Voucher_Index main
                join #TempData tm on main.Id = tm.id
                join Ac_Bill_Voucher_Item item on main.Id = item.Mid
                left join Bas_Employee e1 on e1.EID = main.CreateId
                left join Bas_Employee e2 on e2.EID = main.BookId
                join Ac_Bas_Account account on item.Aid = account.Id
                left join Ac_Currency currency on currency.CID = item.Cid
                left join Bas_PType_Unit unit on unit.UId = item.UnitId
                left join Bas_BType bb on bb.BID = item.Bid
                left join Bas_Department dd on dd.DID = item.Did
                left join Bas_Employee ee on ee.EID = item.Eid
                left join Bas_PType pp on pp.PID = item.Pid
			   
                DROP TABLE #TempData ";

        // Property names must match the @ placeholders in the SQL. Every parameter is passed even
        // when its filter was not appended. The dates are sent as day-only strings.
        var parameters = new
        {
            request.PageIndex,
            request.PageSize,
            DateStart = request.DateStart.Format("yyyy-MM-dd"),
            DateEnd = request.DateEnd.Format("yyyy-MM-dd"),
            request.UserCodeStart,
            request.UserCodeEnd,
            request.Type,
            request.VoucherNoStart,
            request.VoucherNoEnd,
            request.SourceType
        };

        // Each returned row is one voucher item with its voucher's header columns repeated.
        var data = DbManger.Ado.SqlQuery<VoucherAllData>(sqlPage, parameters);
        // An empty page returns an empty page result.
        if (data.Count == 0)
        {
            // A PageIndex past the last page also yields no rows, so TotalCount is reported as 0
            // in that case too.
            return new ApiResult<ResponsePageData<List<ResponseVoucherQuery>>>
            {
                data = new ResponsePageData<List<ResponseVoucherQuery>>
                {
                    Data = new List<ResponseVoucherQuery>(),
                    PageIndex = request.PageIndex,
                    PageSize = request.PageSize,
                    TotalCount = 0
                }
            };
        }
        // Rows are sorted by BillDate descending, then by item id, and grouped by voucher Id.
        // ToLookup keeps groups in first-appearance order, so vouchers come out newest first and
        // each voucher's details come out in item id order.
        var list = data.OrderByDescending(p => p.BillDate).ThenBy(p => p.ItemId).ToLookup(p => p.Id);
        List<ResponseVoucherQuery> billInfoList = new List<ResponseVoucherQuery>(list.Count);
        foreach (var item in list)
        {
            // Header fields are taken from the group's first row because every row of the voucher
            // repeats them. Each row of the group then becomes one detail.
            ResponseVoucherQuery bill = ObjectMapper.Mapping<ResponseVoucherQuery>(item.ToArray()[0]);
            bill.Details = ObjectMapper.MappingList<Ac.Sdk.S3.Model.Response.External.VoucherItem>(item.ToArray()).ToArray();
            billInfoList.Add(bill);
        }
        // COUNT(1) OVER() gives the same total on every row, so the first row's TotalCount is
        // used.
        return new ApiResult<ResponsePageData<List<ResponseVoucherQuery>>>
        {
            data = new ResponsePageData<List<ResponseVoucherQuery>>
            {
                Data = billInfoList,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize,
                TotalCount = data[0].TotalCount
            }
        };
    }

    /// <summary>
    /// 凭证查询参数校验
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public ApiResult<ResponsePageData<List<ResponseVoucherQuery>>> QueryVerify(RequestVoucherQuery request)
    {
        // DateTime.MinValue is the default value, so an unset start or end date is rejected here.
        if (request.DateStart == DateTime.MinValue)
        {
            return Error("凭证开始日期错误");
        }
        if (request.DateEnd == DateTime.MinValue)
        {
            return Error("凭证结束日期错误");
        }
        if (request.DateStart > request.DateEnd)
        {
            return Error("凭证结束日期不能大于凭证开始日期");
        }

        //会计科目
        request.UserCodeStart = request.UserCodeStart.IsNullOrWhiteSpace() ? string.Empty : request.UserCodeStart.Trim();
        // A blank code becomes empty and a non-blank code is trimmed. A non-empty code must then
        // be all digits, so " 1001 " passes as "1001" while "10a1" is rejected.
        if (!request.UserCodeStart.IsNullOrEmpty() && !System.Text.RegularExpressions.Regex.IsMatch(request.UserCodeStart, @"^\d+$"))
        {
            return Error("开始科目编号必须为纯数字");
        }
        request.UserCodeEnd = request.UserCodeEnd.IsNullOrWhiteSpace() ? string.Empty : request.UserCodeEnd.Trim();
        if (!request.UserCodeEnd.IsNullOrEmpty() && !System.Text.RegularExpressions.Regex.IsMatch(request.UserCodeEnd, @"^\d+$"))
        {
            return Error("结束科目编号必须为纯数字");
        }

        //汇总查询  
        if (!request.UserCodeStart.IsNullOrEmpty() && !request.UserCodeEnd.IsNullOrEmpty() && request.UserCodeStart == request.UserCodeEnd)
        {
            // This runs only when both codes are present and equal, for example both "1001". The
            // end code is replaced by EndAddOne's result before it reaches the "UserCode <="
            // filter.
            request.UserCodeEnd = request.UserCodeEnd.EndAddOne();
        }

        //凭证字查音
        if (!new[] { 0, 1, 2, 3, 4 }.Contains(request.Type))
        {
            return Error($"凭证字参数【{request.Type}】错误");
        }

        //凭证号查询
        if (request.VoucherNoStart < 0)
        {
            return Error("凭证号开始参必须大于等于0");
        }
        if (request.VoucherNoEnd < 0)
        {
            return Error("凭证号结束参必须大于等于0");
        }
        // A VoucherNoEnd of 0 means no upper bound, so the start-above-end check applies only when
        // an end is given. For example, start 5 with end 0 passes and filters only VoucherNo >= 5.
        if (request.VoucherNoEnd != 0 && request.VoucherNoStart > request.VoucherNoEnd)
        {
            return Error("凭证号开始参数不能大于凭证字号结束参数");
        }
        // A null array is replaced by an empty one so that Query can read Length without a null
        // check.
        if (request.VoucherState == null)
        {
            request.VoucherState = new int[0];
        }
        if (request.VoucherState.Length > 0)
        {
            request.VoucherState = request.VoucherState.Distinct().ToArray();
            // Only states 0 and 3 are accepted. For [0,3,5] the error lists "5".
            var except = request.VoucherState.Except(new[] { 0, 3 }).ToArray();
            if (except.Length > 0)
            {
                return Error("凭证状态参数【" + string.Join(",", except) + "】错误");
            }
        }

        //凭证来源
        if (!new int[] { -1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 19, 20 }.Contains(request.SourceType))
        {
            return Error($"凭证来源参数【{request.SourceType}】错误");
        }
        // Null tells Query that validation passed.
        return null;
    }

    /// <summary>
    /// Wraps a message in the same result type Query returns, so each validation failure can be
    /// returned directly.
    /// </summary>
    public ApiResult<ResponsePageData<List<ResponseVoucherQuery>>> Error(string message)
    {
        return ApiResult<ResponsePageData<List<ResponseVoucherQuery>>>.Error(message);
    }
    #endregion

    #region 新增
    /// <summary>
    /// 创建单个凭证
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public ApiResult<bool> Create(RequestVoucherCreate request)
    {
        // A single create goes through the batch path with a one-element list.
        VoucherCreateService service = new VoucherCreateService();
        var res = service.BatchCreate([request]);
        // The batch returns one string per request, where an empty string means success. The
        // result is therefore true when that string is empty, and the string itself is passed
        // through as the message.
        return new ApiResult<bool> { data = string.IsNullOrEmpty(res.data[0]) ? true : false, message = res.data[0] };
    }

    /// <summary>
    /// 批量创建凭证
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public ApiResult<List<string>> BatchCreate(List<RequestVoucherCreate> request)
    {
        // The list is handed to VoucherCreateService as is, with no checks made here.
        VoucherCreateService service = new VoucherCreateService();
        return service.BatchCreate(request);
    }
    #endregion

    #region 删除
    /// <summary>
    /// 删除单个凭证
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public ApiResult<bool> Delete(RequestVoucherDelete request)
    {
        // A non-positive id is rejected before the delete service is resolved.
        if (request.VoucherId <= 0)
        {
            return ApiResult<bool>.Error("参数VoucherId不能小于等于0");
        }

        // DeleteVoucher returns a string; an empty string means success, and any text becomes the
        // error message.
        var res = IocManager.Resolve<IDeleteVoucherService>().DeleteVoucher(request.VoucherId);
        if (res.IsNullOrEmpty()) {
            return new ApiResult<bool>(true);
        }
        else { 
            return ApiResult<bool>.Error(res);
        }

    }

    /// <summary>
    /// 批量删除凭证
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public ApiResult<ResponseVoucherDelete> BatchDelete(RequestVoucherBatchDelete request)
    {
        // Non-positive and duplicate ids are dropped first, so [5,0,5,-1,7] becomes [5,7]. The
        // empty and 100-id limits are checked on this filtered array.
        request.VoucherId = request.VoucherId.Where(p => p > 0).Distinct().ToArray();
        if (request.VoucherId.Length == 0)
        {
            return ApiResult<ResponseVoucherDelete>.Error("参数VoucherId数组长度不能小于等于0");
        }
        if (request.VoucherId.Length > 100)
        {
            return ApiResult<ResponseVoucherDelete>.Error("参数超出长度，批量删除最多一次最多删除100张凭证");
        }
        // As with the single delete, an empty returned string means the batch call succeeded.
        var res = IocManager.Resolve<IDeleteVoucherService>().DeleteVoucherMore(request.VoucherId);
        if (string.IsNullOrEmpty(res))
        {
            // After a successful call, ids still found in Ac_Bill_Voucher_Index_Db are vouchers
            // that were not removed. They are returned in the response's VoucherId.
            long[] noPermissIds = DbManger.BizDb.Queryable<Ac_Bill_Voucher_Index_Db>().Where(p => request.VoucherId.Contains(p.Id)).Select(p => p.Id).ToArray();
            return new ApiResult<ResponseVoucherDelete>(new ResponseVoucherDelete { VoucherId = noPermissIds });
        }
        // A non-empty message from the delete service becomes the error result.
        return ApiResult<ResponseVoucherDelete>.Error(res);
    }
    #endregion
}
