/*
 * Fills an expense bill input in place. Display names are looked up from its IDs, the branch is
 * fixed, a bill code is generated when asked, and each detail line gets its item code and name.
 * All lookups share one context opened from the resolved IDbContextFactory.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;
using TelriDor.Web.FrameWorks;
using System;
using Galbenia.Dependency;

namespace TelriDor.Web.Api.OtherParameterTask.ExpenseBill
{
    public class ApiExpenseBillService: GetInformation,IApiExpenseBillService, ITransientDependency
    {

        public void PackageParameter(ExpenseBillInput input)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // An ID of zero or less skips the lookup and leaves an empty name; Maker is
                // converted to int before its lookup.
                input.DealBName = input.DealBID <= 0 ? "" : GetBFullName(input.DealBID, dbContext);
                input.BFullName = input.BID <= 0 ? "" : GetBFullName(input.BID, dbContext);
                input.EFullName = input.EID <= 0 ? "" : GetMakerName(input.EID, dbContext);
                input.makername = input.Maker <= 0 ? "" : GetMakerName(Convert.ToInt32(input.Maker), dbContext);
                input.DFullName = input.DID <= 0 ? "" : GetDFullName(input.DID, dbContext);
                input.CFullName = input.CID <= 0 ? "" : GetCFullName(input.CID, dbContext);
                input.SID = 2;
                input.SFullName = "默认分支机构";
                // A code is generated only when AutoBillCode is set and no BillCode was supplied,
                // so a caller-given code is kept; the header uses the names resolved above, so
                // this block must stay after them.
                if (input.AutoBillCode && string.IsNullOrEmpty(input.BillCode))
                {
                    var billHeaderDto = new TelriDor.Web.BillPublicService.Common.Dto.BillHeaderDto();
                    billHeaderDto.BillDate = input.BillDate;
                    billHeaderDto.EFullName = input.EFullName;
                    billHeaderDto.MakerName = input.makername;
                    billHeaderDto.DFullName = input.DFullName;
                    billHeaderDto.DealBName = input.DealBName;
                    billHeaderDto.SID = 2;
                    billHeaderDto.BillType = (TelriDor.Web.Models.BillType)36;
                    input.BillCode = GetBillCode(billHeaderDto, dbContext);
                }
                foreach (var saleInputDetail in  input.Details)
                {
                    var itemInfo = GetItemInfo(saleInputDetail.AID, dbContext);
                    // A line whose AID finds no item keeps its own usercode and fullname.
                    if (itemInfo != null)
                    {
                        saleInputDetail.usercode = itemInfo.GetValue<string>("usercode", "");
                        saleInputDetail.fullname = itemInfo.GetValue<string>("fullname", "");

                    }
                }
            }


        }


    }
}
