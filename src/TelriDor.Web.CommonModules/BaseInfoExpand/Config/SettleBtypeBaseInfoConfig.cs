/*
 * Supplies a fixed map from field keys to Chinese display captions, each prefixed with 结算单位. The
 * map covers names, prices, banking, month-end and reconciliation days, latest bill dates, and
 * three numbered contact blocks. Both members return the same contents, because CaptionList simply
 * calls SetCaption, which builds the dictionary from a collection initializer. There is no shared
 * state, so reads need no particular order.
 */
using Galbenia.Dependency;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.BaseInfoExpand.Config
{
    public class SettleBtypeBaseInfoConfig : IBaseInfoConfig
    {
        /// <summary>
        /// 属性存储
        /// </summary>
        public Dictionary<string, string> CaptionList
        {
            // Each read calls SetCaption and returns a new dictionary. Edits a caller makes to it
            // are not seen by later reads, and reading it repeatedly in a loop rebuilds every
            // entry each time.
            get
            {
                return SetCaption();

            }
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> SetCaption()
        {
            // Keys use the default case-sensitive comparer, so lookups must match the spelling
            // exactly: SkmonthDay but Fkmonthday, goodsimg in lower case, WWW in upper case. A
            // repeated key in this initializer would throw ArgumentException on the first read,
            // since Add rejects duplicates. The three contact blocks follow one pattern, a field
            // stem plus 1, 2 or 3, so Linktel2 is the second contact's phone.
            return new Dictionary<string, string>
            {

                { "Name", "结算单位简名" },
                { "PyCode", "结算单位拼音码" },
                { "CreateDate", "结算单位建档日期" },
                { "EFullname", "结算单位关联职员" },
                { "AFullname", "结算单位地区" },
                { "ArLimit", "结算单位信用额度" },
                { "BuyPriceType", "结算单位适用进价" },
                { "SaleDiscount", "结算单位销售折扣" },
                { "BuyDiscount", "结算单位采购折扣" },
                { "SalePriceType", "结算单位适用售价" },
                { "CFullname", "结算单位关联币种" },
                { "PriceTrackEnable", "结算单位启用价格跟踪" },
                { "Tel1", "结算单位电话1" },
                { "Tel2", "结算单位电话2" },
                { "Tel3", "结算单位电话3" },
                { "Fax", "结算单位传真" },
                { "Email", "结算单位电子邮件" },
                { "WWW", "结算单位网络地址" },
                { "PostCode", "结算单位邮编" },
                { "TelAndAddress", "结算单位地址" },
                { "TaxNumber", "结算单位税号" },
                { "BankAndAcount", "结算单位银行账号" },
                { "Bank", "结算单位银行户名" },
                { "BankName", "结算单位开户银行" },
                { "Comment", "结算单位备注" },
                { "goodsimg", "结算单位图片" },
                { "SkmonthDay", "结算单位收款月结日" },
                { "Fkmonthday", "结算单位付款月结日" },
                { "PaymentLTime", "结算单位付款期限" },
                { "ARLimitTime", "结算单位收款期限" },
                { "Dzdays", "结算单位收款每月对账日期" },
                { "Fkdzdays", "结算单位付款每月对账日期" },
                { "Ltsaleoutsday", "结算单位最近销售出库日" },
                { "Ltbuyinsday", "结算单位最近采购入库日" },
                { "Ltsaleorderday", "结算单位最近销售订货日" },
                { "Ltbuyorderday", "结算单位最近采购订货日" },
                { "Ltsalertday", "结算单位最近销售退货日" },
                { "Ltbuyrtday", "结算单位最近采购退货日" },
                { "Linkman1", "结算单位联系人1-姓名" },
                { "Linksex1", "结算单位联系人1-性别" },
                { "Linkbirthday1", "结算单位联系人1-生日" },
                { "Linkjob1", "结算单位联系人1-职务" },
                { "Linkcall1", "结算单位联系人1-称呼" },
                { "Linkemail1", "结算单位联系人1-邮件" },
                { "Linktel1", "结算单位联系人1-电话" },
                { "Linkmobile1", "结算单位联系人1-手机" },
                { "Linkpost1", "结算单位联系人1-邮编" },
                { "Linkaddress1", "结算单位联系人1-地址" },
                { "Linkcomment1", "结算单位联系人1-备注" },

                { "Linkman2", "结算单位联系人2-姓名" },
                { "Linksex2", "结算单位联系人2-性别" },
                { "Linkbirthday2", "结算单位联系人2-生日" },
                { "Linkjob2", "结算单位联系人2-职务" },
                { "Linkcall2", "结算单位联系人2-称呼" },
                { "Linkemail2", "结算单位联系人2-邮件" },
                { "Linktel2", "结算单位联系人2-电话" },
                { "Linkmobile2", "结算单位联系人2-手机" },
                { "Linkpost2", "结算单位联系人2-邮编" },
                { "Linkaddress2", "结算单位联系人2-地址" },
                { "Linkcomment2", "结算单位联系人2-备注" },

                { "Linkman3", "结算单位联系人3-姓名" },
                { "Linksex3", "结算单位联系人3-性别" },
                { "Linkbirthday3", "结算单位联系人3-生日" },
                { "Linkjob3", "结算单位联系人3-职务" },
                { "Linkcall3", "结算单位联系人3-称呼" },
                { "Linkemail3", "结算单位联系人3-邮件" },
                { "Linktel3", "结算单位联系人3-电话" },
                { "Linkmobile3", "结算单位联系人3-手机" },
                { "Linkpost3", "结算单位联系人3-邮编" },
                { "Linkaddress3", "结算单位联系人3-地址" },
                { "Linkcomment3", "结算单位联系人3-备注" },

            };
        }
    }
}
