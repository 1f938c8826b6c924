/*
 * Minimal code-and-message result shape for interface answers.
 */
namespace GartaDor.SDK
{
    /// <summary>
    /// 接口结果：Code为"SUCCESS"表示成功，Msg为说明
    /// </summary>
    public interface IApiResultInfo
    {
        string Code { get; set; }

        string Msg { get; set; }
    }
}
