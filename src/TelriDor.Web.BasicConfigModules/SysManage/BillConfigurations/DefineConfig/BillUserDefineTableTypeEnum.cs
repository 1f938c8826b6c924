namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig
{
    /// <summary>
    /// 自定义表、自定义列的类别: the tabletype that UserDefineHelper.GetUserDefineTableList gives a
    /// custom table (1 the bas_%_UserDefine tables, 2 the bill_% and mod_% ones), and the UseType of
    /// Sys_Column_UserDefineDisplayName (1 the basic data's columns, 2 the bills' and their details',
    /// the only ones date and relevance fields have).
    /// </summary>
    public enum BillUserDefineTableTypeEnum
    {
        /// <summary>
        /// bas_%_UserDefine 表, UseType 1 的列
        /// </summary>
        FiledTypeBill = 1,

        /// <summary>
        /// bill_%、mod_% 的 UserDefine 表, UseType 2 的列
        /// </summary>
        FiledTypeDetail = 2,
    }
}
