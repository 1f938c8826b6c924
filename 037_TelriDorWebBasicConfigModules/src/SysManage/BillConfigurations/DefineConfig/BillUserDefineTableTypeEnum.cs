namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig
{
    /// <summary>
    /// 自定义表、自定义列的类别: the tabletype that UserDefineHelper.GetUserDefineTableList gives a
    /// custom table, and the UseType of Sys_Column_UserDefineDisplayName.
    /// </summary>
    public enum BillUserDefineTableTypeEnum
    {
        /// <summary>
        /// 单据
        /// </summary>
        FiledTypeBill = 1,

        /// <summary>
        /// 明细
        /// </summary>
        FiledTypeDetail = 2,
    }
}
