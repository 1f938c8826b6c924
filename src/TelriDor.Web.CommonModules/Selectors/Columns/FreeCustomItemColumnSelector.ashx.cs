/*
 * Sets up a selector for a product's custom items. Initialize first fills in a missing item type
 * from the product. It then decides whether the quantity column may go negative and loads the item
 * type's combined settings into Context. Finally it publishes visibility flags and two data
 * providers. The order matters: GetIsCombined needs the resolved ItemTypeId, and IsCombined is
 * written to pageParams before both providers are built from it. GetIsCombined writes to Context
 * as a side effect, besides returning its flag.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Web;

using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;



using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Logger;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public class FreeCustomItemColumnSelector : ParamsPagerController<BillCustomItemParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // ItemTypeId 0 means the caller did not pass one, so it is read from the product's
            // Bas_PType row.
            if (pageParams.ItemTypeId == 0)
            {
                pageParams.ItemTypeId = GetItemTypeId(pageParams.PID);
            }

            var numType = "PositiveFloat";   //BillCustomItemSelector的js文件会根据这个字段判断数量列是否允许负数/混合计量
            var ifSerial = 0;
            var allowNegativeStock = 0;

            // Negative quantities are only considered for opening stock entry; any other case
            // keeps PositiveFloat.
            if (pageParams.IsIni && pageParams.IsStock)
            {
                GetInfo(pageParams.PID, pageParams.KID, ref ifSerial, ref allowNegativeStock);

                // Only a product that is not serial-tracked, in a stock that allows negative
                // stock, gets Float. A serial product stays PositiveFloat even when negative stock
                // is allowed.
                if (allowNegativeStock == 1 && ifSerial == 0)
                {
                    numType = "Float";
                }
            }
            Context["numType"] = numType;

            var iscombined = GetIsCombined(pageParams);
            pageParams.IsCombined = iscombined;
            // Combined entry is shown only when no item is chosen yet (ItemId 0 or a blank
            // ItemName), selection is not forced, and the item type qualified as combined.
            Context["IsCombined"] = (pageParams.ItemId == 0 || String.IsNullOrWhiteSpace(pageParams.ItemName)) && !pageParams.IsForce && iscombined == 1;
            // Each quantity column needs its own id to be positive: KID here, WID and DealBID
            // below.
            Context["ShowAccountQty"] = pageParams.ShowAccountQty && pageParams.KID > 0;
            Context["ShowWorkShopAccountQty"] = pageParams.ShowWorkShopAccountQty && pageParams.WID > 0;
            Context["ShowAllotAccountQty"] = pageParams.ShowAllotAccountQty && pageParams.DealBID > 0;
            Context["ShowMultiSelect"] = (pageParams.ItemId == 0 || String.IsNullOrWhiteSpace(pageParams.ItemName)) && pageParams.IsMulti;
            Context["ShowMQty"] = (pageParams.ItemId == 0 || String.IsNullOrWhiteSpace(pageParams.ItemName)) && !pageParams.IsForce;
            Context["isFreeItem"] = LimitSetting.LIMIT_PTYPE_BASE_FREEITEM;

            Context["PagerDataSource"] = new BillCustomItemDataProvider(pageParams);
            Context["PagerDataSource2"] = new BillMulitCustomItemDataProvider(pageParams);
        }


        public int GetIsCombined(BillCustomItemParam pageParams)
        {


            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // When referenceitemtypeid lists related item types separated by 'я', FOR XML PATH
                // joins their full names, each followed by 'я'. If that yields nothing, the item
                // type's own FullName is used.
                string sql = "SELECT iscombined,referenceitemtypeid,\r\n" +
                             "    isnull((SELECT i.FullName+'я' FROM fun_split(referenceitemtypeid,'я') t\r\n" +
                             "    INNER JOIN Bas_PType_Itemtype i ON t.SplitValue = i.ItemTypeID\r\n" +
                             "    for xml path('')),FullName)itemtypename FROM dbo.Bas_PType_Itemtype where  ItemTypeID=@ItemTypeID";

                parameters.Add("@ItemTypeID", pageParams.ItemTypeId);
                IHashObject itemTypeInfo = context.SelectFirstRow(sql, parameters);
                Context["referenceitemtypeid"] = itemTypeInfo.GetValue<string>("referenceitemtypeid");
                // Trimming removes the trailing separator left by the join, so "AяBя" becomes
                // "AяB".
                Context["itemtypename"] = itemTypeInfo.GetValue<string>("itemtypename").Trim(new[] {'я'});
                Context["ifcombined"] = itemTypeInfo.GetValue<int>("iscombined");

                // Returns 1 only when iscombined is 1 and referenceitemtypeid splits into exactly
                // two parts. "3я7" gives 1, while "3я7я9" (three parts) gives 0.
                return itemTypeInfo.GetValue<int>("iscombined") == 1 ? itemTypeInfo.GetValue<string>("referenceitemtypeid").Split(new[] { 'я' }).Length == 2 ? 1 : 0 : 0;
            }
        }


        public int GetItemTypeId(int pid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                String sql = "SELECT ItemTypeID FROM Bas_PType WHERE PID=@PID";
                parameters.Add("@PID", pid);

                return context.SelectFirstRow(sql, parameters).GetValue<int>("itemtypeid");
            }
        }

        public void GetInfo(int pid, int kid, ref int ifSerial, ref int allowNegativeStock)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@PID", pid);
                parameters.Add("@KID", kid);
                // allownegativestock is taken from the stock row only when the product's
                // costingmethod is 0 or 2; otherwise it is 0.
                String sql =
                    "SELECT ifserial,CASE WHEN costingmethod IN (0,2) THEN (SELECT AllowNegativeStock FROM Bas_Stock WHERE KID=@KID) ELSE 0 END allownegativestock FROM Bas_PType WHERE PID=@PID";

                IHashObject retval;

                retval = context.SelectFirstRow(sql, parameters);


                // When the product row is missing, the ref values keep whatever the caller passed
                // in; Initialize passes 0 for both.
                if (retval != null)
                {
                    ifSerial = retval.GetValue<int>("ifserial");
                    allowNegativeStock = retval.GetValue<int>("allownegativestock");
                }

            }
        }
    }
}
