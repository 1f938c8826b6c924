/*
 * Checks request attachments and returns the first error message, or null when there are none or
 * all pass.
 */
using Ac.Sdk.S3.Model.Request.External;

namespace Ac.Sdk.S3.Service.Utils;

public static class VerifyUtils
{
    /// <summary>
    /// 附件检验处理
    /// </summary>
    /// <param name="request">请求附件集合</param>
    /// <param name="length">系统配置的最大长度</param>
    /// <returns>不为空=错误信息</returns>
    public static string AttachProcess(Attach[] request, int length)
    {
        //请求为空或无记录则不继续其他判断
        if (request == null || request.Length == 0) return null;

        //检验数量
        if (request.Length > length) return $"附件限制数量为{length},现总数量为{request.Length}";

        // Attachments are checked in order, and messages number them from 1.
        for (int i = 0; i < request.Length; i++)
        {
            if (request[i].Name.IsNullOrEmpty()) return $"附件{i + 1}名称不能为空";
            //检验长度
            string validateRes = BasicVerify.Length(request[i].Name, "附件名称", 100);
            if (!validateRes.IsNullOrEmpty()) return $"附件{i + 1}{validateRes}";

            // Both null and zero-length content are rejected.
            if (request[i].Content == null || request[i].Content.Length == 0) return $"附件{i + 1}不存在或没有内容";
            // The limit is 15 × 1024 × 1024 = 15,728,640 bytes.
            if (Buffer.ByteLength(request[i].Content) > 15 * 1024 * 1024) return $"附件{i + 1}上传文件大小限制为15M";
        }
        return null;
    }
}
