/*
 * Builds the bill-type list for a selector grid, showing a header checkbox when multiple selection
 * is allowed. Only business source 1 is handled. It starts from a fixed list, adds production bill
 * types when a system setting is on, drops types according to BusinessParams, then filters by name
 * text. The same query fills the initial grid and answers later client calls through the web
 * method.
 */
using Ac.Core;
using Ac.Model;
using Ac.Model.QueryParams.Selecter;
using Ac.Model.S3;
using Ac.Model.System.Config;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Web.Ui.Pages.Sys.Selecter.Simple
{
    public class SysBillTypeSelect : PageController<BillTypeSelecterParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["ShowHeaderCheckBox"] = this.pageParams.IsMultiple;
            this.Context["GridDataSource"] = QueryBillType(pageParams);
        }
        /// <summary>
        /// 查询单据类型
        /// </summary>
        [WebMethod()]
        public List<SysBillTypeDto> QueryBillType(BillTypeSelecterParams queryParams)
        {
            List<SysBillTypeDto> list;

            var source = queryParams.BusinessSource;

            // Any other business source throws NotImplementedException, including during page
            // initialization.
            if (source == 1)
            {
                list = BusinessBillVoucherImportBatch(queryParams);
            }
            else
            {
                throw new System.NotImplementedException("未实现该业务来源");
            }

            return list;
        }

        private List<SysBillTypeDto> BusinessBillVoucherImportBatch(BillTypeSelecterParams queryParams)
        {
            List<SysBillTypeDto> list = new() {
                new(305, "零售单"),
                new(215, "零售退货单"),
                new(11, "销售出库单"),
                new(45, "销售退货单"),
                new(160, "销售换货单"),
                new(34, "采购入库单"),
                new(6, "采购退货单"),
                new(161, "采购换货单"),
                new(201, "其他入库单"),
                new(14, "报溢单"),
                new(116, "应收增加单"),
                new(115, "应收减少单"),
                new(128, "应付增加单"),
                new(129, "应付减少单"),
                new(189, "预收款单"),
                new(190, "预付款单"),
                new(4, "收款单"),
                new(66, "付款单"),
                new(450, "往来核销单"),
                new(36, "费用单"),
                new(158, "现金费用单"),
                new(93, "其他收入单"),

                new(57, "成本调价单"),
                new(77, "转款单"),
                new(159, "调账单"),
                new(205, "入库费用分摊单"),

                new(181,"会员储值充值单"),

                new(312,"会员批量储值充值单"),
            };

            // The production types are added only when the S3_Sys_SysData row named
            // ProdcutClassify has SubValue "1".
            if (DbManger.Queryable<S3_Sys_SysData>().Where(p => p.SubName == "ProdcutClassify").First()?.SubValue == "1")
            {
                list.AddRange(new[]
                {
                    new SysBillTypeDto(706,"生产费用分摊单"),
                    new SysBillTypeDto(712,"车间报溢单"),
                    new SysBillTypeDto(804,"委外完工验收单"),
                    new SysBillTypeDto(805,"委外完工退货单"),
                    new SysBillTypeDto(806,"委外加工费用单"),
                    new SysBillTypeDto(807,"委外费用分摊单"),
                    new SysBillTypeDto(810,"委外加工报溢单")
                });

            }

            List<int> removeBillType = new();

            // BusinessParams "2", "3" or "4" drop only 450, while "5" and "6" drop longer lists.
            // Any other value keeps every type. Production codes such as 706 simply match nothing
            // when that list was not added.
            if (queryParams.BusinessParams == "2" || queryParams.BusinessParams == "3" || queryParams.BusinessParams == "4")
            {
                removeBillType = new() { 450 };
            }
            else if (queryParams.BusinessParams == "5")
            {
                removeBillType = new()
                {
                    450,
                    205,
                    77,
                    201,
                    14,
                    189,
                    190,
                    4,
                    66,
                    36,
                    158,
                    57,
                    159,                    
                    706,
                    712,
                };
            }
            else if (queryParams.BusinessParams == "6")
            {
                removeBillType = new()
                {
                     450,
                    205,
                    77,
                    201,
                    14,
                    158,
                    57,
                    159,
                    181,
                    312,
                    706,
                    712,
                    810
                };
            }

            if (removeBillType.Count > 0)
            {
                list.RemoveAll(p => removeBillType.Contains(p.BillType));
            }


            // Text is matched as a substring of BillName, and null, empty or whitespace text
            // returns the whole list. Example: BusinessParams "2" with text 退货 keeps 215, 45 and
            // 6, plus 805 when production types are on.
            if (!queryParams.Text.IsNullOrWhiteSpace())
            {
                return list.Where(p => p.BillName.Contains(queryParams.Text)).ToList();
            }

            return list;
        }
    }
}
