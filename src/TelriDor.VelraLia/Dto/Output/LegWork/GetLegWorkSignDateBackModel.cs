namespace TelriDor.VelraLia.Dto.Output.LegWork
{
    /// <summary>
    ///签到模块 签到过的日期 返回模型
    /// </summary>
    public class GetLegWorkSignDateBackModel
    {
        /// <summary>
        /// 签到日期
        /// </summary>
        public string SignDate { get; set; }
    }
}
