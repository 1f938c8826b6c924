/*
 * Groups ids and type ids, each held as one string, under a single BaseInfoType value from the
 * S3.Enum namespace.
 */
using Ac.Model.Enum;
using Ac.Model.S3.Enum;
using System;

namespace Ac.Model.S3
{
    public class S3BasicInfoPermissionDto
    {

        public S3.Enum.BaseInfoType baseInfoType { get; set; }

        public string Ids { get; set; }

        public string TypeIds { get; set; }
    }
}
