/*
 * Saves, deletes, reads and prints electronic waybill rows stored in the Bill_SES table. Save
 * writes one row inside a transaction, either updating an existing row or inserting a new one. In
 * the same batch it resets receiverid on rows of that bill whose receiver name is not a link man
 * of the trading partner. ExpressPrint loads carrier settings once, then builds one or more
 * ExperssInfo requests per bill, from saved Bill_SES rows or, when there are none, from the bill's
 * index and detail tables through SenderInfo, ReceiverInfo, CommodityInfo and exprssInfo. Each
 * request goes through ExpressBirdHelper, and each converted response becomes one entry of the
 * returned list.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Dependency;
using static TelriDor.Web.CoreModules.UI.Tools.Print.ExpressBirdHelper;

namespace TelriDor.Web.CoreModules.UI.Tools.Print
{
    /// <summary>
    /// Service over Bill_SES and the bill tables. It has no fields, and each method resolves
    /// IDbContextFactory from IocInstance and opens and disposes its own context. Calls therefore
    /// share no connection or transaction, including the helper methods ExpressPrint calls while
    /// its own context is still open.
    /// </summary>
    public class BillElectronicsService : IBillElectronicsService, ITransientDependency
    {
        /// <summary>
        /// 保存电子面单
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int Save(BillElectronicsInput data, int type)
        {

            // The context lives only for this call. Everything Save does, from the existence check
            // to the commit, runs on it.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The transaction starts before the existence check. The check, the chosen write
                // and the appended receiverid reset all run under dbContext.Transaction and are
                // committed together.
                dbContext.BeginTransaction();
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@BillNumberID", data.BillNumberID);
                dbParams.Add("@BillType", data.BillType);
                dbParams.Add("@OrderCode", data.OrderCode);

                dbParams.Add("@BillGuid", data.BillGuid);

                dbParams.Add("@SenderName", data.SenderName);
                dbParams.Add("@SenderPostCode", data.SenderPostCode);
                dbParams.Add("@SenderCompany", data.SenderCompany);
                dbParams.Add("@SenderProvinceName", data.SenderProvinceName);
                dbParams.Add("@SenderCityName", data.SenderCityName);
                dbParams.Add("@SenderExpAreaName", data.SenderExpAreaName);
                dbParams.Add("@SenderAddress", data.SenderAddress);
                dbParams.Add("@SenderMobile", data.SenderMobile);
                dbParams.Add("@SenderTel", data.SenderTel);

                dbParams.Add("@ReceiverId", data.ReceiverId);
                dbParams.Add("@ReceiverName", data.ReceiverName);
                dbParams.Add("@ReceiverPostCode", data.ReceiverPostCode);
                dbParams.Add("@ReceiverCompany", data.ReceiverCompany);
                dbParams.Add("@ReceiverProvinceName", data.ReceiverProvinceName);
                dbParams.Add("@ReceiverCityName", data.ReceiverCityName);
                dbParams.Add("@ReceiverExpAreaName", data.ReceiverExpAreaName);
                dbParams.Add("@ReceiverAddress", data.ReceiverAddress);
                dbParams.Add("@ReceiverMobile", data.ReceiverMobile);
                dbParams.Add("@ReceiverTel", data.ReceiverTel);

                dbParams.Add("@PFullName", data.PFullName);
                dbParams.Add("@PUserCode", data.PUserCode);
                dbParams.Add("@Qty", data.Qty);

                dbParams.Add("@Price", data.Price);
                dbParams.Add("@PWeight", data.PWeight);
                dbParams.Add("@PVolume", data.PVolume);


                dbParams.Add("@PDescription", data.PDescription);
                dbParams.Add("@Remark", data.Remark);
                dbParams.Add("@TotalWeight", data.TotalWeight);
                dbParams.Add("@TotalPacks", data.TotalPacks);
                dbParams.Add("@TotalVolume", data.TotalVolume);
                dbParams.Add("@ExpressID", data.ExpressID);
                dbParams.Add("@PrintMode", data.PrintMode);
                dbParams.Add("@PayType", data.PayType);
                dbParams.Add("@IsNotice", data.IsNotice);
                dbParams.Add("@LogisticCode", data.LogisticCode);

                dbParams.Add("@ExpressFee", data.ExpressFee);
                dbParams.Add("@OtherFee", data.OtherFee);
                dbParams.Add("@ThrOrderCode", data.ThrOrderCode);
                dbParams.Add("@TemplateSize", data.TemplateSize);
                dbParams.Add("@ExpressMan", data.ExpressMan);
                dbParams.Add("@BillGuid", data.BillGuid);
                // DealBID is bound as @BID. Neither the update nor the insert uses it; only the
                // appended receiverid reset reads it, to look up the partner's link men.
                dbParams.Add("@BID", data.DealBID);
                string strSql = "";
                // This reads inside the open transaction. The result is null when no Bill_SES row
                // has this id. It decides, together with data.Id and type, whether Save updates or
                // inserts.
                var planSettings = dbContext.SelectFirstRow("select 1 from Bill_SES where id =" + data.Id, null, dbContext.Transaction);
                // An update needs all three conditions: a positive id, type equal to 1, and an
                // existing row. In every other case a new row is inserted. Example: Id 5 that
                // exists with type 0 inserts a second row, and Id 5 that does not exist with type
                // 1 also inserts.
                if (data.Id > 0 && type == 1 && planSettings != null)
                {
                    // @ID is bound only on the update path, where the WHERE clause needs it. The
                    // insert leaves ID out of its column list, so its value comes from the
                    // database.
                    dbParams.Add("@ID", data.Id);
                    strSql = @"update Bill_SES set 
                        BillNumberID= @BillNumberID,BillType= @BillType,OrderCode= @OrderCode
                        ,SenderName= @SenderName,SenderPostCode= @SenderPostCode,SenderCompany= @SenderCompany,SenderProvinceName= @SenderProvinceName 
                        ,SenderCityName= @SenderCityName,SenderExpAreaName= @SenderExpAreaName,SenderAddress= @SenderAddress
                        ,SenderMobile= @SenderMobile,SenderTel= @SenderTel,ReceiverId= @ReceiverId,ReceiverName= @ReceiverName
                        ,ReceiverPostCode= @ReceiverPostCode,ReceiverCompany= @ReceiverCompany
                        ,ReceiverProvinceName= @ReceiverProvinceName,ReceiverCityName= @ReceiverCityName,ReceiverExpAreaName= @ReceiverExpAreaName
                        ,ReceiverAddress= @ReceiverAddress,ReceiverMobile= @ReceiverMobile
                        ,ReceiverTel= @ReceiverTel,PFullName= @PFullName ,PUserCode= @PUserCode ,Qty= @Qty ,Price= @Price
                        ,PWeight =@PWeight, PVolume= @PVolume,PDescription= @PDescription ,Remark= @Remark ,TotalWeight= @TotalWeight
                        ,TotalPacks= @TotalPacks ,TotalVolume = @TotalVolume,ExpressID= @ExpressID ,PrintMode= @PrintMode ,PayType= @PayType
                        ,IsNotice = @IsNotice,LogisticCode = @LogisticCode,ExpressFee= @ExpressFee ,OtherFee= @OtherFee 
                        ,ThrOrderCode= @ThrOrderCode,TemplateSize= @TemplateSize ,ExpressMan= @ExpressMan,BillGuid= @BillGuid
                         where ID = @ID;
                        ";
                }
                else
                {
                    // The insert's column list matches the update's SET list field for field. A
                    // column added to one statement must also be added to the other and bound
                    // above.
                    strSql = @"
                    INSERT INTO Bill_SES(
                                  BillNumberID,BillType,OrderCode,SenderName,SenderPostCode
                                 ,SenderCompany,SenderProvinceName ,SenderCityName,SenderExpAreaName,SenderAddress
                                 ,SenderMobile,SenderTel,ReceiverId,ReceiverName,ReceiverPostCode,ReceiverCompany
                                 ,ReceiverProvinceName,ReceiverCityName,ReceiverExpAreaName,ReceiverAddress,ReceiverMobile
                                 ,ReceiverTel,PFullName ,PUserCode ,Qty ,Price
                                 ,PWeight ,PVolume ,PDescription ,Remark ,TotalWeight
                                 ,TotalPacks ,TotalVolume ,ExpressID ,PrintMode ,PayType
                                 ,IsNotice ,LogisticCode ,ExpressFee ,OtherFee ,ThrOrderCode
                                 ,TemplateSize ,ExpressMan,BillGuid)
                        VALUES(
                                  @BillNumberID,@BillType,@OrderCode,@SenderName,@SenderPostCode
                                 ,@SenderCompany,@SenderProvinceName,@SenderCityName,@SenderExpAreaName,@SenderAddress
                                 ,@SenderMobile,@SenderTel,@ReceiverId,@ReceiverName,@ReceiverPostCode,@ReceiverCompany
                                 ,@ReceiverProvinceName,@ReceiverCityName,@ReceiverExpAreaName,@ReceiverAddress,@ReceiverMobile
                                 ,@ReceiverTel,@PFullName ,@PUserCode ,@Qty ,@Price
                                 ,@PWeight ,@PVolume ,@PDescription ,@Remark ,@TotalWeight
                                 ,@TotalPacks ,@TotalVolume ,@ExpressID ,@PrintMode ,@PayType
                                 ,@IsNotice ,@LogisticCode ,@ExpressFee ,@OtherFee ,@ThrOrderCode
                                 ,@TemplateSize ,@ExpressMan,@BillGuid);";

                }

                // This statement is appended to both the update and the insert. It runs in the
                // same batch and transaction. It is limited to the rows of this bill: each such
                // Bill_SES row whose ReceiverName is not a LinkMan of @BID gets receiverid 0.
                strSql = strSql + @"   update Bill_SES set receiverid = 0 where BillNumberID = @BillNumberID and BillType = @BillType and ReceiverName not in (select LinkMan from Bas_BType_LinkMan where BID = @BID);";
                // The whole batch, the write plus the reset, runs in one Execute call under the
                // transaction. Save returns whatever number Execute reports for that batch.
                var isSuccess = dbContext.Execute(strSql, dbParams, dbContext.Transaction);
                // Commit is reached only when Execute returns normally. If Execute throws, the
                // exception leaves Save before the commit.
                dbContext.Commit();
                return isSuccess;
            }
        }

        /// <summary>
        /// 删除电子面单
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int Delete(int Id)
        {

            // Delete runs a single statement with no explicit transaction. It removes the Bill_SES
            // row with this id.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@Id", Id);

                //清空线上电子面单订单数据
                string strSql = @" delete from bill_SES where Id = @Id";

                // The result of Execute is returned unchanged. A caller can compare it with zero
                // to see whether a row matched the id.
                return dbContext.Execute(strSql, dbParams);
            }
        }

        /// <summary>
        /// 通过Id获取电子面单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetBillSes(int id)
        {

            // GetBillSes reads every column of the Bill_SES row with this id into a DataTable.
            // ExpressPrint reads the same table itself and does not call this method.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@Id", id);

                string strSql = @" select *  from bill_SES where Id = @Id";

                // The table is returned after the using block disposes the context, so callers get
                // data already loaded and no open connection.
                return dbContext.QueryDataTable(strSql, dbParams);
            }
        }


        /// <summary>
        /// 打印电子面单
        /// </summary>
        /// <returns></returns>
        public List<ExpressResultInfo> ExpressPrint(List<BillTypeInfoDto> dtos)
        {
            // Entries are added in bill order. A bill with several Bill_SES rows adds one entry
            // per row, and a bill with none adds exactly one.
            List<ExpressResultInfo> ResultList = new List<ExpressResultInfo>();
            // One helper instance serves both the settings lookup and every print call in this
            // request.
            ExpressBirdHelper ExpressHelper = new ExpressBirdHelper();
            ExpressSting ExpressStingInfo = new ExpressSting();
            bool bIsReceiver = false;

            int StartNumber = 0;
            int EndNumber = 0;
            #region 获取物流配置信息

            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Carrier settings are read once per call and shared by every bill in dtos. They
                // supply the masking flags, the masked range and the EBusinessID/ApiKey pair
                // passed to each print.
                ExpressStingInfo = ExpressHelper.ExpressSettings(dbContext);
                // When settings can't be loaded, the returned list has a single entry carrying the
                // failure reason, and no bill is processed.
                if (!ExpressStingInfo.Succes)
                {
                    ExpressResultInfo mresult = new ExpressResultInfo();
                    mresult.Succes = ExpressStingInfo.Succes;
                    mresult.Reason = ExpressStingInfo.Reason;
                    ResultList.Add(mresult);
                    return ResultList;
                }
                // bIsReceiver governs masking of receiver phones and bIsSender masking of sender
                // phones. Masking only happens in the Bill_SES branch below.
                bIsReceiver = ExpressStingInfo.IsReceiver;
                bool bIsSender = ExpressStingInfo.IsSender;

                // StartNumber and EndNumber are 1-based character positions. Positions StartNumber
                // through EndNumber are hidden behind four asterisks.
                StartNumber = ExpressStingInfo.StartNumber;
                EndNumber = ExpressStingInfo.EndNumber;
                #endregion
                #region 开始打印

                // Each dto is handled on its own. Its result entries carry the dto's BillCode so
                // the caller can match them back.
                for (int i = 0; i < dtos.Count; i++)
                {
                    ExpressResultInfo mresult = new ExpressResultInfo();
                    var BillnumberId = dtos[i].BillNumberId;
                    var BillType = dtos[i].BillType;
                    SqlDbParameters dbParams0 = new SqlDbParameters();
                    dbParams0.Add("@BillnumberID", BillnumberId);
                    dbParams0.Add("@BillType", BillType);

                    // This looks for a linked BlueBillNumberID greater than zero for the same bill
                    // number and type in Main_InOutStockTable.
                    var billbill = dbContext.SelectFirstRow(@"select BlueBillNumberID from Main_InOutStockTable where BillnumberID=@BillnumberID and BillType = @BillType and BlueBillNumberID > 0",
                        dbParams0);
                    if (billbill != null)
                    {
                        // When a link exists, the linked id replaces the bill number for the
                        // Bill_SES lookup, the commodity lookup and the BillnumberId stamped on
                        // results. dbParams0 still holds the id passed in.
                        BillnumberId = billbill.GetValue<int>("bluebillnumberid");
                    }
                    SqlDbParameters dbParams = new SqlDbParameters();
                    dbParams.Add("@BillnumberID", BillnumberId);
                    dbParams.Add("@BillType", BillType);
                    ExperssInfo mexperssInfo = new ExperssInfo();
                    ExperssInfo.ReceiverInfo mreceiver = new ExperssInfo.ReceiverInfo();
                    ExperssInfo.SenderInfo msender = new ExperssInfo.SenderInfo();
                    List<ExperssInfo.CommodityInfo> mcommodityList = new List<ExperssInfo.CommodityInfo>();
                    //- 物流订单号
                    string OrderCode = "";

                    // All saved waybill rows for the (possibly replaced) bill number and type are
                    // read. Their presence decides which branch builds the request.
                    var DtlPrint = dbContext.Select(@"select * from Bill_SES where BillnumberID=@BillnumberID and BillType = @BillType", dbParams);
                    if (DtlPrint != null && DtlPrint.Count > 0)
                    {

                        // Each Bill_SES row is printed as a separate waybill with its own request
                        // and result entry.
                        for (int j = 0; j < DtlPrint.Count; j++)
                        {
                            // Fresh objects for each row keep one row's receiver, sender or
                            // commodity data from carrying into the next request.
                            mexperssInfo = new ExperssInfo();
                            mreceiver = new ExperssInfo.ReceiverInfo();
                            msender = new ExperssInfo.SenderInfo();
                            mcommodityList = new List<ExperssInfo.CommodityInfo>();
                            IHashObject muBill = DtlPrint[j];
                            // exprssInfo fills carrier account, shipper code and send site from
                            // the express company id. The lines after it fill the rest from this
                            // row.
                            exprssInfo(mexperssInfo, muBill.GetValue<int>("expressid"));
                            mexperssInfo.LogisticCode = muBill.GetValue<string>("logisticcode");
                            mexperssInfo.OrderCode =  muBill.GetValue<string>("ordercode");
                            mexperssInfo.PayType = muBill.GetValue<int>("paytype");
                            mexperssInfo.IsNotice = muBill.GetValue<int>("isnotice");
                            // The package count sent to the carrier is the row's totalpacks, not
                            // the commodity qty.
                            mexperssInfo.Quantity = muBill.GetValue<int>("totalpacks");
                            mexperssInfo.Weight = muBill.GetValue<decimal>("totalweight");
                            mexperssInfo.Volume = muBill.GetValue<decimal>("totalvolume");
                            mexperssInfo.Cost = muBill.GetValue<decimal>("expressfee");
                            mexperssInfo.OtherCost = muBill.GetValue<decimal>("otherfee");
                            mexperssInfo.Remark = muBill.GetValue<string>("remark");
                            mexperssInfo.TemplateSize = muBill.GetValue<string>("templatesize");

                            mreceiver.Name = muBill.GetValue<string>("receivername");
                            mreceiver.PostCode = muBill.GetValue<string>("receiverpostcode");
                            mreceiver.Company = muBill.GetValue<string>("receivercompany");
                            mreceiver.ProvinceName = muBill.GetValue<string>("receiverprovincename");
                            mreceiver.CityName = muBill.GetValue<string>("receivercityname");
                            mreceiver.ExpAreaName = muBill.GetValue<string>("receiverexpareaname");
                            mreceiver.Address = muBill.GetValue<string>("receiveraddress");

                            string Mobile = muBill.GetValue<string>("receivermobile");
                            // Masking needs the flag on and a value at least StartNumber
                            // characters long; otherwise the value is sent as stored. Example:
                            // "12345678901" with StartNumber 4 and EndNumber 7 keeps "123", hides
                            // "4567", keeps "8901" and becomes "123****8901".
                            if (bIsReceiver && Mobile.Length >= StartNumber)
                            {
                                //替换手机号码
                                string shownStart = "";
                                string shownEnd = "";
                                // When the number is shorter than EndNumber, shownEnd stays empty.
                                // Everything from StartNumber onward is then replaced by the four
                                // asterisks. Example: a 6-character value with StartNumber 4 and
                                // EndNumber 7 keeps characters 1-3 and ends in "****".
                                if (Mobile.Length >= EndNumber)
                                {
                                    //号码足够长
                                    shownStart = Mobile.Substring(0, (StartNumber - 1));
                                    // Substring(EndNumber) starts right after the 1-based position
                                    // EndNumber. With EndNumber 7 it keeps the characters from the
                                    // eighth onward.
                                    shownEnd = Mobile.Substring(EndNumber);
                                }
                                else
                                {
                                    shownStart = Mobile.Substring(0, (StartNumber - 1));
                                }
                                Mobile = shownStart + "****" + shownEnd;
                            }
                            mreceiver.Mobile = Mobile;

                            string Tel = muBill.GetValue<string>("receivertel");
                            // Telephone values get the same masking rule as mobiles. A null Tel
                            // fails the check and is passed on as null.
                            if (bIsReceiver && Tel != null && Tel.Length >= StartNumber)
                            {
                                //替换手机号码
                                string shownStart = "";
                                string shownEnd = "";
                                if (Tel.Length >= EndNumber)
                                {
                                    //号码足够长
                                    shownStart = Tel.Substring(0, (StartNumber - 1));
                                    shownEnd = Tel.Substring(EndNumber);
                                }
                                else
                                {
                                    shownStart = Tel.Substring(0, (StartNumber - 1));
                                }
                                Tel = shownStart + "****" + shownEnd;
                            }
                            mreceiver.Tel = Tel;

                            msender.Name = muBill.GetValue<string>("sendername");
                            msender.PostCode = muBill.GetValue<string>("senderpostcode");
                            msender.Company = muBill.GetValue<string>("sendercompany");
                            msender.ProvinceName = muBill.GetValue<string>("senderprovincename");
                            msender.CityName = muBill.GetValue<string>("sendercityname");
                            msender.ExpAreaName = muBill.GetValue<string>("senderexpareaname");
                            msender.Address = muBill.GetValue<string>("senderaddress");

                            string Mobile1 = muBill.GetValue<string>("sendermobile");
                            // Sender mobile and telephone follow the receiver rule, but bIsSender
                            // switches them on, so sender and receiver masking can be set
                            // independently.
                            if (bIsSender && Mobile1.Length >= StartNumber)
                            {
                                //替换手机号码
                                string shownStart = "";
                                string shownEnd = "";
                                if (Mobile1.Length >= EndNumber)
                                {
                                    //号码足够长
                                    shownStart = Mobile1.Substring(0, (StartNumber - 1));
                                    shownEnd = Mobile1.Substring(EndNumber);
                                }
                                else
                                {
                                    shownStart = Mobile1.Substring(0, (StartNumber - 1));
                                }
                                Mobile1 = shownStart + "****" + shownEnd;
                            }
                            msender.Mobile = Mobile1;
                            string Tel1 = muBill.GetValue<string>("sendertel");
                            if (bIsSender && Tel1 != null && Tel1.Length >= StartNumber)
                            {
                                //替换手机号码
                                string shownStart = "";
                                string shownEnd = "";
                                if (Tel1.Length >= EndNumber)
                                {
                                    //号码足够长
                                    shownStart = Tel1.Substring(0, (StartNumber - 1));
                                    shownEnd = Tel1.Substring(EndNumber);
                                }
                                else
                                {
                                    shownStart = Tel1.Substring(0, (StartNumber - 1));
                                }
                                Tel1 = shownStart + "****" + shownEnd;
                            }
                            msender.Tel = Tel1;
                            // A Bill_SES row holds one product line, so the commodity list sent
                            // for it has exactly one entry.
                            ExperssInfo.CommodityInfo mcommo = new ExperssInfo.CommodityInfo();
                            mcommo.GoodsName = muBill.GetValue<string>("pfullname");
                            mcommo.GoodsCode = muBill.GetValue<string>("pusercode");
                            mcommo.Goodsquantity = muBill.GetValue<int>("qty");
                            mcommo.GoodsPrice = muBill.GetValue<decimal>("price");
                            mcommo.GoodsWeight = muBill.GetValue<decimal>("pweight");
                            mcommo.GoodsDesc = muBill.GetValue<string>("pdescription");
                            mcommo.GoodsVol = muBill.GetValue<decimal>("pvolume");
                        
                            mcommodityList.Add(mcommo);
                            mexperssInfo.Receiver = mreceiver;
                            mexperssInfo.Sender = msender;
                            mexperssInfo.Commodity = mcommodityList;
                            // 开始打印

                            string str = ExpressHelper.ExpressPrint(mexperssInfo, ExpressStingInfo.EBusinessID, ExpressStingInfo.ApiKey);

                            // The request is printed with the settings' EBusinessID and ApiKey.
                            // ConverPic turns the returned string into the result entry.
                            mresult = ExpressHelper.ConverPic(str);
                            // The result carries the bill number actually used, which is the
                            // linked blue id when one was found, not necessarily the id passed in.
                            mresult.BillnumberId = BillnumberId;
                            mresult.BillCode = dtos[i].BillCode;
                            ResultList.Add(mresult);
                        }
                    }
                    else
                    {

                        // With no saved waybill, data comes from the bill itself. BillType 300
                        // uses the order tables, 11 uses the sale tables, and any other type uses
                        // the retail tables.
                        string tableName = "Bill_RetailIndex";
                        if (BillType == 300) { tableName = "Bill_OrderIndex"; }
                        if (BillType == 11) { tableName = "Bill_SaleIndex"; }

                        string tableDetailName = "Bill_RetailBill";
                        if (BillType == 300) { tableDetailName = "Bill_OrderBill"; }
                        if (BillType == 11) { tableDetailName = "Bill_SaleBill"; }

                        // The order index names its warehouse column KID and the others KOutID.
                        // The query aliases either one to KOutID so it is read the same way.
                        string strKID = "KOutID";
                        if (BillType == 300) { strKID = "KID"; }

                        // This lookup binds dbParams0, the bill number passed in rather than a
                        // replaced blue id, and filters only by BillnumberId. The join to
                        // Bas_BType supplies the partner's full name.
                        var billInfo = dbContext.SelectFirstRow("select billcode,DealBID," + strKID + " as KOutID,B.fullname,ExpressID " +
                         " from  " + tableName + @" A " +
                         "LEFT JOIN  Bas_BType B ON A.DealBID = B.BID where BillnumberId =@BillnumberId", dbParams0);
                        // When the index row is missing, the print below still runs, sending empty
                        // receiver, sender and commodity objects and no carrier fields.
                        if (billInfo != null)
                        {
                            int totalQty = 0;
                            // Sender data comes from the warehouse (Bas_Stock) and receiver data
                            // from the partner's link man. Commodity data comes from the detail
                            // table and the replaced bill number.
                            SenderInfo(msender, billInfo.GetValue<int>("koutid"));
                            ReceiverInfo(mreceiver, billInfo.GetValue<int>("dealbid"), billInfo.GetValue<string>("fullname"));
                            CommodityInfo(mcommodityList, BillnumberId, tableDetailName, out totalQty);
                            // Quantity is set to the number of detail rows read, at most 10, not
                            // to the summed quantity.
                            mexperssInfo.Quantity = totalQty;
                            mexperssInfo.LogisticCode = billInfo.GetValue<string>("billcode");
                            OrderCode = DateTime.Now.ToString("yyyyMMddhhmmss");
                            // The order code is the bill code, a dash and the last six characters
                            // of a "yyyyMMddhhmmss" stamp. Those are the 12-hour hour, minutes and
                            // seconds. Example: bill code "XS01" at 14:05:09 gives "XS01-020509".
                            OrderCode = mexperssInfo.LogisticCode + "-" + OrderCode.Substring(OrderCode.Length - 6);
                            mexperssInfo.OrderCode = OrderCode;
                            // In this branch PayType and IsNotice are fixed at 1 rather than taken
                            // from stored data.
                            mexperssInfo.PayType = 1;
                            mexperssInfo.IsNotice = 1;
                            exprssInfo(mexperssInfo, billInfo.GetValue<int>("expressid"));
                        }

                        // Phone masking is not applied here. Receiver and sender numbers from the
                        // link man and warehouse are sent as stored.
                        mexperssInfo.Receiver = mreceiver;
                        mexperssInfo.Sender = msender;
                        mexperssInfo.Commodity = mcommodityList;
                        //开始打印
                        string ret = ExpressHelper.ExpressPrint(mexperssInfo, ExpressStingInfo.EBusinessID, ExpressStingInfo.ApiKey);
                        // This handles the response as the Bill_SES branch does. The fallback adds
                        // exactly one entry per bill.
                        mresult = ExpressHelper.ConverPic(ret);
                        mresult.BillnumberId = BillnumberId;
                        mresult.BillCode = dtos[i].BillCode;
                        ResultList.Add(mresult);
                    }
                }
            }
            #endregion
            return ResultList;
        }
        /// <summary>
        /// SenderInfo fills the sender from the warehouse row with this kid. When no warehouse row
        /// is found, the address fields keep whatever values they already had.
        /// </summary>
        protected void SenderInfo(ExperssInfo.SenderInfo sender, int KoutID)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@kid", KoutID);
                var stock = dbContext.SelectFirstRow("select LinkMan,PostCode,ProvinceName,CityName,ExpAreaName,Address,Mobile,Tel"
                    + " from Bas_Stock where kid=@kid", dbParams);
                if (stock != null)
                {
                    sender.Name = stock.GetValue<string>("linkman");
                    sender.PostCode = stock.GetValue<string>("postcode");
                    sender.ProvinceName = stock.GetValue<string>("provincename");
                    sender.CityName = stock.GetValue<string>("cityname");
                    sender.ExpAreaName = stock.GetValue<string>("expareaname");
                    sender.Address = stock.GetValue<string>("address");
                    sender.Mobile = stock.GetValue<string>("mobile");
                    sender.Tel = stock.GetValue<string>("tel");
                }
                // The company name always comes from the Bas_BType row with TypeID '00000',
                // whether or not a warehouse row was found.
                var spprt = dbContext.SelectFirstRow("select fullname from bas_BType  WHERE TypeID ='00000'");
                sender.Company = spprt.GetValue<string>("fullname");
            }

        }
        /// <summary>
        /// ReceiverInfo fills the receiver from one link man of the partner. Company is set to
        /// DealFullName only when a link man exists.
        /// </summary>
        protected void ReceiverInfo(ExperssInfo.ReceiverInfo receiver, int DealBID, string DealFullName)
        {

            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@BID", DealBID);
                // top 1 has no ORDER BY, so when a partner has several link men the query does not
                // fix which one is used.
                var linkMan = dbContext.SelectFirstRow("select top 1 id, LinkMan, LinkPost, ProvinceName, CityName, ExpAreaName, LinkAddress, LinkMobile, LinkTel"
                    + " from Bas_BType_LinkMan where BID=@BID", dbParams);
                if (linkMan != null)
                {
                    receiver.Name = linkMan.GetValue<string>("linkman");
                    receiver.PostCode = linkMan.GetValue<string>("linkpost");
                    receiver.Company = DealFullName;
                    receiver.ProvinceName = linkMan.GetValue<string>("provincename");
                    receiver.CityName = linkMan.GetValue<string>("cityname");
                    receiver.ExpAreaName = linkMan.GetValue<string>("expareaname");
                    receiver.Address = linkMan.GetValue<string>("linkaddress");
                    receiver.Mobile = linkMan.GetValue<string>("linkmobile");
                    receiver.Tel = linkMan.GetValue<string>("linktel");
                }
            }

        }
        /// <summary>
        /// CommodityInfo reads up to 10 detail lines and folds them into one commodity entry.
        /// Through QuanTity it reports how many lines were read.
        /// </summary>
        protected void CommodityInfo(List<ExperssInfo.CommodityInfo> commodityList, long BillnumberID, string tableDetailName, out int QuanTity)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@BillnumberID", BillnumberID);

                // The detail table name is chosen by ExpressPrint from BillType. Lines beyond the
                // first ten are not included.
                var Lists = dbContext.Select("select top 10 b.FullName, b.UserCode, a.MQty, a.MPrice from "
                + tableDetailName + @" a inner join Bas_PType b on a.PID = b.PID where a.BillnumberID=@BillnumberID", dbParams);
                if (Lists != null)
                {
                    string name = "";
                    string cide = "";
                    int qty = 0;
                    decimal mprice = 0;
                    foreach (var Detail in Lists)
                    {
                        // Each name and code is followed by a semicolon, so the joined text ends
                        // in one. Example: "A" and "B" give "A;B;".
                        name = name + (Detail["fullname"].ToString()) + ";";
                        cide = cide + (Detail["usercode"].ToString()) + ";";
                        qty = qty + Convert.ToInt32(Detail["mqty"]);
                        // MPrice values are added across lines without weighting by quantity.
                        // Example: two lines priced 5 and 7 give GoodsPrice 12 whatever their
                        // quantities.
                        mprice = mprice + Convert.ToDecimal(Detail["mprice"]);
                    }
                    // Only one aggregate entry is added. Example: lines "A" qty 2 price 5 and "B"
                    // qty 3 price 7 give name "A;B;", quantity 5, price 12. An empty result adds
                    // an entry with empty strings and zeros.
                    commodityList.Add(new ExperssInfo.CommodityInfo()
                    {
                        GoodsName = name,
                        GoodsCode = cide,
                        Goodsquantity = qty,
                        GoodsPrice = mprice
                    });
                }
                // QuanTity is the number of rows read, not the summed quantity. In the example
                // above it is 2, while Goodsquantity is 5.
                QuanTity = Lists.Count;
            }
        }

        /// <summary>
        /// exprssInfo looks up the express company by id and copies its account, password, month
        /// code, data type and send site, plus the shipper code from Bas_Shipper.
        /// </summary>
        public void exprssInfo(ExperssInfo experssInfo, int id)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@id", id);
                // The left join keeps the company row even without a matching shipper. In that
                // case ShipperCode is read from a null column.
                var express = dbContext.SelectFirstRow(@"select datatype,SESAccount, SESPassWord, MonthCode, b.ShipperCode 
                                ,InBoundArea from Bas_ExpressCompany a left join Bas_Shipper b
                                on a.ShipperID = b.ID where a.ID =@id", dbParams);
                // When the id matches no company, the request's carrier fields are left as they
                // were.
                if (express != null)
                {
                    experssInfo.ShipperCode = express.GetValue<string>("shippercode");
                    experssInfo.CustomerName = express.GetValue<string>("sesaccount");
                    experssInfo.CustomerPwd = express.GetValue<string>("sespassword");
                    experssInfo.MonthCode = express.GetValue<string>("monthcode");
                    // Unlike the other reads, datatype is read with an extra argument of 1.
                    experssInfo.ExpType = express.GetValue<int>("datatype", 1);
                    experssInfo.SendSite = express.GetValue<string>("inboundarea");
                }
            }

        }


        /// <summary>
        /// Holder pairing a bill's number id and code with a result text.
        /// </summary>
        public class ResultInfo
        {
            /// <summary>
            /// 账簿内码，BillnumberID
            /// </summary>
            public long BillnumberId { get; set; }
            /// <summary>
            /// 单据号BillCode
            /// </summary>
            public string BillCode { get; set; }
            /// <summary>
            /// 打印结果
            /// </summary>
            public string Result { get; set; }
        }

        /// <summary>
        /// One entry of ExpressPrint's input. BillNumberId and BillType locate the bill, and
        /// BillCode is copied onto each result for that bill.
        /// </summary>
        public class BillTypeInfoDto
        {
            /// <summary>
            /// 单据号BillCode
            /// </summary>
            public string BillCode { get; set; }
            /// <summary>
            /// 账簿内码，BillnumberID
            /// </summary>
            public long BillNumberId { get; set; }
            /// <summary>
            /// 账簿类型
            /// </summary>
            public int BillType { get; set; }

        }
    }

}
