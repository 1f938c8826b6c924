/*
 * Carriage unit fields exchanged with the list and edit pages; OpType is sent to the save
 * procedure as @optype.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Carriage.Dtos
{
    using System;

    public class CarriageUnitDto
    {
        public String ID { get; set; }

        public String UserCode { get; set; }

        public String FullName { get; set; }

        public String Comment { get; set; }

        public String OpType { get; set; }
    }
}
