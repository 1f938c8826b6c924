using Ac.Business.TypeS.Extension;
using Ac.Model.S3.Enum;
using Xunit;

namespace Enterprise.Tests.Ac
{
    /// <summary>
    /// The permission filter that the TypeS reports add to their SQL: the ids a user may see come
    /// from the database function, with the ids text quoted as a SQL literal.
    /// </summary>
    public class PermissionFilterTests
    {
        [Fact]
        public void PermissionFilterQuotesTheIdsAndNamesTheUserAndType()
        {
            var sql = "1','2".PermissionFiltering("a.Did", BaseInfoType.Dtype, false, 7);
            Assert.Equal(" a.Did  IN (SELECT TypeId FROM  dbo.F_BaseGetAllManagerBaseTypeId('1'',''2',9,'7')) ", sql);
        }
    }
}
