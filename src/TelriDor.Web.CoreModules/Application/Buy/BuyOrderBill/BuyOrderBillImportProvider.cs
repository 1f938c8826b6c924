/*
 * Imports purchase order bills from spreadsheet rows, where each WholeIndexModelDto is one bill
 * header with its detail rows. Verify runs the header and detail checks, writes the first error
 * into the dto's ErrMsg and ErrNum, and emits one ResultData per detail row. SaveExcelData walks
 * the same list and skips bills whose ErrMsg is set. It maps the rest to BuyOrderBillEntity, fills
 * defaults in PackageModel, passes each bill to the domain service's ImportBill, and overwrites
 * result entries in place. It expects resultList to hold one entry per detail row in bill order,
 * the layout Verify produces, so Verify must run first on the same list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.Config;
using AutoMapper;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    /// <summary>
    /// 订购单导入实现类
    /// </summary>
    [IocServiceNamed("BuyOrderBillImportProvider")]
    public class BuyOrderBillImportProvider : WholeBillImport, ITransientDependency
    {
        #region 域层开发调用
        /// <summary>
        /// 采购订购单领域服务
        /// </summary>
        private IBuyOrderBillDomainService domainService;
        /// <summary>
        /// 扩展Automapper
        /// </summary>
        private IGalbeniaObjectMapper mapper { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="domainService">采购订购单领域服务</param>
        /// <param name="mapper">扩展Automapper</param>
        public BuyOrderBillImportProvider(IBuyOrderBillDomainService domainService, IGalbeniaObjectMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// Appends detailNum entries for one bill, all tagged with rowId. A null input means
        /// success: ReturnID 0 and an empty message. Otherwise every entry gets -2. When errorNum
        /// names a detail, only that entry carries the real message and the others get the generic
        /// failure text; when errorNum is null, all carry input.ErrorMessage. For example,
        /// detailNum 3 with errorNum 1 gives generic, real, generic.
        /// </summary>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            if (input == null)
            {
                for (int i = 0; i < detailNum; i++)
                {
                    output.Add(new ResultData(rowId, 0, ""));
                }

            }
            else
            {
                for (int i = 0; i < detailNum; i++)
                {
                    string tempErrMsg = errorNum != null ? "导入验证失败" : input.ErrorMessage;
                    output.Add(new ResultData(rowId, -2,
                        i == errorNum ? input.ErrorMessage : tempErrMsg));
                }
            }


        }
        #endregion

        #region 组装单据明细数据
        /// <summary>
        /// 验证详单数据
        /// </summary>
        /// <param name="list">明细信息</param>
        /// <param name="dto">单据头数据</param>
        public ValidationResult VerifyDetaiData(List<WholeBillModelDto> list, WholeIndexModelDto dto)
        {
            // i is the 0-based position of the detail being checked, stored in dto.ErrNum so the
            // caller can tie the error to one row.
            int i = 0;
            if (!String.IsNullOrEmpty(dto.ReachDate))
            {
                // This header check runs before any detail check and leaves ErrNum as it is, so
                // its message is not tied to a single detail row.
                if (Convert.ToDateTime(dto.ReachDate) < Convert.ToDateTime(dto.BillDate))
                    return new ValidationResult("到货时间不能小于单据日期！");
            }

            foreach (WholeBillModelDto item in list)
            {
                //生产日期验证
                var checkProduceResult = CommonAppValidator.CheckProduceValiGoods(dbContext, item.PID.Value, item.ProduceDate, item.GoodsNumber, item.ValidDate, i + 1);
                // The produce-date check gets the 1-based position i + 1, while the validity check
                // below gets the 0-based i. Checking stops at the first failing detail and returns
                // only its first error with a non-empty message.
                if (checkProduceResult.HasError())
                {
                    dto.ErrNum = i;
                    return checkProduceResult.FirstOrDefault(t => !String.IsNullOrEmpty(t.ErrorMessage));
                }
                //验证日期
                var checkbarcode = CommonAppValidator.CheckPtypeValidate(item.ValidDate, i, "", "usercode");

                if (checkbarcode.HasError())
                {
                    dto.ErrNum = i;
                    return checkbarcode.FirstOrDefault(t => !String.IsNullOrEmpty(t.ErrorMessage));
                }

                // When the free-item setting is on, a product with an item type above 0 must also
                // carry an item id above 0.
                if (UserConfigSetting.IsFreeItem && item.ItemTypeID > 0 && item.ItemID <= 0)
                {
                    dto.ErrNum = i;
                    return new ValidationResult("该商品必须填写正确的自由项");
                }
                i++;
            }

            // Null tells the caller that the header and every detail passed.
            return null;
        }
        #endregion

        #region 验证详单及头的数据
        /// <summary>
        /// 验证详单及头的数据
        /// </summary>
        /// <param name="data">Excel数据</param>
        public override List<ResultData> Verify(object data)
        {

            List<ResultData> output = new List<ResultData>();

            List<WholeIndexModelDto> list = data as List<WholeIndexModelDto>;

            // The counter is 1-based and counts bills, not rows; it becomes the RowID of every
            // entry a bill produces.
            int imortOrders = 1;//订单计数器

            foreach (WholeIndexModelDto dto in list)
            {
                // An ErrMsg that is already set means the bill failed before this method ran, so
                // its rows are marked failed without running the detail checks.
                if (String.IsNullOrEmpty(dto.ErrMsg))
                {
                    {
                        ValidationResult result = VerifyDetaiData(dto.Details, dto);
                        // Writing the message back into dto.ErrMsg is what makes SaveExcelData
                        // skip this bill; an empty string lets the bill through.
                        dto.ErrMsg = result == null ? "" : result.ErrorMessage;
                        AddValidResult(output, result, imortOrders, dto.DetailNum, dto.ErrNum);
                    }
                }
                else
                {
                    for (int i = 0; i < dto.DetailNum; i++)
                    {
                        // Same marking as AddValidResult, except the generic text here ends with
                        // "!".
                        string tempErrMsg = dto.ErrNum != null ? "导入验证失败!" : dto.ErrMsg;
                        tempErrMsg = i == dto.ErrNum ? dto.ErrMsg : tempErrMsg;
                        ResultData returnData = new ResultData(imortOrders, -2,
                            tempErrMsg);
                        output.Add(returnData);
                    }
                }

                imortOrders++;

            }
            return output;
        }
        #endregion

        #region SaveData
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="data">导入的数据</param>
        /// <param name="resultList">导入返回的结果集</param>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            //订单计数器
            int imortOrders = 0;
            // imortOrders is a 0-based index into resultList that advances by DetailNum per bill.
            // For bills with DetailNum 2, 3 and 1 where the second failed verification, entries
            // 0–1 are written, 2–4 are skipped and 5 is written.
            try
            {

                List<WholeIndexModelDto> list = data as List<WholeIndexModelDto>;
                BuyOrderBillEntity importEntity = new BuyOrderBillEntity();
                importEntity.Details = new List<BuyOrderBillDetailEntity>();
                importEntity.UserDefineDetail = new List<UserDefineBillDetailEntity>();
                importEntity.UserDefineIndex = new UserDefineBillIndexEntity();

                for (int i = 0; i < list.Count; i++)
                {

                    var dto = list[i];
                    //不是明细行存储错误信息
                    if (!string.IsNullOrEmpty(dto.ErrMsg))
                    {
                        // Skipped bills keep the entries written during verification; only the
                        // index moves past them.
                        imortOrders += dto.DetailNum;
                        continue;
                    }

                    // A fresh entity is mapped from each dto, so no values carry over from the
                    // previous bill.
                    importEntity = mapper.Map<BuyOrderBillEntity>(dto);

                    PackageModel(importEntity);

                    // Each bill is imported in its own call. A failed result only marks this
                    // bill's rows, while a thrown exception falls through to the catch below.
                    var result = domainService.ImportBill(dbContext, importEntity);

                    string tempErrMgr = "导入验证失败!";
                    if (result.IsSuccess())
                    {
                        tempErrMgr = "";
                    }
                    else
                    {
                        tempErrMgr = result.Msg;
                    }
                    for (int j = 0; j < dto.DetailNum; j++)
                    {
                        // Entries are replaced, not appended, so resultList must already have an
                        // entry at every index. RowID here is the row index, not the bill counter
                        // used in Verify.
                        resultList[imortOrders] = new ResultData()
                        {
                            ErrMsg = tempErrMgr,
                            ReturnID = result.IsSuccess() ? 0 : -2,
                            RowID = imortOrders,
                        };
                        imortOrders++;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception marks every row from the current bill onward as failed; rows of
                // bills handled earlier in the loop keep their results.
                for (int i = imortOrders; i < resultList.Count; i++)
                {
                    resultList[i].ErrMsg = ex.Message;
                    resultList[i].ReturnID = -2;
                }
            }


        }

        /// <summary>
        /// 封装DO实体
        /// </summary>
        /// <param name="bill">采购订购单详情实体对象</param>
        public void PackageModel(BuyOrderBillEntity bill)
        {

            // A null bill is returned unchanged.
            if (bill == null)
            {
                return;
            }

            // Header fields not taken from the sheet are reset: BillNumberId to -1, the shipping
            // and article fields to blank, the maker to the session EID, the SID from the current
            // user settings, and IsImport to 1.
            bill.BillNumberId = -1;
            bill.WayBillCode = "";//运单号
            bill.WayMode = "";//运输方式Code
            bill.PackWay = "";//运输方式名称
            bill.Maker = SessionManager.EID;
            bill.ArticlesNumber = "";
            bill.SID = UserInfoSetting.SID;
            bill.IsImport = 1;
            bill.PrePriceNum = 0;
            // detailIndex gives each detail the same 0-based value for ShowOrder and __RowIndex,
            // in list order.
            int detailIndex = 0;
            foreach (var item in bill.Details)
            {
                item.SID = UserInfoSetting.SID;
                item.ShowOrder = detailIndex;
                item.__RowIndex = detailIndex++;
                item.MUnitMsg = "";
                item.FloatUnitMsg = "";
                item.StopReason = "";
                item.PriceSource = "excel导入";
                // A FloatUID of 0 is stored as -1; any other value is kept.
                item.FloatUID = item.FloatUID == 0 ? -1 : item.FloatUID;
            }
            foreach (var atype in bill.MultAType)
            {
                // Each account line's Total is copied from its TotalInMoney.
                atype.Total = atype.TotalInMoney;
            }
            var userDefineDetailIndex = 0;
            foreach (var item in bill.UserDefineDetail)
            {
                // User-defined detail rows get their own 0-based __RowIndex, counted separately
                // from Details.
                item.__RowIndex = userDefineDetailIndex;
                userDefineDetailIndex++;
            }
        }

        /// <summary>
        /// 转换列信息
        /// </summary>
        /// <param name="dt">导入的数据</param>
        /// <returns>结果集数据</returns>
        public override ResultOutput DataTableToBilInfo(DataTable dt)
        {
            // Column conversion is left entirely to the base WholeBillImport.
            return base.DataTableToBilInfo(dt);
        }
        #endregion
    }
}
