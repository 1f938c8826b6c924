/*
 * Requires implementing types to expose a readable and writable string property.
 */
namespace TelriDor.Web.FrameWorks.Dtos
{
    public interface IColumnLimitDto
    {
        string ColumnLimitPageID { get; set; }
    }
}
