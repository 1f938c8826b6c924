/*
 * Backs the folder-picker dialog. Initialize lists the machine's logical drives and a pager data
 * source rooted at the first drive, and returnPath returns the path currently held in
 * DirectoryOperatorHelper's static AllPath.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Drawing.Imaging;
using System.IO;
using System.Web;

namespace TelriDor.Web.OpManage.SystemRelated.BackUpData
{
    /// <summary>
    /// 1、获取逻辑驱动器
    /// 2、点击模态窗获取驱动器列表以及当前路径显示表格
    /// 3、根据路径循环查询出文件夹以及文件填充到表格中
    /// 4、点击下一级加载当前层级文件列表，赋值到表格中
    /// </summary>
    public class BackUpDirectory : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            string[] str = Directory.GetLogicalDrives();//获取此计算机上的驱动器名称
            Context["logicdrives"] = str;
            DirectoryPageParams DP = new DirectoryPageParams();
            // Assumes at least one logical drive, since str[0] is read without a check.
            DP.Path = str[0];
            Context["DirectoryData"] = new DirectoryPagerDataSource(DP);//存入到PagerData中，到前台页面循环出结果
        }


        /// <summary>
        /// 返回文件路径
        /// </summary>
        [WebMethod()]
        public string returnPath()
        {
            return DirectoryOperatorHelper.AllPath;
        }
    }
}
