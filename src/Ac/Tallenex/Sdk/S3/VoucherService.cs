/*
 * Exposes voucher generation and lookup for business bills to the general ledger. CreateVouchers
 * handles one bill per call: it validates input, deletes any voucher already linked to the bill
 * with source type 1, then delegates generation to ICreateVoucherService. GetStatus reads the
 * linked voucher's number and states by joining the voucher index and relation tables.
 * BatchCreateVouchers calls CreateVouchers for each bill and gathers the messages.
 */
using System;
using System.Collections.Generic;
using Ac.IBusiness.Accounting;
using Tallenex.Sdk.S3.Model;
using Models;
using Response = Tallenex.Sdk.S3.Model.Response;
using Request = Tallenex.Sdk.S3.Model.Request;

namespace Tallenex.Sdk.S3
{
    public class VoucherService : IVoucherService
    {
        /// <summary>
        /// 生成凭证、更新凭证时调用
        /// </summary>
        /// <param name="createVoucherParams"></param>
        /// <returns></returns>
        public ApiResult<List<string>> CreateVouchers(CreateVoucherParams createVoucherParams)
        {
            if (createVoucherParams == null) { return ApiResult<List<string>>.Error("createVoucherParams参数为null"); }

            if (createVoucherParams.BillType <= 0) { return ApiResult<List<string>>.Error("BillType参数必须>0"); }

            if (createVoucherParams.BillNumberId == null || createVoucherParams.BillNumberId.Length == 0) { return ApiResult<List<string>>.Error("BillNumberId参数为空"); }

            // Requests with more than one ID are refused rather than trimmed; BatchCreateVouchers
            // sends single-element arrays to stay within this rule.
            if (createVoucherParams.BillNumberId.Length > 1) { return ApiResult<List<string>>.Error("BillNumberId参数长度>1，接口目前只支持单张单据生成凭证"); }

            long billNumberId = createVoucherParams.BillNumberId[0];
            if(billNumberId <= 0) { return ApiResult<List<string>>.Error("BillNumberId参数必须>0"); }

            try
            {
                // The caller's summary type is overwritten, so every voucher made here uses the
                // bill ID summary.
                createVoucherParams.SummaryType = VoucherSummaryType.BillNumberId;
                string voucherIdSql = $@"
                           SELECT TOP 1 rel.VoucherId FROM Ac_Bill_Voucher_Relation rel  where rel.BillType = @BillType AND rel.BillNumberId = @BillNumberId AND rel.SourceType = 1 ";

                // A positive result is taken to mean the bill already has a voucher with source
                // type 1.
                long vid = DbManger.Ado.GetLong(voucherIdSql, new { BillType = (int)createVoucherParams.BillType, BillNumberId = billNumberId });
                //已存在凭证的删除凭证
                if (vid > 0)
                {
                    // Deleting the old voucher first makes a repeat call regenerate the voucher
                    // instead of adding a second one for the same bill.
                    string deleteResult = IocManager.Resolve<IDeleteVoucherService>().DeleteVoucher(vid);
                    if (!deleteResult.IsNullOrEmpty())
                    {
                        // The delete failure text is returned as an error, and creation is skipped.
                        return ApiResult<List<string>>.Error(deleteResult);
                    }
                }
                // The summary type crosses to the accounting enum by its numeric value.
                var apiResult = IocManager.Resolve<ICreateVoucherService>().CreateVouchers(createVoucherParams.BillType, (Ac.Model.Enum.Voucher.VoucherSummaryType)createVoucherParams.SummaryType, createVoucherParams.BillNumberId, false);

                // ObjectMapper converts the service's result into the SDK's ApiResult shape.
                return ObjectMapper.Mapping<ApiResult<List<string>>>(apiResult);
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, "总账生成凭证异常");
                // Any exception becomes a code -1 result whose message carries the exception text.
                return new ApiResult<List<string>>() { code = -1, message = $"总账生成凭证异常：{(ex.Message ?? "")}" };
            }
        }

        /// <summary>
        /// 单据提交时调用，判断有没有凭证
        /// </summary>
        /// <param name="statusParams"></param>
        /// <returns></returns>
        public ApiResult<Response.VoucherInfo> GetStatus(Request.VoucherStatusParams statusParams)
        {
            if (statusParams == null) { return ApiResult<Response.VoucherInfo>.Error("statusParams参数为null"); }

            if (statusParams.BillType <= 0) { return ApiResult<Response.VoucherInfo>.Error("BillType参数必须>0"); }

            if (statusParams.BillNumberId <= 0) { return ApiResult<Response.VoucherInfo>.Error("BillNumberId参数必须>0"); }

            try
            {
                // Only relation rows with SourceType 1 for this bill type and ID join to the
                // index, and First keeps one match; state fields are narrowed to byte.
                Response.VoucherInfo voucher = DbManger.BizDb.Queryable<Ac_Bill_Voucher_Index_Db, Ac_Bill_Voucher_Relation_Db>((index, re) => index.Id == re.VoucherId && re.SourceType == 1 && re.BillType == statusParams.BillType && re.BillNumberId == statusParams.BillNumberId)
                                                             .Select((index, re) => new Response.VoucherInfo
                                                             {
                                                                 Type = (byte)index.Type,
                                                                 VoucherNo = index.VoucherNo,
                                                                 BillState = (byte)index.BillState,
                                                                 RedState = (byte)index.RedState,
                                                                 ReviewedState = (byte)index.ReviewedState,
                                                                 SignState = (byte)index.SignState
                                                             }).First();

                // A missing voucher still yields code 200, with null data and an explanatory
                // message, so callers must check data rather than code.
                return new ApiResult<Response.VoucherInfo>() { data = voucher, message = voucher == null ? "单据没有对应凭证信息" : string.Empty };
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, "总账查询凭证状态异常");
                return new ApiResult<Response.VoucherInfo>() { code = -1, message = $"总账查询凭证状态异常：{(ex.Message ?? "")}" };
            }
        }

        /// <summary>
        /// 批量生成凭证：逐张单据生成（CreateVouchers 一次只生成一张），收集失败原因
        /// </summary>
        public ApiResult<List<string>> BatchCreateVouchers(Dictionary<int, long[]> billNumberIds)
        {
            var fails = new List<string>();
            // Keys are bill types and values the bill IDs under each type.
            foreach (var bills in billNumberIds)
            {
                foreach (long billNumberId in bills.Value)
                {
                    // Each ID gets its own single-element request; SummaryType stays at its
                    // default because CreateVouchers replaces it.
                    var result = CreateVouchers(new CreateVoucherParams { BillType = bills.Key, BillNumberId = new[] { billNumberId } });
                    // Any code other than 200 adds that call's message to the list.
                    if (result.code != 200)
                    {
                        fails.Add(result.message);
                    }
                    else if (result.data != null && result.data.Count > 0)
                    {
                        // A successful call that returns data adds its strings joined by a
                        // full-width comma as one entry, so each bill adds at most one entry.
                        fails.Add(string.Join("，", result.data));
                    }
                }
            }
            // The batch itself always reports code 200; per-bill outcomes appear only in the list.
            return new ApiResult<List<string>>(fails);
        }
    }
}
