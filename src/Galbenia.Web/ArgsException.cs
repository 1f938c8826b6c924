/*
 * Exception for bad arguments whose message is localized with ToLang before it reaches the base
 * exception. The two-argument constructor builds its message with JoinMessage, which appends a
 * localized parameter-name part.
 */
using Galbenia.Exceptions;
using Galbenia.Web.Localization;
using System.Text;

namespace Galbenia.Web;

/// <summary>
/// 通用参数异常
/// </summary>
public class ArgsException : GalbeniaException
{
    /// <summary>
    /// 参数检查异常
    /// </summary>
    /// <param name="message"></param>
    public ArgsException(string message) : base(message.ToLang())
    {
    }

    static string JoinMessage(string messagem, string argsName)
    {
        var builder = new StringBuilder();
        builder.Append(messagem.ToLang());

        // A null, empty or whitespace name adds nothing, so the message is only the localized
        // text.
        if (!string.IsNullOrWhiteSpace(argsName))
        {
            builder.Append("," + "参数名称".ToLang(argsName));
        }
        return builder.ToString();
    }

    /// <summary>
    /// 参数检查异常
    /// </summary>
    /// <param name="message">消息</param>
    /// <param name="argsName">参数名称</param>
    public ArgsException(string message, string argsName) : base(JoinMessage(message, argsName))
    {

    }
}
