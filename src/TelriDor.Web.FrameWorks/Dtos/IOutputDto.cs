/*
 * Declares a message and a code whose types the implementer chooses, extending IDto.
 */
namespace TelriDor.Web.FrameWorks.Dtos
{
    /// <summary>
    /// 主要用于定义一下Web开发框架中Json格式化类的形式
    /// </summary>
    [System.Obsolete("此接口已经作废，请使用ResultInfo，或ResultOutput进行替换")]
    public interface IOutputDto<TMessage, TCode>: IDto
    {
        TMessage Message { get; set; }

        TCode Code { get; set; }
    }
}
