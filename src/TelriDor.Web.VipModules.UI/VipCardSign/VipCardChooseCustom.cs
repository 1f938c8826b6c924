/*
 * Backs a popup for choosing a customer unit for a member card. On initialization the page
 * controller puts into its context a data source built from its page parameters, plus buy and sale
 * price type lists. The data source loads one customer by BID into a DataTable, joined with its
 * assist, credit, area, employee, denominated unit and link-man rows. SetQueryParams changes only
 * that BID. DataFormat then adds display columns and blanks placeholder values, one row at a time.
 */
using System;
using System.Data;
using System.IO;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.VipModules.UI.VipCardSign.DataSource;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.VipModules.UI.VipCardSign
{
    /// <summary>
    /// 会员卡_选择单位弹出页面
    /// </summary>
    public class VipCardChooseCustom : ParamsPagerController<PageVipCardChooseCustomSetDataSource>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Built from the page parameters, so the customer it loads is the one whose BID they
            // carry; SetQueryParams can replace that BID later.
            Context["Btypes"] = new VipCardChooseCustomSetDataSource(pageParams);
            // "0=无" adds a "none" choice ahead of the price type list.
            Context["buyprice"] = "0=无," + Resolve<IPublicAppService>().GetBuyPriceTypeList();
            // The sale list gets the same prefix, so both price drop-downs offer key 0 as their
            // first choice.
            Context["saleprice"] = "0=无," + Resolve<IPublicAppService>().GetPriceTypeList();
        }
    }

    /// <summary>
    /// 会员卡_选择单位弹出页面分页数据集提供者
    /// </summary>
    [Serializable]
    public class VipCardChooseCustomSetDataSource : MemoryDataProviderBase<PageVipCardChooseCustomSetDataSource>
    {
        public VipCardChooseCustomSetDataSource(PageVipCardChooseCustomSetDataSource queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }


        /// <summary>
        /// 客户查询
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public DataTable DataFormat(DataTable table)
        {
            // DataTable.Columns.Add throws when a column of that name already exists, so
            // DataFormat can run only once on a given table.
            table.Columns.Add("linkman", typeof(string));//[!] [联系人处理]
            table.Columns.Add("tel", typeof(string));// [!] [联系人处理]
            table.Columns.Add("priceName", typeof(string));// [!] [价格处理]
            string tel = "";
            string priceName = "";
            // Reset after each row so values do not carry over to the next customer.
            string linkMan = "";

            // Rows are changed in place, so the caller's table is modified as well as returned.
            foreach (DataRow item in table.Rows)
            {
                // 9999 and -9999 are stored for "not set" and are shown as blank.
                if (item["arlimittime"] != System.DBNull.Value && Convert.ToInt32(item["arlimittime"]) == 9999)
                    item["arlimittime"] = System.DBNull.Value;
                // Convert.ToInt32 rounds a fractional value, so a stored 9999.4 also counts as the
                // marker and is blanked; a value that cannot be converted throws.
                if (item["paymentltime"] != System.DBNull.Value && Convert.ToInt32(item["paymentltime"]) == 9999)
                    item["paymentltime"] = System.DBNull.Value;
                if (item["buyzekou"] != System.DBNull.Value && Convert.ToInt32(item["buyzekou"]) == -9999)
                    item["buyzekou"] = System.DBNull.Value;
                if (item["salezekou"] != System.DBNull.Value && Convert.ToInt32(item["salezekou"]) == -9999)
                    item["salezekou"] = System.DBNull.Value;

                //增加判断联系人和联系方式问题
                if (!string.IsNullOrEmpty(item["tel1"] as string))
                    tel = item["tel1"] as string;
                // tel2 and tel3 get a backslash separator only when a number comes before them.
                // For example, tel1 empty, tel2 "555" and tel3 "777" gives "555\777".
                if (!string.IsNullOrEmpty(item["tel2"] as string))
                {
                    if (string.IsNullOrEmpty(tel))
                        tel = item["tel2"] as string;
                    else
                        tel = tel + "\\" + item["tel2"];
                }
                if (!string.IsNullOrEmpty(item["tel3"] as string))
                {
                    if (string.IsNullOrEmpty(tel))
                        tel = item["tel3"] as string;
                    else
                        tel = tel + "\\" + item["tel3"];
                } 
                // Same joining rule for the two contacts; if both are empty the result is null.
                linkMan = string.IsNullOrEmpty(item["linkman1"] as string) ? item["linkman2"] as string : ((item["linkman1"] as string) + (string.IsNullOrEmpty(item["linkman2"] as string) ? "" : "\\" + item["linkman2"]));
                
                // If all three phone columns are empty, tel stays the empty string.
                item["tel"] = tel; 
                // Never filled in here, so priceName is always an empty string.
                item["priceName"] = priceName;
                // For example, linkman1 "A" and linkman2 "B" give "A\B", while linkman1 empty and
                // linkman2 "B" give just "B".
                item["linkman"] = linkMan;
                priceName = ""; tel = ""; linkMan = "";
            }


            // The same table object that was passed in, now with three extra columns.
            return table;
        }

        protected override DataTable Query()
        {
            // The context is disposed when this block ends. The DataTable is already filled by
            // then, so it stays usable after the method returns.
            using (var cnn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                var parameter = new SqlDbParameters();
                // This is the only filter in the query, and its value is whatever SetQueryParams
                // last copied in.
                parameter.Add("@BID", queryParams.Bid);

                // Inner joins drop customers that have no assist or credit row. The link-man joins
                // can return several rows for one BID, and TEL1 comes from the denominated unit's
                // contacts. Credit -1 is returned as NULL.
                DataTable dt = cnn.QueryDataTable(@" SELECT  B.* ,BA.TelAndAddress,ba.PostCode,
            ba.TaxNumber,ba.BankName,ba.BankAndAcount,
            ba.Comment,ba.ARLimitTime,ba.paymentLTime,
            c.typeId AS cdenominatedid,  CASE BC.Credit WHEN -1 THEN NULL ELSE
            bc.Credit END	 AS arLimit,
				c.UserCode AS denusercode,
                c.FullName AS denfullname,
                A.FullName AS areaName,
                E.FullName AS efullname,
                CASE WHEN((SELECT    COUNT(*)
            FROM      dbo.Bas_BType_Picture BP
                      INNER JOIN dbo.Bas_Picture p ON p.PicID = BP.PicID    
            WHERE     BP.BID = B.BID
                ) > 0) THEN '有'
            ELSE '无'
            END ImgURL,
                BC1.LinkTel AS TEL1
                FROM    dbo.Bas_BType B
            INNER JOIN dbo.Bas_BType_Assist BA ON BA.BID = B.BID
            INNER JOIN dbo.Bas_Btype_Credit BC ON BC.BID = B.BID
            LEFT JOIN dbo.Bas_BType_LinkMan BL ON BL.BID = B.BID
            LEFT JOIN dbo.Bas_AreaType A ON A.ARID = BA.ArID
            LEFT JOIN dbo.Bas_Employee E ON E.EID = B.EID
            LEFT JOIN dbo.Bas_BType c ON B.denominatedid = c.BID
            LEFT JOIN dbo.Bas_BType_LinkMan BC1 ON C.BID = BC1.BID
            WHERE B.BID  = @BID; ", parameter);

                // Empty when no customer has this BID.
                return dt;
            }
        }

        /// <summary>
        /// Only Bid is copied and any other values on the argument are ignored; the next Query
        /// reads this Bid.
        /// </summary>
        public override void SetQueryParams(PageVipCardChooseCustomSetDataSource arguemnt)
        {
            queryParams.Bid = arguemnt.Bid;
        }
    }
}
