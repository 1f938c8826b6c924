using System;
using System.Data;
using System.Data.SqlClient;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules.Base.Btype.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.BasicConfigModules.Base.Employee;
using TelriDor.Web.BasicConfigModules.Base.Employee.DataSources;
using TelriDor.Web.BasicConfigModules.Base.ExpComment;
using TelriDor.Web.BasicConfigModules.Base.ExpComment.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.DataValidate.Bases;
using Xunit;
using Microsoft.AspNetCore.Http;
using DataTransferPage = TelriDor.Web.BasicConfigModules.Base.DataTransfer.DataTransfer;
using UpLoadPicPage = TelriDor.Web.BasicConfigModules.Base.Common.UpLoadPic;
using UpLoadFileInfo = TelriDor.Web.BasicConfigModules.Base.Common.FileInfo;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// The basic data pages of 037 (common notes, employees, customers and suppliers, data transfer, custom
    /// fields): a note's save and the notes' list query, the employees' search, a move of records to another
    /// parent, an edit page's custom fields, behind the login, up to the account database; then the rules
    /// the pages show their data by.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfigNotesEmployeesAndTransferTests
    {
        [Fact]
        public void ACommonNoteSavedThroughItsEditPageAndTheNotesListReachTheAccountDatabase()
        {
            using var login = LoggedIn();
            // AddOrEdit takes the note service from the module's per-database container, which runs QP_DealExpAndComment
            var note = new ExpAndCommentDto { UserCode = "01", Content = "送货上门", OpType = "a", NType = "exp" };
            Assert.ThrowsAny<SqlException>(() => new ExpAndCommentEdit().AddOrEdit(note));
            // the list page's data source asks Web_GetCommentOrExplain for the notes of its kind
            Assert.ThrowsAny<SqlException>(() => new ExpAndCommentDataSource(new ExpAndCommentListPageParams { NType = "exp" }).QueryData);
        }

        [Fact]
        public void TheEmployeesLineListSearchesTheAccountDatabase()
        {
            using var login = LoggedIn();
            // Web_SearchBase, in the employees' search mode, from the root of the employee tree
            var list = new EmployeeLinePageDataSourceProvider(new EmployeeLinePageQueryParams { ParID = "00000" });
            Assert.ThrowsAny<SqlException>(() => list.QueryData);
        }

        [Fact]
        public void AnEditPagesCustomFieldsAreReadFromTheAccountDatabase()
        {
            using var login = LoggedIn();
            // the customer edit page's custom columns (module 2) and a combo column's values
            Assert.ThrowsAny<SqlException>(() => CustomDesignHelper.GetCustomControls("2"));
            Assert.ThrowsAny<SqlException>(() => CustomDesignHelper.GetCodeValue(4));
        }

        [Fact]
        public void AMoveToAnotherParentRollsBackAndAWarehousesMoveChecksTheBranchFirst()
        {
            using var login = LoggedIn();
            var data = new HashObject
            {
                ["typeIDs"] = "0000100001,0000100002", ["dbname"] = "bas_btype", ["parid"] = "00001",
                ["ID"] = "0", ["TagID"] = "0", ["levelname"] = ""
            };
            // the page's Save hands the rows to the data transfer service, which moves them in one transaction
            // (GP_MoveDataSave); a failure comes back as the page's error, ended by its mark
            var error = Assert.ThrowsAny<Exception>(() => new DataTransferPage().Save(data));
            Assert.EndsWith("！", error.Message);

            // warehouses (the page's bas_stock) moved under another warehouse are first checked against the target's
            // branch, outside the transaction: the check's query is what meets the database
            data["dbname"] = "bas_stock";
            Assert.ThrowsAny<SqlException>(() => new DataTransferPage().Save(data));
            // to the root there is no branch to check
            data["parid"] = "00000";
            Assert.EndsWith("！", Assert.ThrowsAny<Exception>(() => new DataTransferPage().Save(data)).Message);
        }

        [Fact]
        public void APartnersBrandDiscountListQueriesByTheBrandFilterSetLast()
        {
            using var login = LoggedIn();
            var lines = new BtypeBrandDiscountLineDataSource(new global::TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos.BtypeBrandDiscountDto { BID = "00001" });
            lines.SetQueryParams(new global::TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos.BtypeBrandDiscountDto { BrandFullName = "品牌甲" });
            var filter = (global::TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos.BtypeBrandDiscountDto)lines.GetQueryParams();
            Assert.Equal(("00001", "品牌甲"), (filter.BID, filter.BrandFullName));
        }

        [Fact]
        public void TheDataTransferCountsOnlyTheChosenRows()
        {
            using var login = LoggedIn();
            var found = new DataTransferPage().FindIfHaveData("bas_ptype", new[] { "12", "", "15" }, new string[0]);
            Assert.Equal("12,15,", found.GetValue<string>("valueList"));
            Assert.Equal(2, found.GetValue<int>("selectedCount"));
        }

        [Fact]
        public void AnInsuranceAttachmentThatIsNotStoredIsNotReportedAsUploaded()
        {
            using var login = LoggedIn();
            var png = new System.IO.MemoryStream(new byte[] { 137, 80, 78, 71 });
            var file = new System.Web.HttpPostedFile(new FormFile(png, 0, png.Length, "fileImg", "policy.png"));
            // the insert into Bill_AttachFiles fails at the account database: the failure comes back, not the success
            Assert.ThrowsAny<SqlException>(() => new UpLoadPicPage().SaveInsuranceBill(new UpLoadFileInfo { style = "insurancebill", fileImg = file }));
        }

        [Fact]
        public void AnEmployeesSexAndMarriageAreShownByTheirCodes()
        {
            var table = new DataTable();
            foreach (var column in new[] { "sex", "marriage", "did", "department" }) table.Columns.Add(column);
            table.Rows.Add("0", "1", "", "销售部");
            table.Rows.Add(null, "2", "", "");
            table.Rows.Add("1", null, "", "");
            EmployeePageHelper.FormatListData(table);
            Assert.Equal(new object[] { "女", "已婚", "销售部" }, new[] { table.Rows[0]["sexname"], table.Rows[0]["marriagename"], table.Rows[0]["dfullname"] });
            Assert.Equal(new object[] { "男", "离异" }, new[] { table.Rows[1]["sexname"], table.Rows[1]["marriagename"] });
            Assert.Equal(new object[] { "男", "未婚" }, new[] { table.Rows[2]["sexname"], table.Rows[2]["marriagename"] });
        }
    }
}
