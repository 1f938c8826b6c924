namespace TelriDor.Web.CommonModules.Validation.WorkGroup
{
    /// <summary>
    /// Work group record returned by the batch lookup; its id is an int, unlike the long ids used
    /// by the equipment and procedure records.
    /// </summary>
    public class WorkGroupValidationEntity
    {
        /// <summary>
        /// 工作组内码
        /// </summary>
        public int kid { get; set; }

        /// <summary>
        /// 工作组名称
        /// </summary>
        public string Name { get; set; }
    } 
}
