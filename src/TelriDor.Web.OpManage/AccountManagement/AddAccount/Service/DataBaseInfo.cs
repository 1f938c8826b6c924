/*
 * Holds one row of a backup's file list; AddAccountService reads these rows from RESTORE
 * FILELISTONLY and uses only the LogicalName of the first two to place the data and log files.
 */
namespace TelriDor.Web.OpManage.AccountManagement.AddAccount.Service
{
    public class DataBaseInfo
    {
        /// <summary>
        /// 逻辑名称 
        /// </summary>
        public string LogicalName { get; set; }

        /// <summary>
        /// 物理名称
        /// </summary>
        public string PhysicalName { get; set; } 

        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 文件组名称
        /// </summary>
        public string FileGroupName { get; set; }

        /// <summary>
        /// 大小
        /// </summary>
        public string Size { get; set; }

        /// <summary>
        /// 最大大小
        /// </summary>
        public string MaxSize { get; set; }

    }
}
