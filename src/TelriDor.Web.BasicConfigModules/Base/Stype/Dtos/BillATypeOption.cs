/*
 * Holds one bill-type option: SaveBillATypeConfigs sends Name as @billtypeid and Value as @AFID.
 */
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Dtos
{
    /// <summary>
    /// 单据类别选项
    /// </summary>
    public class BillATypeOption
    {
        public String Name { get; set; }

        public object Value { get; set; }

    }
}
