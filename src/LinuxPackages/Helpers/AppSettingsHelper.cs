/*
 * Rewrites the port inside Kestrel.Endpoints.Http.Url of an appsettings.json and reports the
 * outcome in a DbOpResult instead of throwing. The file is looked up under ProgramUrl when one is
 * given, otherwise in the parent of the application's base directory. The port string is checked
 * next, then the file must exist, and finally the JSON is parsed, edited and written back
 * indented. A port equal to the current one returns a status message without touching the file,
 * and every failure, including exceptions caught at the end, comes back as ErrorMessage with a
 * step-log entry.
 */
using System;
using System.IO;
using System.Text;
using LinuxPackages.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LinuxPackages.Helpers
{
    public static class AppSettingsHelper
    {
        /// <summary>
        /// 修改 Kestrel 端口（修改前先比较旧端口和新端口）
        /// + 校验1-65535合法端口范围
        /// </summary>
        public static DbOpResult UpdateKestrelPort(ConnectionEntity connEntity)
        {
            // Success is signalled by an empty ErrorMessage; StatusMessage only carries text for
            // the log and the caller.
            DbOpResult dbResult = new DbOpResult();
            string appSettingsPath;
            // 1. 优先使用传入的ProgramUrl路径
            if (!string.IsNullOrWhiteSpace(connEntity.ProgramUrl))
            {
                // 使用传入的路径，自动拼接appsettings.json
                string basePath = connEntity.ProgramUrl.TrimEnd('/', '\\'); // 去除末尾斜杠，避免拼接出//
                // Example: a ProgramUrl of /opt/app/ is trimmed to /opt/app, giving
                // /opt/app/appsettings.json.
                appSettingsPath = Path.Combine(basePath, "appsettings.json");
            }
            else
            {
                // 2. 无ProgramUrl时：当前应用目录的上一级目录
                string currentDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
                // The trailing separator is trimmed first because GetParent of /opt/tool/bin/
                // would return /opt/tool/bin itself, while /opt/tool/bin gives /opt/tool;
                // GetParent returns null only at a root.
                DirectoryInfo parentDir = Directory.GetParent(currentDir);
                if (parentDir == null)
                {
                    dbResult.ErrorMessage = "无法获取程序上一级目录";
                    LogHelper.WriteStepLog("修改端口", "失败", "无法获取程序上一级目录");
                    return dbResult;
                }
                appSettingsPath = Path.Combine(parentDir.FullName, "appsettings.json");
            }

            // 端口号合法性校验：1-65535
            if (string.IsNullOrWhiteSpace(connEntity.Port) || !int.TryParse(connEntity.Port, out int newPortNum) ||
                newPortNum <= 0 || newPortNum > 65535)
            {
                // Values such as "0", "70000" or "abc" land here; this check runs before the file
                // lookup, so a bad port is reported even when the file is also missing.
                dbResult.ErrorMessage = "端口号必须是 1-65535 之间的有效数字";
                LogHelper.WriteStepLog("修改端口", "失败", "端口号必须是 1-65535 之间的有效数字");
                return dbResult;
            }

            // 验证文件是否存在
            if (!File.Exists(appSettingsPath))
            {
                dbResult.ErrorMessage = "配置文件未找到";
                LogHelper.WriteStepLog("修改端口", "失败", "配置文件未找到: " + appSettingsPath);
                return dbResult;
            }

            try
            {
                // 读取 JSON 文件
                string jsonContent = File.ReadAllText(appSettingsPath, Encoding.UTF8);
                // JObject.Parse throws on invalid JSON or a root that is not an object, which the
                // catch below turns into ErrorMessage.
                JObject jObject = JObject.Parse(jsonContent);

                // 获取 Kestrel.Endpoints.Http.Url 节点
                JToken urlToken = jObject["Kestrel"]?["Endpoints"]?["Http"]?["Url"];
                // The null-conditional chain yields null when any of the four levels is missing,
                // so a partial Kestrel section is reported here rather than throwing.
                if (urlToken == null || string.IsNullOrEmpty(urlToken.ToString()))
                {
                    dbResult.ErrorMessage = "未在 appsettings.json 中找到 Kestrel.Endpoints.Http.Url 配置项";
                    LogHelper.WriteStepLog("修改端口", "失败", dbResult.ErrorMessage);
                    return dbResult;
                }

                // 解析原URL：http://ip:port
                string urlText = urlToken.ToString();
                // Kestrel accepts "*" or "+" as the host for all interfaces, which Uri cannot parse;
                // a stand-in host is used for parsing and the original host is kept when writing.
                int hostStart = urlText.IndexOf("://", StringComparison.Ordinal) + 3;
                string wildcardHost = null;
                if (hostStart >= 3 && hostStart < urlText.Length && (urlText[hostStart] == '*' || urlText[hostStart] == '+') &&
                    (hostStart + 1 == urlText.Length || urlText[hostStart + 1] == ':' || urlText[hostStart + 1] == '/'))
                {
                    wildcardHost = urlText[hostStart].ToString();
                    urlText = urlText.Remove(hostStart, 1).Insert(hostStart, "localhost");
                }
                Uri originalUri = new Uri(urlText);
                int oldPortNum = originalUri.Port;

                // 如果和原配置端口一样，直接返回成功，无需修改
                if (oldPortNum == newPortNum)
                {
                    // This early return leaves ErrorMessage empty, so Program treats it as success
                    // and goes on to the connection test.
                    dbResult.StatusMessage = "无需修改端口！当前端口已经是 " + connEntity.Port;
                    LogHelper.WriteStepLog("修改端口", "成功", dbResult.StatusMessage);
                    return dbResult;
                }

                // 替换端口号，保留IP和协议，拼接新URL
                string newUrl = $"{originalUri.Scheme}://{wildcardHost ?? originalUri.Host}:{connEntity.Port}";
                //此处未修改url的IP，保留原始IP
                urlToken.Replace(new JValue(newUrl));

                // 保存文件
                File.WriteAllText(appSettingsPath, jObject.ToString(Formatting.Indented));

                dbResult.StatusMessage = "修改端口成功！";
                LogHelper.WriteStepLog("修改端口", "成功", "端口已更新为 " + connEntity.Port);
                return dbResult;
            }
            catch (Exception ex)
            {
                // Covers read, parse, URI and write errors alike; the file is only written after
                // all parsing succeeded.
                string errMsg = "修改端口异常：" + ex.Message;
                LogHelper.WriteStepLog("执行修改端口", "异常", errMsg);
                dbResult.ErrorMessage = errMsg;
                return dbResult;
            }
        }
    }
}
