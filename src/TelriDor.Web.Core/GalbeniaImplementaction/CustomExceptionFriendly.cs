/*
 * Builds the error page shown to the user after an exception. GetHtml wraps the body from
 * ErrorInfo in a complete HTML document whose inline stylesheet comes from StyleContent. ErrorInfo
 * first writes the message to the error log, then puts the log id it gets back on the page next to
 * the request URL and the controller name. The user never sees the message itself, only the id,
 * which support can use to find the full entry in the log.
 */
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using System.Text;
using System.Web;
namespace TelriDor.Web.Core.GalbeniaImplementaction
{
    public class CustomExceptionFriendly : IExceptionFriendly
    {
        public string GetHtml(ScriptContext context, string message)
        {
            string link = string.Empty;
            // ErrorInfo is called before any markup is built, so each GetHtml call writes the
            // message to the log exactly once.
            link = ErrorInfo(context, message);
            StringBuilder html = new StringBuilder();
            html.AppendLine("<html>");
            html.AppendLine("<head>");
            html.AppendLine("<title>系统提示</title>");
            html.AppendLine("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" />");
            html.AppendLine("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0, maximum-scale=1.0, minimum-scale=1.0, user-scalable=no\" />");
            // The CSS is inlined inside the page, so it renders with its styling even when no
            // other resource can be loaded.
            html.AppendLine("<style>");
            html.AppendLine(StyleContent());
            html.AppendLine("</style>");
            html.AppendLine("</head>");
            html.AppendLine("<body>");
            html.AppendLine(link);
            html.AppendLine("</body>");
            html.AppendLine("</html>");
            return html.ToString();
        }
        private string ErrorInfo(ScriptContext context, string message)
        {
            // The raw message goes only to the log, and the value Log.Error returns is what the
            // page shows as the log id.
            string logId = IocInstance.Log.Error(message);

            // Placeholder 0 is the request URL, 1 is the controller name and 2 is the log id. The
            // verbatim string keeps its line breaks and indentation in the output, and the
            // backslashes in the folder path are literal characters.
            return string.Format(@"
                                      <div class='ErrorCaption'>
                                            <p class='TitleTle'>系统出现异常，请刷新后重试！如果重试不能解决问题，请将以下错误信息一并反馈给我们。给您工作带来不便，尽请谅解，谢谢！</p>
                                    </div>
                                      <div class='ErrorException'><pre><p><span class='ErrorTitle'>错误页面:</span>{0}</p><p><span class='ErrorTitle'>错误来源:</span>{1}</p><p><span class='ErrorTitle'>日志ID:</span>{2}</p><p><span class='ErrorTitle'>请进入服务器程序安装目录\Program\Logs文件夹下，获取报错日期对应.txt文件，并根据日志ID查询相关异常信息。</p></pre>
                                      </div>",
                HttpUtility.HtmlEncode(context.Request.Url), HttpUtility.HtmlEncode(context.PageInfo.ControllerName), logId);
        }

        /// <summary>
        /// Returns a fixed CSS block. Its class names ErrorCaption, TitleTle, ErrorException and
        /// ErrorTitle must match the markup that ErrorInfo writes, or the page loses its styling.
        /// </summary>
        private string StyleContent()
        {
            return @"

                                html, body {
                                    background-color: #f1efef;
                                    font-family: tahoma,arial,微软雅黑,宋体;
                                    font-size: 13px;
                                    text-align: center;
                                }
                                .ErrorCaption {
                                    margin: auto;
                                    margin-top: 50px;
                                    line-height: 60px;
                                    font-size: 16px;
                                    margin-bottom: 15px;
                                }

                                    .ErrorCaption .TitleTle {
                                        margin: auto;
                                        border: 1px solid red;
                                        background-color: #fbfbfb;
                                        min-width: 500px;
                                        max-width: 950px;
                                        min-height: 30px;
                                        border-radius: 6px;
                                        box-shadow: 3px 4px 5px #ddd;
                                        padding: 0px;
                                        color: red;
                                    }

                                .ErrorException {
                                    background-color: #FAEBD7;
                                    text-align: left;
                                    padding: 10px 20px;
                                    color: #ff0000;
                                    margin: auto;
                                    min-width: 500px;
                                    max-width: 900px;
                                    min-height: 100px;
                                    border-radius: 6px;
                                    box-shadow: 3px 4px 5px #ddd;
                                    border: 1px solid #eee;
                                    line-height: 30px;
                                }

                                    .ErrorException pre {
                                        word-wrap: break-word;
                                        word-break: break-all;
                                    }

                                .ErrorTitle {
                                    font-weight: bold;
                                    padding-right: 5px;
                                    color: #777;
                                }
                                ";
        }
    }
}
