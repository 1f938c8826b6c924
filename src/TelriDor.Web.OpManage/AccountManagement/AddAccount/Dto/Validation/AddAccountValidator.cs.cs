/*
 * Checks a new account set's fields in a fixed order and stops at the first problem, returning a
 * list holding that single error. Null means every check passed; it is also returned when the
 * target is not an AddAccountDto. The checks cover the characters in the three names, that the
 * names differ pairwise, the backup file and the database name. Only when IsWebHostSep is true
 * does it also check files and folders on disk.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.OpManage.AccountManagement.AddAccount.Dto.Validation
{
    public class AddAccountValidator: ValidatorBase
    {
        public override List<ValidationResult> Validate(object target)
        {
            if (!(target is AddAccountDto accountInfo))
            {
                return null;
            }

            List<ValidationResult> errors = new List<ValidationResult>();

            if (TrayAppUtils.DCheckInputName(accountInfo.DbName) == true)
            {
                return errors.AddError("数据库名含有非法字符，请仔细检查！\n 不能包含以下字符 !@#$%^&*()+=~`<>[]{}|;:',.。，、；‘【】《》？：“~！@#￥%……&*（）——?+");

            }
            if (TrayAppUtils.DCheckInputName(accountInfo.AName) == true)
            {
                return errors.AddError("账套名称含有非法字符，请仔细检查！\n 不能包含以下字符 !@#$%^&*()+=~`<>[]{}|;:',.。，、；‘【】《》？：“~！@#￥%……&*（）——?+");

            }
            if (TrayAppUtils.DCheckInputName(accountInfo.ACode) == true)
            {
                return errors.AddError("账套编号含有非法字符，请仔细检查！\n 不能包含以下字符 !@#$%^&*()+=~`<>[]{}|;:',.。，、；‘【】《》？：“~！@#￥%……&*（）——?+");
           }



            // Plain string equality, so it is case-sensitive: DbName "Acc" with AName "Acc" fails,
            // while "Acc" and "ACC" pass.
            if (accountInfo.DbName == accountInfo.ACode || accountInfo.DbName == accountInfo.AName || accountInfo.ACode == accountInfo.AName)
            {
                return errors.AddError("数据库名,账套编号,账套名称任意两者不能相同");
            }

            if (TrayAppUtils.DCheckInput(accountInfo.BackupFile, TrayAppUtils.Getdirectory(accountInfo.BackupFile)) == true)
            {
                return errors.AddError("无法创建账套，可能存在下列情况之一：\n\n1、备份文件路径错误；\n2、未输入备份文件； \n3、备份文件不是BAK文件； \n\n请仔细检查备份路径和文件名称。");
            }

            if (TrayAppUtils.IsOverLength(accountInfo.BackupFile) == true)
            {
                return errors.AddError("备份文件超过30G，不允许从平台上还原，请直接从SQL管理器中还原！");
            }

            if (TrayAppUtils.IsNumber(accountInfo.DbName) == true)
            {
                return errors.AddError("数据库名为非法，数据库首位必须为字母！");
            }
            if (TrayAppUtils.ExistDataBase(accountInfo.DbName) == true)
            {
                return errors.AddError("已存在此数据库，请修改数据库名称！");
            }
            // The disk checks below run only in this mode; otherwise the backup file and folder
            // are not checked for existence here.
            if (TrayAppUtils.IsWebHostSep() == true)
            {
                if (TrayAppUtils.PathExists(accountInfo.BackupFile) == false)
                {
                    return errors.AddError("账套备份文件不存在！");
                }

                if (TrayAppUtils.DirectoryExists(accountInfo.Path) == false)
                {
                    return errors.AddError("数据库存储位置不存在！");
                }

                // Builds the same Path\DbName.mdf location the restore writes to, e.g. Path
                // D:\Data and DbName Acc give D:\Data\Acc.mdf.
                if (TrayAppUtils.PathExists(string.Format(@"{0}\{1}.mdf", accountInfo.Path, accountInfo.DbName)) == true)
                {
                    return errors.AddError("目录中已存在此数据库文件，请选择其他目录或修改数据库文件名！");
                }

            }


            return null;
        }
    }
}
