/*
 * Saves advanced price settings by packing the DTO's detail lines into a three-column DataTable.
 * It passes that table and the two top-level flags to the Gp_AdvancedPriceSet stored procedure,
 * then clears the SysDataSetting cache so later reads see the change.
 */
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Data;


namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service
{
    public class AdvancedPriceSetService:IAdvancedPriceSetService
    {
        public int Save(AdvancedPriceSetDto dto) {
            DataTable ddt = new DataTable();
            IList<AdvancedPriceDetail> details = dto.details;
            // The table must be filled before the parameters are built, because it is passed whole
            // as @advancedpriceds.
            CreateTable(ddt, details);
            using (var controller = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@iscombineprice", dto.iscombineprice);
                dbParameters.Add("@isunifiedpriority", dto.isunifiedpriority);
                dbParameters.Add("@advancedpriceds", ddt);
                controller.ExecuteNonQueryProcedure("Gp_AdvancedPriceSet", dbParameters);
            }
            // The cache is cleared only after the procedure returns without throwing, and Save
            // then always returns 1.
            SysDataSetting.InvalidateCache();
            return 1;
        }
        private void CreateTable(DataTable dt, IList<AdvancedPriceDetail> data) {
            // All three columns are Int32. Each detail becomes one row in list order, and an empty
            // list gives an empty table that still has the columns.
            dt.Columns.Add("billtype", typeof(Int32));
            dt.Columns.Add("istoppolicy", typeof(Int32));
            dt.Columns.Add("isdownpolicy", typeof(Int32));
            
            foreach (AdvancedPriceDetail item in data) {
                DataRow row = dt.NewRow();
                row["billtype"] = item.BillType;
                row["istoppolicy"] = item.IsTopPolicy;
                row["isdownpolicy"] = item.IsDownPolicy;
                dt.Rows.Add(row);
            }
        }
    }
}
