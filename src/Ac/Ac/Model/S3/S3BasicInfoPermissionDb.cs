using Ac.Model.Enum;
using System;

namespace Ac.Model.S3
{
    /// <summary>
    /// Pairs an integer Id with a string TypeId and has no table mapping.
    /// </summary>
    public class S3BasicInfoPermissionDb
    {

        public Int32 Id { get; set; }

        public String TypeId { get; set; }
    }
}
