/*
 * Prepares the serial state selection page. Initialize passes edition and setting flags to the
 * page, along with a two-column table of selectable serial states built by getDataSource. The list
 * always holds seven base states. It gains one in-transit state when UseGoodsAllotIntranAndCheck
 * is on, and seven more when ProdcutClassify is "1" or "999". The ProdcutClassify context flag
 * tests the same condition, so the two must be changed together.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using System.Data;

namespace TelriDor.Web.ReportModules.Stocks.SerialManagement.SerialDeal
{
    public class SerialDealSelState : Galbenia.Web.Script.Page
    {
        #region 重写

        public override void Initialize()
        {
            base.Initialize();
            // showT6 is true for the S6 or S9 version; showT3 is true for every version except
            // S1/S3.
            Context["showT6"] = TelriDor.Web.Core.VersionInfo.IsS6Version() || TelriDor.Web.Core.VersionInfo.IsS9Version();
            Context["showT3"] = TelriDor.Web.Core.VersionInfo.IsS1OrS3Version() == false;
            Context["produceName"] = TelriDor.Web.Core.VersionInfo.ProductTag.ToString();
            Context["IsUseAllotOnPassage"] = UserConfigSetting.UseGoodsAllotIntranAndCheck;
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
            Context["serialdatasource"] = getDataSource();
        }
        #endregion

        #region 方法

        public DataTable getDataSource()
        {
            // Each entry pairs a display name with its state code, both as strings. The codes do
            // not run in sequence: 1–5, 15, 31, 33, 40–42 and 50–53.
            DataTable datatable = new DataTable();
            System.Collections.ArrayList data = new System.Collections.ArrayList();
            data.Add(new string[] { "库存中", "1" });
            data.Add(new string[] { "已销售", "2" });
            data.Add(new string[] { "已退货", "3" });
            data.Add(new string[] { "已报损", "4" });
            data.Add(new string[] { "已赠送", "5" });
            data.Add(new string[] { "已拆装出库", "15" });
            data.Add(new string[] { "已其他出库", "31" });
            if (UserConfigSetting.UseGoodsAllotIntranAndCheck)
            {
                data.Add(new string[] { "调拨在途", "33" });
            }
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
            {
                data.Add(new string[] { "委外库存中", "40" });
                data.Add(new string[] { "已委外耗用", "41" });
                data.Add(new string[] { "已委外退货", "42" });
                data.Add(new string[] { "车间库存中", "50" });
                data.Add(new string[] { "已生产耗用", "51" });
                data.Add(new string[] { "已车间报损", "52" });
                data.Add(new string[] { "已委外报损", "53" });
            }
            datatable.Columns.Add("serialdeal", typeof(string));
            datatable.Columns.Add("serialdealname", typeof(string));

            // Copies each pair into a row, the name into serialdealname and the code into
            // serialdeal. With both settings on, the table has 7+1+7=15 rows.
            for (int i = 0; i < data.Count; i++)
            {
                DataRow row = datatable.NewRow();
                string[] one = (string[])data[i];
                row["serialdealname"] = one[0];
                row["serialdeal"] = one[1];
                datatable.Rows.Add(row);
            }
            return datatable;

        }

        #endregion
    }
}
