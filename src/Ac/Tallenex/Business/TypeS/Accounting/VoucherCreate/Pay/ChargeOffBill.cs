/*
 * Builds the voucher lines for a charge-off bill by choosing a line template from the bill's
 * charge-off type. Initialization reads that type, TemplateRowSort queues the matching
 * ItemTemplate method, and VoucherDetailsProcessAfter sets every detail's summary; the last two
 * branch on chargeoffType, so it must be read first. Each template adds lines for fixed account
 * codes through QueryUtilis.ProcessTransactionVerification, pairing Direction-false lines with
 * Direction-true ones and picking detail rows with SQL filters.
 */
using Models;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay
{
    /// <summary>
    /// 冲应模板
    /// </summary>
    public class ChargeOffBill : BaseBill
    {
        /// <summary>
        /// 冲应类型
        /// </summary>
        public int chargeoffType = 0;
        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialization()
        {
            // Reads ChargeoffType of the bill whose BillNumberId is voucherInfo.BillNumberIdStr;
            // until this runs the field stays 0, which selects the first template.
            chargeoffType = DbManger.Ado.GetInt($@"SELECT ChargeoffType FROM Bill_ARAPIndex WHERE  BillNumberId  = {voucherInfo.BillNumberIdStr}");
        }
        /// <summary>
        /// 模板行排序
        /// </summary>
        protected override void TemplateRowSort()
        {
            // Only types 0 to 5 add a template; any other value queues no template method.
            if (chargeoffType == 0)
            {
                TemplateOrder += ItemTemplate0;
            }
            else if (chargeoffType == 1)
            {
                TemplateOrder += ItemTemplate1;
            }
            else if (chargeoffType == 2)
            {
                TemplateOrder += ItemTemplate2;
            }
            else if (chargeoffType == 3)
            {
                TemplateOrder += ItemTemplate3;
            }
            else if (chargeoffType == 4)
            {
                TemplateOrder += ItemTemplate4;
            }
            else if (chargeoffType == 5)
            {
                TemplateOrder += ItemTemplate5;
            }
        }
        /// <summary>
        /// 修改摘要
        /// </summary>
        protected override void VoucherDetailsProcessAfter()
        {
            // For a type outside 0 to 5, headStr stays empty and the summary begins with the dash.
            string headStr = string.Empty;
            if (chargeoffType == 0)
            {
                headStr = "应收冲应付";
            }
            else if (chargeoffType == 1)
            {
                headStr = "预收冲预付";
            }
            else if (chargeoffType == 2)
            {
                headStr = "应收转应收";
            }
            else if (chargeoffType == 3)
            {
                headStr = "应付转应付";
            }
            else if (chargeoffType == 4)
            {
                headStr = "预收转应付";
            }
            else if (chargeoffType == 5)
            {
                headStr = "预付转应收";
            }
            // Every detail row gets the same summary naming only the first bill code, so BillCodes
            // must hold at least one entry.
            detailsModel.Fill(x => x.Comment = $"{headStr}-生成【{voucherInfo.BillCodes[0]}】");
        }
        /// <summary>
        /// Type 0: rows with IsCharged 0 go to 220201 or 220202 by the NOT IN and IN filters on one
        /// FromBillType list, and rows with IsCharged 1 form the Direction-true 1122 line.
        /// </summary>
        void ItemTemplate0()
        {
            LineConfig conf = CreateLineConfig();
            LineDbConfig pd = CreateLineDbConfig("220201");
            ProcessTransactionVerification(true, conf, pd, " AND detail.FromBillType not in(804,805,806,130,131) and detail.IsCharged = 0");

            LineConfig conf2 = CreateLineConfig();
            LineDbConfig pd2 = CreateLineDbConfig("220202");
            ProcessTransactionVerification(true, conf2, pd2, " AND detail.FromBillType in(804,805,806,130,131) and detail.IsCharged = 0");

            LineConfig conf3 = CreateLineConfig(true);
            LineDbConfig pd3 = CreateLineDbConfig("1122");
            ProcessTransactionVerification(false, conf3, pd3, " AND detail.IsCharged = 1");
        }
        /// <summary>
        /// Type 1: uncharged rows form the Direction-false 2203 line with isBid false, and charged
        /// rows form the Direction-true 112301 line with isBid true.
        /// </summary>
        void ItemTemplate1()
        {
            LineConfig conf = CreateLineConfig();
            LineDbConfig pd = CreateLineDbConfig("2203");
            ProcessTransactionVerification(false, conf, pd, " AND detail.IsCharged = 0");

            LineConfig conf2 = CreateLineConfig(true);
            LineDbConfig pd2 = CreateLineDbConfig("112301");
            ProcessTransactionVerification(true, conf2, pd2, " AND detail.IsCharged = 1");
        }
        /// <summary>
        /// Type 2: both lines use 1122 and the same ChargeOffType filter, so the same detail rows
        /// appear once on each side, differing only in Direction and isBid.
        /// </summary>
        void ItemTemplate2()
        {
            LineConfig conf = CreateLineConfig();
            LineDbConfig pd = CreateLineDbConfig("1122");
            ProcessTransactionVerification(true, conf, pd, " AND detail.ChargeOffType = 2");

            LineConfig conf2 = CreateLineConfig(true);
            LineDbConfig pd2 = CreateLineDbConfig("1122");
            ProcessTransactionVerification(false, conf2, pd2, " AND detail.ChargeOffType = 2");
        }

        /// <summary>
        /// Type 3: with no IsCharged filter, every row in a FromBillType split appears twice on
        /// 220201 or 220202, once with isBid false and Direction false and once with both true.
        /// </summary>
        void ItemTemplate3()
        {
            LineConfig conf = CreateLineConfig();
            LineDbConfig pd = CreateLineDbConfig("220201");
            ProcessTransactionVerification(false, conf, pd, " AND detail.FromBillType not in(804,805,806,130,131)");

            LineConfig conf2 = CreateLineConfig();
            LineDbConfig pd2 = CreateLineDbConfig("220202");
            ProcessTransactionVerification(false, conf2, pd2, " AND detail.FromBillType in(804,805,806,130,131)");

            LineConfig conf3 = CreateLineConfig(true);
            LineDbConfig pd3 = CreateLineDbConfig("220201");
            ProcessTransactionVerification(true, conf3, pd3, " AND detail.FromBillType not in(804,805,806,130,131)");

            LineConfig conf4 = CreateLineConfig(true);
            LineDbConfig pd4 = CreateLineDbConfig("220202");
            ProcessTransactionVerification(true, conf4, pd4, " AND detail.FromBillType in(804,805,806,130,131)");
        }


        /// <summary>
        /// Type 4: the Direction-false 2203 line takes rows with ChargeOffType 4, while the
        /// Direction-true side splits by FromBillType between 220201 and 220202 with no
        /// ChargeOffType filter.
        /// </summary>
        void ItemTemplate4()
        {
            LineConfig conf = CreateLineConfig();
            LineDbConfig pd = CreateLineDbConfig("2203");
            ProcessTransactionVerification(false, conf, pd, " AND detail.ChargeOffType = 4");

            LineConfig conf2 = CreateLineConfig(true);
            LineDbConfig pd2 = CreateLineDbConfig("220201");
            ProcessTransactionVerification(true, conf2, pd2, " AND detail.FromBillType not in(804,805,806,130,131)");

            LineConfig conf3 = CreateLineConfig(true);
            LineDbConfig pd3 = CreateLineDbConfig("220202");
            ProcessTransactionVerification(true, conf3, pd3, " AND detail.FromBillType in(804,805,806,130,131)");
        }

        /// <summary>
        /// Type 5 has the shape of type 2 but puts the Direction-true line on 112301 instead of
        /// 1122.
        /// </summary>
        void ItemTemplate5()
        {
            LineConfig conf = CreateLineConfig();
            LineDbConfig pd = CreateLineDbConfig("1122");
            ProcessTransactionVerification(true, conf, pd, " AND detail.ChargeOffType = 5");

            LineConfig conf2 = CreateLineConfig(true);
            LineDbConfig pd2 = CreateLineDbConfig("112301");
            ProcessTransactionVerification(false, conf2, pd2, " AND detail.ChargeOffType = 5");
        }

        /// <summary>
        /// Every line skips CheckPtype and ValidQty; only Direction varies, and it defaults to
        /// false.
        /// </summary>
        LineConfig CreateLineConfig(bool direction = false)
        {
            return new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction = direction
            };
        }
        /// <summary>
        /// Amounts come from detail.ChargeOffTotal and detail.NChargeOffTotal, with Bill_ARAPIndex
        /// as main table and Bill_ChargeOffBill as detail table; the template filters name columns
        /// through the detail alias.
        /// </summary>
        LineDbConfig CreateLineDbConfig(string userCode)
        {
            return new LineDbConfig()
            {
                UserCode = userCode,
                mainTableName = "Bill_ARAPIndex",
                detailTableName = "Bill_ChargeOffBill",
                SqlText = $"detail.ChargeOffTotal",
                NSqlText = $"detail.NChargeOffTotal"
            };
        }
        /// <summary>
        /// Passes this bill and chargeoffType along, so the shared routine knows which type the
        /// filters belong to.
        /// </summary>
        void ProcessTransactionVerification(bool isBid, LineConfig config, LineDbConfig dbConfig, string sqlFilter)
        {
            QueryUtilis.ProcessTransactionVerification(this, chargeoffType, isBid, config, dbConfig, sqlFilter);
        }
    }
}
