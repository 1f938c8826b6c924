/*
 * Fills Context with the text of a page saying the print tool is missing or too old. This covers
 * its name, download link, cause and retry hint, plus optional links for IE settings and Excel
 * export.
 */
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using System.Text.RegularExpressions;

namespace Galbenia.Web.UI.Report;

public class Setup : Page
{
    public override void Initialize()
    {
        base.Initialize();

        // Only the exact text "True" turns this on; "true" does not.
        var useGalbeniaReport = Request.Query["UseGalbeniaReport"] == "True";
        var galbeniaReportSetupName = GalbeniaWebSection.AppSettings.GetString("Galbenia.GalbeniaReportSetupName", "");
        var softName = useGalbeniaReport ?
            (string.IsNullOrEmpty(galbeniaReportSetupName) ? "任我行终极打印" : galbeniaReportSetupName) :
            "任我行打印管理器";

        Context["Name"] = softName;

        var setupDownloadGspx = "SetupDownload.gspx";
        if (useGalbeniaReport)
        {
            // Carries the flag into the link, giving "SetupDownload.gspx?UseGalbeniaReport=True".
            setupDownloadGspx += "?UseGalbeniaReport=True";
        }

        Context["Url"] = setupDownloadGspx;

        var cause = "不能打印。" + softName;
        string resolve;

        var version = Request.Query["Version"];
        // With no Version query, the tool is reported as not installed or too old. A Version is
        // instead compared in the message with the Required query value.
        if (string.IsNullOrEmpty(version))
        {
            cause += "没有安装或版本太低";
            resolve = "关闭窗口并重试";
        }
        else
        {
            cause += $"当前版本“{version}”低于要求的“{Request.Query["Required"]}”";
            resolve = "关闭浏览器后重试";
        }

        string ieOption = string.Empty;
        var userAgent = Request.Headers.UserAgent.ToString();
        // An agent containing "MSIE 8.0" parses to 8 and gets the settings link; "MSIE 6.0" does
        // not.
        if (userAgent.Contains("MSIE") && TryGetIEMajorVersion(userAgent) >= 7)
        {
            ieOption = "<span class=\"dot\">■</span><a href=\"IEOption.gspx\" target=\"_blank\">并请点这里查看需要的额外设置，否则安装后无法正常使用</a><br /><br />";
        }

        Context["IEOption"] = ieOption;
        Context["Cause"] = cause;
        Context["RetryText"] = resolve;

        var exportOption = string.Empty;
        // The export link is shown unless a non-empty NoExport query is present.
        if (string.IsNullOrEmpty(Request.Query["NoExport"]))
        {
            exportOption = "<span class=\"dot\">■</span><a href=\"#\" onclick=\"_doExportXls();return false;\">如果您现在不想安装，也可以点这里 导出数据到Excel</a>";
        }
        Context["ExportOption"] = exportOption;
    }

    private int TryGetIEMajorVersion(string userAgent)
    {
        // 定义正则表达式来匹配 IE 版本号
        var regex = new Regex(@"MSIE (\d+)");
        // Reads the digits after the first "MSIE "; with no match it returns -1, which fails the
        // ">= 7" test.
        var match = regex.Match(userAgent);

        // 检查是否匹配成功
        if (!match.Success)
        {
            // 如果匹配不成功，返回 -1
            return -1;
        }

        // 提取版本号
        var version = match.Groups[1].Value;
        return int.Parse(version);
    }
}
