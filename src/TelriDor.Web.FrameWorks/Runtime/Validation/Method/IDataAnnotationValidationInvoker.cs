/*
 * Contract for validating one object by its property data annotations.
 */
namespace TelriDor.Web.FrameWorks.Runtime.Validation.Method
{
    /// <summary>
    /// 按对象属性上的数据注解校验对象
    /// </summary>
    public interface IDataAnnotationValidationInvoker
    {
        void Validate(object validatingObject);
    }
}
