/*
 * Carries the form fields for creating an account set. The Required attributes reject empty text
 * fields, and CompanyID is checked with MinValueCompare against 0. The Validator attribute adds
 * AddAccountValidator's cross-field and file-system checks.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.OpManage.AccountManagement.AddAccount.Dto.Validation;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.OpManage.AccountManagement.AddAccount.Dto
{
    [Validator(typeof(AddAccountValidator))]
    public class AddAccountDto : OpManageDto
    {
        /// <summary>
        /// 账套类型
        /// </summary>
        [Required(ErrorMessage = "账套类型不能为空！")]
        public string ProdcutClassify { get; set; }

        /// <summary>
        /// 账套dbname
        /// </summary>
        [Required(ErrorMessage = "数据库名称不能为空！")]
        public string DbName { get; set; }
        /// <summary>
        /// 账套编号
        /// </summary>
        [Required(ErrorMessage = "账套编号不能为空！")]
        public string ACode { get; set; }

        /// <summary>
        /// 账套名称
        /// </summary>
        [Required(ErrorMessage = "账套名称不能为空！")]
        public string AName { get; set; }

        /// <summary>
        /// BackupFile
        /// </summary>
        [Required(ErrorMessage = "请选择或输入账套备份文件！")]
        public string BackupFile { get; set; }

        /// <summary>
        /// Folder that receives the restored .mdf and .ldf files, which AddAccountService names
        /// after DbName.
        /// </summary>
        [Required(ErrorMessage = "请选择或输入数据库存储位置！")]
        public string Path { get; set; }

        /// <summary>
        /// Written to the companyid column of the new account list row.
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "公司ID不能为空！")]
        public long CompanyID { get; set; }

        public AddAccountDto()
        {

        }
    }
}
