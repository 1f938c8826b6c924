using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcItem;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcOption;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory;
using TelriDor.Web.BasicConfigModules.Base.PtypeDdw.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PtypeStock;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos;
using TelriDor.Web.BasicConfigModules.Base.QcItem;
using TelriDor.Web.BasicConfigModules.Base.QcOption;
using TelriDor.Web.Core.Operator;
using Galbenia.Web;
using Galbenia.Web.Script;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// The product base-data pages of the basic configuration (037 PtypeBrand, PtypeUnit, PtypeStock, PtypeDdw,
    /// QcItem, QcOption): a brand's save and its list, a unit's and a stock type's save, the multi-unit list, a QC
    /// item's and a QC plan's save, behind the login, up to the account database; the brand's required fields and
    /// the brand and category pages' rights.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfigBrandUnitAndQcTests
    {
        [Fact]
        public void ABrandsSaveAndTheBrandListReachTheAccountDatabase()
        {
            using var login = LoggedIn();
            // a new brand passes its checks and is inserted in one transaction; the failure comes back as the result
            var saved = new PtypeBrandEdit().Save(new SavePtypeBrandInPut { Id = -1, Parid = "00000", UserCode = "B01", FullName = "品牌甲" });
            Assert.Equal(-1, saved.Id);
            Assert.Contains("SQL Server", saved.Message);
            // the list runs Web_SearchPtypeBrandLine under the parent "00000"
            Assert.ThrowsAny<SqlException>(() => new PtypeBrandLinePagerDataSource(new PtypeBrandLinePageParams()).GetQuery(false));
        }

        [Fact]
        public void ABrandWithoutNameOrCodeIsRefusedBeforeTheDatabase()
        {
            using var login = LoggedIn();
            var page = new PtypeBrandEdit();

            var refused = page.Save(new SavePtypeBrandInPut { Id = -1, UserCode = "B01", FullName = "" });
            Assert.Equal((-1, "名称不能为空!"), (refused.Id, refused.Message));
            refused = page.Save(new SavePtypeBrandInPut { Id = -1, UserCode = null, FullName = "品牌甲" });
            Assert.Equal((-1, "编号不能为空!"), (refused.Id, refused.Message));
        }

        [Fact]
        public void AUnitsSaveComesBackWithTheDatabasesFailureAsItsMessage()
        {
            using var login = LoggedIn();
            // Gp_SavePtypeUnit through the module's own container; "1" only when it ran
            var message = new PtypeUnitEdit().DoSave(new PtypeUnitDto { UId = -1, UserCode = "U01", FullName = "箱", OpType = "a" });
            Assert.Contains("SQL Server", message);
        }

        [Fact]
        public void AStockTypesSaveAndTheMultiUnitListReachTheAccountDatabase()
        {
            using var login = LoggedIn();
            // the page inserts the stock type unless its code is taken, in one statement
            Assert.ThrowsAny<SqlException>(() => new PtypeStockEdit().Save(new HashObject { ["usercode"] = "S01", ["fullname"] = "原材料", ["type"] = 1 }));
            // the multi-unit list runs Web_QueryPtypeMultiCUnit with its values by position: their names are read
            // from the procedure first
            Assert.ThrowsAny<SqlException>(() => new PTypeDdwLineDataSource(new HashObject(), null).GetQuery(false));
            // the product, category and unit filters are names, passed on as text
            Assert.ThrowsAny<SqlException>(() => new PTypeDdwLineDataSource(new HashObject { ["Pfullname"] = "商品甲", ["Ufullname"] = "箱" }, null).GetQuery(false));
        }

        [Fact]
        public void AQcItemsAndAQcPlansSaveReachTheAccountDatabase()
        {
            using var login = LoggedIn();
            var saved = new QcItemEdit().Save(new SaveQcItemInput { PQID = -1, Parid = "00000", UserCode = "Q01", FullName = "外观" });
            Assert.Equal(-1, saved.Id);
            Assert.Contains("SQL Server", saved.Message);
            // the plan's check of the user's rights on the products' categories is its first SQL
            var e = Assert.ThrowsAny<Exception>(() => new QcOptionEdit().Save(new QcOptionInput { PID = "1", Details = new List<QcOptionDetails>() }));
            Assert.StartsWith("质检方案数据校验过程：", e.Message);
        }

        [Fact]
        public void ANewQcItemMarkedMinusOneIsRefusedAnEmptyName()
        {
            using var login = LoggedIn();
            var refused = new QcItemEdit().Save(new SaveQcItemInput { PQID = -1, Parid = "00000", UserCode = "Q01" });
            Assert.Equal((-1, "名称不能为空!"), (refused.Id, refused.Message));
        }

        [Fact]
        public void TheBrandAndCategoryPagesViewIsCheckedAgainstTheUsersRights()
        {
            using var login = LoggedIn();
            // a user whose rights the account database does not give is refused the pages' view; a right no rule
            // names is let through
            Assert.False(new PtypeBrandPageLimitValidator().Invoke(new DefaultLimitData { LimitEnum = PtypeBrandPagePowerItem.SeePage }));
            Assert.True(new PtypeBrandPageLimitValidator().Invoke(new DefaultLimitData { LimitEnum = PtypeBrandPagePowerItem.Import }));
            Assert.False(new PtypeCategoryPageLimit().Invoke(new DefaultLimitData { LimitEnum = PtypeCategoryPagePowerItem.SeePage }));
            Assert.True(new PtypeCategoryPageLimit().Invoke(new DefaultLimitData { LimitEnum = PtypeCategoryPagePowerItem.Classify }));
        }
    }
}
