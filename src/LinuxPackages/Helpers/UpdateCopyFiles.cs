/*
 * Copies a named folder from the directory above the application's base directory to an absolute
 * target path, including every file and subfolder. The public method checks its arguments,
 * resolves the source and logs each step, while the private recursive method does the copying.
 * Failures return false with a log entry instead of throwing.
 */
using System;
using System.IO;

namespace LinuxPackages.Helpers
{
    public static class UpdateCopyFiles
    {
        /// <summary>
        /// 复制“当前程序上一级目录”下的指定文件夹，到目标完整路径
        /// </summary>
        /// <param name="folderName">文件夹名称（如 "CS_Macro"）</param>
        /// <param name="targetFullPath">目标完整绝对路径（如 "/zld/Linux/web/CS_Macro" 或 "/zld/Linux/s3/CS_Macro"）</param>
        /// <returns>成功返回 true</returns>
        public static bool CopyFolderFromParentDirectory(string folderName, string targetFullPath)
        {
            if (string.IsNullOrWhiteSpace(folderName))
            {
                LogHelper.WriteStepLog("参数错误", "异常", "源文件夹名称不能为空");
                return false;
            }

            if (string.IsNullOrWhiteSpace(targetFullPath))
            {
                LogHelper.WriteStepLog("参数错误", "异常", "目标完整路径不能为空");
                return false;
            }

            try
            {
                // 1. 【自动向上跳一级目录】
                string currentDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
                LogHelper.WriteStepLog("路径解析", "当前工作目录", currentDir);

                DirectoryInfo parentDir = Directory.GetParent(currentDir);
                // Null occurs when the base directory is a filesystem root.
                if (parentDir == null)
                {
                    LogHelper.WriteStepLog("路径错误", "异常", "无法获取上一级目录");
                    return false;
                }
                string sourceDir = Path.Combine(parentDir.FullName, folderName);
                // The target is used as given, and the folder name is not appended to it.
                string destDir = targetFullPath; // 直接使用你提供的完整路径

                LogHelper.WriteStepLog("拷贝任务", "源路径", sourceDir);
                LogHelper.WriteStepLog("拷贝任务", "目标路径", destDir);

                // 2. 校验源目录
                if (!Directory.Exists(sourceDir))
                {
                    LogHelper.WriteStepLog("路径错误", "异常", $"源目录不存在: {sourceDir}");
                    return false;
                }

                // 3. 执行复制
                CopyDirectoryRecursively(sourceDir, destDir);
                LogHelper.WriteStepLog("拷贝结果", "成功", $"✅ 成功复制 '{sourceDir}' → '{destDir}'");
                return true;
            }
            catch (Exception ex)
            {
                // The full exception, including its stack trace, is logged. Files copied before
                // the failure remain at the target.
                LogHelper.WriteStepLog("拷贝异常", "错误", $"❌ 复制失败（{folderName}）: {ex}");
                return false;
            }
        }

        /// <summary>
        /// 递归目录复制（文件夹 + 子文件夹 + 所有文件）
        /// </summary>
        private static void CopyDirectoryRecursively(string sourceDir, string destDir)
        {
            // 创建目标文件夹
            Directory.CreateDirectory(destDir);

            // 复制文件
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                string fileName = Path.GetFileName(file);
                string destFile = Path.Combine(destDir, fileName);
                // Existing files with the same name are overwritten. Files that exist only in the
                // target are left in place.
                File.Copy(file, destFile, overwrite: true);
            }

            // 递归复制子目录
            foreach (string subDir in Directory.GetDirectories(sourceDir))
            {
                string dirName = Path.GetFileName(subDir);
                string destSubDir = Path.Combine(destDir, dirName);
                // Subfolders are copied depth first. Each call creates its target folder before
                // copying into it, so empty folders are reproduced as well.
                CopyDirectoryRecursively(subDir, destSubDir);
            }
        }
    }
}
