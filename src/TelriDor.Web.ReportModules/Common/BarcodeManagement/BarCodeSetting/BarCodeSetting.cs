/*
 * Backs a page where the session's operator edits barcode print settings. Initialize loads that
 * operator's saved row, or fixed defaults, and a list of selectable price sources into the page
 * context. saveData writes the edited values back through a stored procedure. The price list is
 * built from the price name table and filtered by LimitSetting flags, and it always starts with a
 * no-price entry.
 */
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Common.BarcodeManagement.BarCodeSetting
{
    public class BarCodeSetting : Page
    {
        /// <summary>
        /// Only the session operator's settings are read. The fetched associate value is not placed
        /// in the context. true is passed as the default when reading the
        /// TelriDor.Settings.DefaultPrecision app setting.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            IHashObject result = GetBarCodeSettings(SessionManager.EID);
            this.Context["preprice"] = result["price"];
            this.Context["digit"] = result["digit"];
            this.Context["precision"] = result["precision"];
            this.Context["uid"] = result["uid"];
            // The price list is rebuilt from the database on every page load.
            this.Context["pricedatasource"] = GetPriceLimitDataSource();
            this.Context["defaultprecision"] = Galbenia.Configuration.AppSettings.GetBool("TelriDor.Settings.DefaultPrecision", true);
        }

        /// <summary>
        /// 获取条码设置
        /// </summary>
        /// <param name="eid">操作员ID</param>
        /// <returns></returns>
        public IHashObject GetBarCodeSettings(int eid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters plist = new SqlDbParameters();
                plist.Add("@eid", eid);
                // When a row exists with null columns, ISNULL gives digit 4 and 0 for everything
                // else. The no-row fallback below uses precision 1, so an operator with no row
                // gets precision 1 while a null column gives 0.
                IHashObject result = db.SelectFirstRow("SELECT ISNULL(Associate,0) AS Associate,ISNULL(Price,0) AS Price,ISNULL(Digit,4) AS Digit,ISNULL(Precision,0) AS Precision ,ISNULL(UID,0) AS UID   FROM Sys_OperatorConfig where EID =@eid ", plist);
                // No row for this operator, so the defaults are built with lower-case keys, the
                // same keys Initialize reads.
                if (result == null)
                {
                    result = new HashObject();
                    result["associate"] = 0;
                    result["price"] = 0;
                    result["digit"] = 4;
                    result["precision"] = 1;
                    result["uid"] = 0;
                }
                return result;
            }
        }

        /// <summary>
        /// Builds the source for choosing a price. Each item has pricename (display text),
        /// pricefield (column name) and price (the id from Bas_PriceNameSet). The order is fixed:
        /// the no-price entry, then sale prices 1 to 10, then retail, top and low. Each of these is
        /// added only when its LimitSetting flag is true.
        /// </summary>
        public IHashObjectList GetPriceLimitDataSource()
        {
            IHashObjectList dataSource = new HashObjectList();

            #region 不打印单价
            // The no-price entry uses the int 0 for both price and pricefield, while every other
            // entry uses a field-name string for pricefield.
            IHashObject item = new HashObject();
            item["pricename"] = "不打印单价";
            item["price"] = 0;
            item["pricefield"] = 0;
            dataSource.Add(item);
            #endregion

            // Lookup keyed by FiledName: the key maps to SetName, and the key plus "value" maps to
            // the row id. For example, the row (presaleprice1, Price A, 3) gives
            // priceNames["presaleprice1"] = "Price A" and priceNames["presaleprice1value"] = 3.
            IHashObject priceNames = new HashObject();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var priceNameData = db.QueryDataTable("SELECT FiledName,SetName,id FROM dbo.Bas_PriceNameSet");
                for (int i = 0; i < priceNameData.Rows.Count; i++)
                {
                    // Columns are read by position, in SELECT order: 0 is FiledName, 1 is SetName,
                    // 2 is id.
                    var text = priceNameData.Rows[i][1].ToString();
                    var value = priceNameData.Rows[i][0].ToString();

                    priceNames[value] = text;
                    priceNames[value + "value"] = Convert.ToInt32(priceNameData.Rows[i][2]);
                }
            }

            #region presaleprice1
            // Each block below repeats this pattern, and its "value" key suffix must match the one
            // written in the loop above.
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE1)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("presaleprice1");
                item["pricefield"] = "presaleprice1";
                item["price"] = priceNames.GetValue<int>("presaleprice1value");
                dataSource.Add(item);
            }
            #endregion

            #region presaleprice2
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE2)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("presaleprice2");
                item["pricefield"] = "presaleprice2";
                item["price"] = priceNames.GetValue<int>("presaleprice2value");
                dataSource.Add(item);
            }
            #endregion

            #region presaleprice3
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE3)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("presaleprice3");
                item["pricefield"] = "presaleprice3";
                item["price"] = priceNames.GetValue<int>("presaleprice3value");
                dataSource.Add(item);
            }
            #endregion

            #region presaleprice4
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE4)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("presaleprice4");
                item["pricefield"] = "presaleprice4";
                item["price"] = priceNames.GetValue<int>("presaleprice4value");
                dataSource.Add(item);
            }
            #endregion

            #region presaleprice5
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE5)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("presaleprice5");
                item["pricefield"] = "presaleprice5";
                item["price"] = priceNames.GetValue<int>("presaleprice5value");
                dataSource.Add(item);
            }
            #endregion

            #region presaleprice6
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE6)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("presaleprice6");
                item["pricefield"] = "presaleprice6";
                item["price"] = priceNames.GetValue<int>("presaleprice6value");
                dataSource.Add(item);
            }
            #endregion

            #region presaleprice7
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE7)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("presaleprice7");
                item["pricefield"] = "presaleprice7";
                item["price"] = priceNames.GetValue<int>("presaleprice7value");
                dataSource.Add(item);
            }
            #endregion

            #region presaleprice8
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE8)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("presaleprice8");
                item["pricefield"] = "presaleprice8";
                item["price"] = priceNames.GetValue<int>("presaleprice8value");
                dataSource.Add(item);
            }
            #endregion

            #region presaleprice9
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE9)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("presaleprice9");
                item["pricefield"] = "presaleprice9";
                item["price"] = priceNames.GetValue<int>("presaleprice9value");
                dataSource.Add(item);
            }
            #endregion

            #region presaleprice10
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE10)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("presaleprice10");
                item["pricefield"] = "presaleprice10";
                item["price"] = priceNames.GetValue<int>("presaleprice10value");
                dataSource.Add(item);
            }
            #endregion

            #region retailprice
            // retailprice, topsaleprice and lowsaleprice have the same shape, and their display
            // names also come from Bas_PriceNameSet.
            if (LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("retailprice");
                item["pricefield"] = "retailprice";
                item["price"] = priceNames.GetValue<int>("retailpricevalue");
                dataSource.Add(item);
            }
            #endregion

            #region topsaleprice
            if (LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("topsaleprice");
                item["pricefield"] = "topsaleprice";
                item["price"] = priceNames.GetValue<int>("topsalepricevalue");
                dataSource.Add(item);
            }
            #endregion

            #region lowsaleprice
            if (LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
            {
                item = new HashObject();
                item["pricename"] = priceNames.GetValue<string>("lowsaleprice");
                item["pricefield"] = "lowsaleprice";
                item["price"] = priceNames.GetValue<int>("lowsalepricevalue");
                dataSource.Add(item);
            }
            #endregion

            // Holds only the no-price entry when every LimitSetting flag is false.
            return dataSource;
        }

        /// <summary>
        /// Writes settings for the session's operator only, whatever the client sends. Null price,
        /// digit and precision become 0, 4 and 1, the same as GetBarCodeSettings' no-row defaults.
        /// uid is passed as given, and the associate flag is always sent as 1.
        /// </summary>
        [WebMethod]
        public void saveData(IHashObject data)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters plist = new SqlDbParameters();
                plist.Add("@eid", SessionManager.EID);
                plist.Add("@PriceValue", data["price"] ?? 0);
                plist.Add("@ifAssociate", 1);
                plist.Add("@Digit", data["digit"] ?? 4);
                plist.Add("@Precision", data["precision"] ?? 1);
                plist.Add("@uid", data["uid"]);
                db.ExecuteNonQueryProcedure("GP_SaveOperatorConfig", plist);
            }
        }
    }
}
