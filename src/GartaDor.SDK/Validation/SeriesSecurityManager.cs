/*
 * Factory that returns a fresh SeriesSecurityV20 for each configuration; nothing is cached between
 * calls.
 */
namespace GartaDor.SDK.Validation
{
    /// <summary>
    /// 按授权配置取得软狗操作（当前为 V2.0 接口）
    /// </summary>
    public class SeriesSecurityManager : ISeriesSecurityManager
    {
        public ISeriesSecurity Apply(ISeriesSecurityConfiguation config)
        {
            return new SeriesSecurityV20(config);
        }
    }
}
