/*
 * Converts bill types to and from their integer numbers and looks up facts about a bill type in a
 * fixed table of comma-separated rows. ToInt and ToBillType are extension methods that only cast
 * or parse, and they keep no state. BillSettings casts the type to its number and turns that into
 * text. It then scans the table for the first row whose chosen column holds exactly that text and
 * returns another column of that row. The table is rebuilt on every call, and nothing is shared
 * between calls.
 */
using System;
using System.Web;

namespace TelriDor.Web.Models
{
    /// <summary>
    /// Holds only static extension methods, so callers write billType.ToInt() or
    /// number.ToBillType().
    /// </summary>
    public static class BillTypeExtensions
    {
        public static int ToInt(this BillType billtype)
        {
            // The cast yields the enum's underlying number, so passing the result to ToBillType
            // gives back the same value.
            return (int)billtype;
        }

        public static BillType ToBillType(this int billtype)
        {
            
            Enum.IsDefined(typeof(BillType), billtype);

            // Starts at NOT_VCHTYPE, so that member is what callers get back whenever parsing does
            // not succeed.
            BillType OutBillType = BillType.NOT_VCHTYPE;

            // Enum.TryParse accepts a numeric string and produces the enum value with that number
            // even when no named member has it. For example, 11 becomes the member numbered 11 if
            // one exists, and an unnamed value 11 otherwise.
            if (Enum.TryParse(billtype.ToString(), out OutBillType))
            {
           
                return OutBillType;
               
            }

            return BillType.NOT_VCHTYPE;
        }
        /// <summary>
        /// Looks up the document whose column InputOption equals this type's number and returns its
        /// column OutputOption. The columns are 0 name, 1 short code, 2 number, 3 table number and
        /// 4 flag letters. Only columns 2 and 3 hold numbers, so other input columns never match.
        /// Returns null when no row matches. Without OutputOption it returns the flag letters (the
        /// bill code's @BillFlag).
        /// </summary>
        public static string BillSettings(this BillType billType,int InputOption,int OutputOption = 4)
        {

            // Example: a type numbered 11 becomes "11" in the comparison below and matches the row
            // whose short code is XK (…,XK,11,51,AB1EKP). With InputOption 2, OutputOption 1
            // returns "XK", and the default OutputOption returns "AB1EKP".
            int Billtype = (int)billType;

            // Each row must keep exactly five comma-separated fields, because lookups index fields
            // by position. Rows ending in two commas have an empty table number and empty flags,
            // so a match on them returns an empty string, not null. Some numbers repeat, such as
            // 706 in column 2 and 133 or 71 in column 3. For those, only the earlier row is ever
            // returned.
            var bills = new[]
            {
                "仓库入库单据,RK,418,4829,AB1B2EKP",
                "仓库出库单据,CK,419,4837,AB1B2EKP",
                "仓库调拨单据,CD,420,4845,AB1B2EKP",
                "期初未实物入库单据,WR,422,0000,AB1B2EKP",
                "期初未实物出库单据,VC,421,0000,AB1B2EKP",
                "固定资产增加单,ZJ,212,2530,AB1B2E",
                "固定资产减少单,GJ,213,2535,AB1B2E",
                "固定资产折旧单,GZZJ,214,2540,E",
                "卡片原值变更,GB,410,4701,E",
                "零售单,LS,305,151,AB1EKP",
                "销售订单,XD,300,132,B1EKP",
                "组合品销售订单,ZXD,313,133,B1EKP",
                "销售出库单,XK,11,51,AB1EKP",
                "组合品销售出库单,ZXK,12,54,AB1EKP",
                "销售退货单,XT,45,52,AB1EKP",
                "组合品销售退货单,ZXT,46,55,AB1EKP",
                "收款单,XS,4,53,B1B2E",
                "受托代销收货单,SS,144,214,B2EKP",
                "受托代销结算单,SJ,145,215,AB2EP" ,
                "受托代销退货单,ST,146,216,B2EKP",
                "受托代销调价单,SI,147,217,B2EP",
                "委托代销发货单,WF,140,210,B1EKP",
                "委托代销结算单,WJ,141,211,AB1EP",
                "委托代销退货单,WT,142,212,B1EKP",
                "委托代销调价单,WI,143,213,B1EP",
                "采购订单,JD,301,133,B2EKP",
                "采购入库单,JK,34,62,AB2EKP",
                "采购退货单,JT,6,63,AB2EKP",
                "付款单,JF,66,64,B1B2E",
                "同价调拨,TD,17,69,EKKP",
                "变价调拨,BD,21,70,EKKP",
                "调拨申请单,DBSQ,22,71,EKKP",
                "报损单,BS,9,71,EKP",
                "报溢单,BY,14,72,EKP",
                "赠送单,ZS,139,171,B1B2EKP",
                "获赠单,HZ,126,172,B1B2EKP",
                "成本调价单,TJ,57,73,EKP",
                "组装拆卸单,ZZCX,16,122,EKKP",
                "借出开单,CK,87,140,B1B2EKP",
                "借进开单,JJ,71,139,B1B2EKP",
                "借出还回,CH,88,142,B1B2EKP",
                "借进还出,JC,72,141,B1B2EKP",
                "应收款增加,YZ,116,78,E",
                "应收款减少,YJ,115,79,E",
                "应付款增加,FZ,128,80,E",
                "应付款减少,FJ,129,81,E",
                "期初应付加工费增加,PZ,130,82,E",
                "期初应付加工费减少,PJ,131,83,E",
                "费用单,FY,36,123,AB1B2E",
                "其他收入单,QS,93,124,AB1B2E",
                "转款单,ZK,77,125,AE",
                "固定资产购买,GG,84,194,AB1B2E",
                "固定资产变卖,GB,85,195,AB1B2E",
                "固定资产折旧,GZ,78,196,E",
                "待摊费用发生,FF,5,192,AE",
                "待摊费用摊销,FT,10,193,AE",
                "返利核算执行单,FQ,148,245,AB1EP",
                "价保执行单,JB,149,247,AB1EP",
                "获利核算执行单,HQ,150,276,AB2EP",
                "获得价保执行单,JG,151,403,AB2EP",
                "入库货位单,RF,152,407,EKPL",
                "出库货位单,CF,153,408,EKPL",
                "货位调拨单,DF,154,409,EKPLL",
                "换货单,HH,155,428,AB1EKKP",
                "商品维修受理单,WS,157,432,AB1B2EKKP",
                "现金费用单,XF,158,499,AE",
                "业务凭证,KP,159,515,AE",
                "销售换货单,XH,160,580,AB1EKKP",
                "采购换货单,CH,161,581,AB2EKKP",
                "销售发票,XSFP,162,621,B1EP",
                "采购发票,CGFP,163,625,B2EP",
                "库存盘点,PM,306,152,EKP",
                "业务员提成规则设置,TC,164,619,P",
                "维修接件单,WJJ,165,647,B1EKP",
                "维修单,WWX,166,648,B1EKP",
                "维修取件单,WQJ,167,649,AB1EKP",
                "整机更换单,WGH,168,650,AB1EKP",
                "送修单,WSX,169,651,B2EKP",
                "送修返回单,WSF,170,652,B2EKP",
                "报修单,WBX,171,653,B1EP",
                "上门维修单,WSW,172,654,B1EKP",
                "维修品调入单,WDR,173,655,EKKP",
                "维修品调出单,WDC,174,656,EKKP",
                "维修品调拨单,WDB,175,657,EKKP",
                "维修估价单,WGJ,177,659,B1EKP",
                "快修单,KXD,178,660,B1EKP",
                "旧件回收单,HS,180,661,E",
                "会员储值充值单,CZD,181,664,E",
                "积分兑换单,JFD,183,665,B1EKP",
                "报价单,BJ,184,666,B1EP",
                "询价单,XJ,185,667,B2EP",
                "保险理赔单,LP,186,1369,B1EP",
                "分支机构调拨出库单,SCD,187,716,EKKP",
                "分支机构调拨入库单,SRD,188,719,EKKP",
                "预收款单,YSK,189,725,B1EP",
                "预付款单,YFK,190,728,B2EP",
                "领料出库单,LLD,191,729,B1B2EKP",
                "返修单,FXD,192,730,ESDB1",
                "工具入库台账单,GJR,193,731,EP",
                "工具出库台账单,GJC,194,732,EP",
                "救援单,JYD,196,733,EKPB1",
                "领料退回单,LLT,197,734,EKB1B2P",
                "维修回访单,WXHF,198,735,B1B2EP",
                "维修结算单,JDDJ,195,1463,B1EP",
                "三包索赔单,SPD,200,1464,B1B2EP",
                "其他入库单,QTRK,201,736,B2EKP",
                "其他出库单,QTCK,202,737,B1EKP",
                "请购单,QG,204,738,EP",
                "序列号调整单,XLHTZ,203,739,EP",
                "入库费用分摊,RKFT,205,740,E",
                "出库费用分摊,CKFT,206,741,E",
                "维修销售发票,WXFP,207,742,BE",
                "零售退货单,RB,215,745,AB1EKP",
                "固定资产盘点单,GDZCPD,307,2539,E",
                "资金调拨单,ZJDBD,310,4318,S",
                "提成单,TCD,311,619,S",
                "参照计划提成设置,TCSZ,309,4373,P",
                "会员批量储值充值单,PLCZD,312,664,E",
                "发出商品退货单,FCT,403,4604,B1EKP",
                "发出商品出库单,FC,402,4595,B1EKP",
                "暂估入库单,GR,400,4574,B2EKP",
                "暂估退货单,GT,401,4583,B2EKP",
                "采购暂估开票,CZG,404,4616,B2EP",
                "销售发货开票,XFH,405,4624,B1EP",
                "往来核销单,WLHX,450,4624,B1B2EP",
                "上架单,SJIA,412,4804,B1ESKD",
                "拣货单,JH,413,4796,B1ESKD",
                "运输配送单,YP,414,4818,B2ESKD",
                "运输分摊单,YSFY,415,4927,B1ESKD",
                "积分调整单,JFC,602,,",
                "消费调整单,XFT,601,,",
                "调拨退回单,DBTHD,23,,",
                "生产计划,SCJH,700,,",
                "生产任务,SCRW,701,,",
                "MRP运算,MRP,702,,",
                "领料单,SCLL,703,,",
                "退料单,SCTL,704,,",
                "完工验收单,SCYS,705,,",
                "生产费用分摊单,SCFT,706,,",
                "派工单,PG,707,,",
                "工序交接单,GXJJ,708,,",
                "工序交接单,GP,709,,",
                "车间库存盘点单,CJPD,710,,",
                "车间报损单,CJBS,711,,",
                "车间报溢单,CJBY,712,,",
                "生产费用分摊单,SCFT,706,,",
                "委外加工计划,WWJH,800,,",
                "委外加工任务,WWRW,801,,",
                "委外加工发料单,WWFL,802,,",
                "委外加工退料单,WWTL,803,,",
                "委外完工验收单,WWYS,804,,",
                "委外完工退货单,WWTH,805,,",
                "委外加工费用单,WWFY,806,,",
                "委外费用分摊单,WWFT,807,,",
                "委外加工报损单,WWBS,809,,",
                "委外加工报溢单,WWBY,810,,",
                "委外库存盘点单,WWPD,808,,",
                "采购送检单,CGSJ,107,,",
                "采购质检单,CGZJ,108,,",
                "采购拒收单,CGJS,109,,",
                "生产送检单,SCSJ,727,,",
                "生产质检单,SCZJ,728,,",
                "生产质检退回单,SCJS,729,,",
                "委外加工送检单,WWSJ,827,,",
                "委外加工质检单,WWZJ,828,,",
                "委外加工质检退回单,WWJS,829,,"
            };


            // Rows are checked in listed order, and the loop returns on the first match.
            foreach (string s in bills)
            {
                // Splitting on the comma gives five strings per row. An InputOption or
                // OutputOption outside 0 to 4 throws IndexOutOfRangeException on the first row.
                var item = s.Split(Convert.ToChar(","));

                // The test is plain text equality, so a table number written "0000" is never
                // matched by type number 0, whose text is "0".
                if (item[InputOption] == Convert.ToString(Billtype))
                {
                    
                    return item[OutputOption];
                }
            }
            // Null means no row holds the number in the chosen column. Callers must tell this
            // apart from the empty string returned for rows with blank columns.
            return null;
        }
    }
}
