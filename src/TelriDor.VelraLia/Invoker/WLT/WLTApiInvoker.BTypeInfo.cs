/*
 * Creates or updates a customer/supplier record from a JSON request and returns an ExecuteResult.
 * AddBTypeInfo reads the request from Param and resolves the company and account. It registers a
 * session login, builds a SaveBtypeInput from the request and the stored assist row, and calls
 * IBtypeAppService.Save. Only after a successful save does it store the Base64 images through
 * AddImages and refresh the bas_btype cache entry. The private query helpers read Bas_BType,
 * Bas_BType_Assist and Bas_Btype_Credit by integer BID, each on its own connection built from
 * ZTDBName.
 */
using Galbenia.Web.Script;
using GartaDor.SDK;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.BaseInfo;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using TelriDor.VelraLia.Dto.Enum.BaseInfo;

namespace TelriDor.VelraLia.Invoker.WLT
{
    using System = global::System;
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Update entry point: mType 3 makes AddBTypeInfo load the stored assist row and use
        /// NewAddress. It also makes AddImages replace existing pictures instead of only adding new
        /// ones.
        /// </summary>
        public ExecuteResult ModifyBType()
        {
            return AddBTypeInfo(3);
        }

        /// <summary>
        /// mType 1 is the add path, and every other value follows the update path; only 3 also
        /// triggers picture replacement in AddImages. On a successful add the dictionary holds BID,
        /// BTypeID, CodeStatus, ChangeCode and AuditStatus, while an update returns only
        /// AuditStatus.
        /// </summary>
        public ExecuteResult AddBTypeInfo(int mType)
        {
            ModifyBTypeModel Info = JsonConvert.DeserializeObject<ModifyBTypeModel>(Param.ToString());
            // Starts as an empty entity because the add path never loads an assist row, so its
            // default values feed the payment-day and credit fields set further down.
            TB_Bas_BType_Assist_Entity BatypeAssist_Entity = new TB_Bas_BType_Assist_Entity();

            Dictionary<string, string> _dictionary = null;
            // Holds the add/modify word used in every result message, including the outer catch's;
            // it stays empty if failure comes before the branch below.
            string _Name = "";
            try
            {

                List<ContactsDto> contactsDtoLists = new List<ContactsDto>();
                ContactsDto _ContactsDto = null;

                string _CompanyPath = string.Empty;
                bool IsProduction = false;

                GetCompanyID(ref IsProduction, ref _CompanyPath, Info.ZTDBName);

                // Outside production an empty company path is not rejected here; long.Parse then
                // throws on it, and the outer catch turns that into an error result.
                if (IsProduction && string.IsNullOrEmpty(_CompanyPath))
                {
                    return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查");
                }

                string _AGuid = "";
                string _YunCID = "";
                // Fills the AGuid and YunCID values placed in the session login info just below,
                // which is set before the app service is resolved and Save runs; LoginID must be
                // numeric for int.Parse.
                GetAccountList(Info.DBName, ref _AGuid, ref _YunCID);

                //登录

                TelriDor.Web.SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo()
                {
                    CompanyID = long.Parse(_CompanyPath),
                    UserID = int.Parse(Info.LoginID),
                    AccountID = int.Parse(GetAccountID(Info.DBName)),
                    AccountCode = GetAccountZTCode(Info.DBName),
                    DataBase = Info.DBName.Trim(),
                    ConnectionString = TelriDor.DbConnection.ConnectionUtils.GetConnectionString(Info.DBName),
                    IsLoginOpManage = false,
                    AGuid = _AGuid,
                    YunCID = _YunCID
                });



                //获取供应链/客户 数据 
                if (mType == 1)
                {
                    // Add path: the parent category is checked before anything is saved.
                    _Name = "新增";


                    using (var _Client = Manger.Resolve<TelriDor.DbConnection.IDbContextFactory>().CreateString(Info.ZTDBName))
                    {
                        try
                        {
                            // Checks parent ParID with BaseType "b"; any exception it raises ends
                            // the call with its message as the error, before Save is reached.
                            _Client.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", new { typeid = @Info.ParID, BaseType = "b" });
                        }
                        catch (Exception ex)
                        {
                            return new ExecuteResult(ApiCode.Error, ex.Message.ToString(), new Dictionary<string, string>() { });
                        }

                    }
                }
                else
                {
                    _Name = "修改";
                    // Update path: BID must parse as an int, and a missing assist row yields null,
                    // so the field reads further down throw into the outer catch.
                    BatypeAssist_Entity = GetBas_BType_AssistById(int.Parse(Info.BID), Info.ZTDBName);
                }

                // LinkManList must not be null, since Count is read from it directly.
                if (Info.LinkManList.Count > 0)
                {
                    for (int i = 0; i < Info.LinkManList.Count; i++)
                    {
                        _ContactsDto = new ContactsDto();

                        // Every contact carries the record's BID text, which is empty on add.
                        _ContactsDto.ID = Info.BID;
                        _ContactsDto.Linkman = Info.LinkManList[i].LinkMan;
                        // Only "0" maps to false; any other value, including null, gives true.
                        _ContactsDto.LinkSex = Info.LinkManList[i].Sex == "0" ? false : true;
                        // A null or empty birthday becomes 2000-01-01; any other text must be
                        // accepted by DateTime.Parse.
                        _ContactsDto.LinkBirthday = DateTime.Parse(string.IsNullOrEmpty(Info.LinkManList[i].BirthDay) ? "2000-01-01" : Info.LinkManList[i].BirthDay);
                        _ContactsDto.LinkJob = Info.LinkManList[i].Job;
                        _ContactsDto.LinkCall = Info.LinkManList[i].Call;
                        _ContactsDto.LinkEmail = Info.LinkManList[i].Email;
                        _ContactsDto.LinkTel = Info.LinkManList[i].Tel;
                        _ContactsDto.LinkMobile = Info.LinkManList[i].Mobile;
                        _ContactsDto.LinkPost = Info.LinkManList[i].PostCode;
                        _ContactsDto.LinkAddress = Info.LinkManList[i].Address;
                        _ContactsDto.LinkComment = Info.LinkManList[i].Comment;
                        // RowNum must be numeric; it becomes the contact's display order.
                        _ContactsDto.ShowOrder = int.Parse(Info.LinkManList[i].RowNum);

                        contactsDtoLists.Add(_ContactsDto);

                    }
                }




                IBtypeAppService myAppService = Manger.Resolve<IBtypeAppService>();

                SaveBtypeInput _SaveBtypeInput = new SaveBtypeInput();
                // An empty BID becomes 0 and marks a new record, so "" gives 0 and "57" gives 57.
                _SaveBtypeInput.BID = int.Parse(string.IsNullOrEmpty(Info.BID) ? "0" : Info.BID); // 新增时传为0 因为数据库是INT
                _SaveBtypeInput.Typeid = Info.BTypeID;// 供应商/客户编码
                _SaveBtypeInput.Level = Info.Level;
                // Any BTypeType other than exactly "Customer" is saved as supplier "2".
                _SaveBtypeInput.IsClient = Info.BTypeType == "Customer" ? "1" : "2";// 传入1表示客户，2表示供应商，3表示会员
                _SaveBtypeInput.Usercode = Info.BTypeCode;// 供应链编号
                _SaveBtypeInput.Fullname = Info.BTypeName;// 供应链名称
                _SaveBtypeInput.Pycode = Info.PyCode;
                // PriceTrack must not be null, because Equals is called on it.
                _SaveBtypeInput.PriceTrackEnable = Info.PriceTrack.Equals("1") ? true : false;// 跟踪价格表
                _SaveBtypeInput.ParId = Info.ParID;// 父节点

                _SaveBtypeInput.Createdate = DateTime.Now;// 创建日期

                // Enum.Parse accepts a member name or a numeric string; an unknown value throws
                // and is caught by the outer catch.
                _SaveBtypeInput.BuyPrice = (int)Enum.Parse(typeof(BuyPriceTypeEnum), Info.BuyPriceType); // 采购价格类型

                _SaveBtypeInput.SalePriceType = (int)Enum.Parse(typeof(SalePriceTypeEnum), Info.SalePriceType);// 销售价格类型

                _SaveBtypeInput.areaid = Info.ARID;// 片区id
                _SaveBtypeInput.EID = Info.EID;// 采购员id



                _SaveBtypeInput.StopDate = null; // 截止日期
                // An empty credit limit is sent as "-1".
                _SaveBtypeInput.ArLimit = string.IsNullOrEmpty(Info.Credit) ? "-1" : Info.Credit;


                _SaveBtypeInput.SaleDiscount = null; // 销售执行折扣



                _SaveBtypeInput.BuyDiscount = null; // 核算采购折扣率



                // An empty GatherBID is sent as "0".
                _SaveBtypeInput.DenominatedID = string.IsNullOrEmpty(Info.GatherBID) ? "0" : Info.GatherBID;


                _SaveBtypeInput.CID = Info.CID;
                _SaveBtypeInput.Tel1 = Info.Tel1;
                _SaveBtypeInput.Tel2 = Info.Tel2;
                _SaveBtypeInput.Tel3 = Info.Tel3;
                _SaveBtypeInput.Fax = Info.Fax;
                _SaveBtypeInput.Email = Info.Email;
                _SaveBtypeInput.WebUrl = Info.WebSite;
                _SaveBtypeInput.PostCode = Info.PostCode;

                // ImageList must not be null; this flag and AddImages both read it.
                _SaveBtypeInput.WithPic = Info.ImageList.Count > 0 ? true : false;// 是否有图片





                // The add path uses Address, and any other mType uses NewAddress.
                _SaveBtypeInput.Address = mType == 1 ? Info.Address : Info.NewAddress;// 客户/供应商地址
                _SaveBtypeInput.BankAndAcount = Info.BankAcount; // 帐号
                _SaveBtypeInput.Bank = Info.Bank; // 开户行
                _SaveBtypeInput.BankName = Info.BankName; // 开户行     
                _SaveBtypeInput.TaxNumber = Info.TaxNumber; // 纳税人识别号






                _SaveBtypeInput.Comment = Info.Comment;




                // The check flags follow the stored day values: Fkmonthday 15 gives Chkfkmonthday
                // 1 and FKMonthday 15, while 0 gives 0 and 0; on add the empty entity always gives
                // 0.
                _SaveBtypeInput.Chkfkmonthday = BatypeAssist_Entity.Fkmonthday > 0 ? 1 : 0;

                _SaveBtypeInput.FKMonthday = Convert.ToDecimal(BatypeAssist_Entity.Fkmonthday); //  付款月份日期 

                _SaveBtypeInput.Chkskmonthday = BatypeAssist_Entity.Skmonthday > 0 ? 1 : 0;  // 客户   收款日期 

                _SaveBtypeInput.skmonthday = BatypeAssist_Entity.Skmonthday; // 客户     收款月份日期 

                _SaveBtypeInput.CkarlimitTime = BatypeAssist_Entity.Ckarlimittime;  // 客户 是否控制信用额度时间

                // On add the credit-limit time is forced to 0; on update the stored value is sent
                // back.
                _SaveBtypeInput.ArlimitTime = mType == 1 ? 0 : BatypeAssist_Entity.ARLimitTime;  // 客户  信用额度有效时间   

                _SaveBtypeInput.Ckpaymentltime = BatypeAssist_Entity.Ckpaymentltime; // 客户     是否控制应收账款账龄

                _SaveBtypeInput.paymentltime = Convert.ToDecimal(BatypeAssist_Entity.PaymentLTime); // 客户   应收账款 

                _SaveBtypeInput.DZdays = BatypeAssist_Entity.Dzdays; // 客户   到账提前期

                // These payment-term fields come from the stored assist row, not from the request.
                _SaveBtypeInput.FKDZdays = BatypeAssist_Entity.Fkdzdays; // 供应商 到账提前期
                _SaveBtypeInput.LtSaleoutsday = null;
                _SaveBtypeInput.LtBuyinsday = null;
                _SaveBtypeInput.LtSaleorderday = null;
                _SaveBtypeInput.LtBuyorderday = null;
                _SaveBtypeInput.LtSalertday = null;
                _SaveBtypeInput.LtBuyrtday = null;
                _SaveBtypeInput.LtBuyrtday = null;
                _SaveBtypeInput.LinkManDetails = contactsDtoLists;
                _SaveBtypeInput.Name = Info.Name; // 名称，已经不用修改了

                _SaveBtypeInput.ImportType = 1000;

                // Save performs the insert or update; the rest of the method depends on its Code
                // and Id.
                var output = myAppService.Save(_SaveBtypeInput);
                _dictionary = new Dictionary<string, string>();

                // Only the exact code "SUCCESS" counts as success; any other code returns
                // output.Message and touches neither images nor cache.
                if (output.Code == "SUCCESS")
                {
                    if (mType == 1)
                    {
                        // Reads the new row back to return its TypeId; a null result here throws
                        // into the outer catch.
                        TB_Bas_BType_Entity _s1 = GetBas_BTypeById(output.Id, Info.ZTDBName);

                        _dictionary.Add("BID", output.Id.ToString());
                        _dictionary.Add("BTypeID", _s1.TypeId);

                        _dictionary.Add("CodeStatus", "0");
                        _dictionary.Add("ChangeCode", "");
                        _dictionary.Add("AuditStatus", "0");
                    }
                    else
                    {
                        _dictionary.Add("AuditStatus", "0");
                    }

                    // Runs only after the record is saved and is keyed by output.Id, so an image
                    // failure reaches the outer catch even though the record itself was already
                    // stored.
                    AddImages(Info.ZTDBName, PictureType.Customer, mType, output.Id.ToString(), Info.ImageList);

                    // Refreshes the cache entry with the new Id on add and with the request's BID
                    // on update.
                    TelriDor.Web.Config.BaseInfoCache.BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", mType.Equals(1) ? output.Id.ToString() : Info.BID);

                    return new ExecuteResult(ApiCode.Success, "客户/供货商" + _Name + "成功！", _dictionary);
                }
                else
                {
                    return new ExecuteResult(ApiCode.Error, "客户/供货商" + _Name + "失败," + output.Message, _dictionary);
                }

            }
            catch (Exception ex)
            {

                // Only the message is logged, while the returned text embeds the full exception.
                Logger.Error(ex.Message);

                return new ExecuteResult(ApiCode.Error, "客户/供货商" + _Name + "调用异常，请确认后重试," + ex);
            }
        }

        #region  辅助表 
        /// <summary>
        /// 根据BID来查询供应商单位信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        private TB_Bas_BType_Entity GetBas_BTypeById(int bid, string ZTDBName)
        {
            // Returns null when no row has this BID.
            string sqlClient = @"SELECT typeId,parid,[level],soncount,sonnum,UserCode,FullName,[Name],deleted,IsClient,SaleDiscount,BuyDiscount,PyCode,CID,PriceTrackEnable,EID,
            SalePriceType,BuyPriceType,CanNotModifyPrice,DenominateDID,IsCarrier,WithPic,ARAPExplain,ImportType,IsOutsourcing FROM dbo.Bas_BType WHERE BID =@bid ";

            using (var _Client = Manger.Resolve<TelriDor.DbConnection.IDbContextFactory>().CreateString(ZTDBName))
            {
                return _Client.QueryFirstOrDefault<TB_Bas_BType_Entity>(sqlClient, new
                {
                    bid = bid,
                });
            }
        }

        /// <summary>
        /// 根据bid查询供应商辅助表
        /// </summary>
        /// <param name="bid">供应商对应的Int型id</param>
        /// <returns></returns>
        private TB_Bas_BType_Assist_Entity GetBas_BType_AssistById(int bid, string ZTDBName)
        {

            // Returns null when the BID has no assist row; AddBTypeInfo's update path reads fields
            // from the result without a null check.
            string sqlClient = @"SELECT BID,ArID,TelAndAddress,PostCode,TaxNumber,BankAndAcount,Comment,CreateDate,Tel1,Tel2,Tel3,Fax,WWW,Bank,BankName,Email,ARLimitTime,paymentLTime,cqdays,chkskmonthday,
            skmonthday,chkfkmonthday,fkmonthday,dzdays,dzwarningdays,ckarlimittime,ckpaymentltime,fkcqdays,fkdzdays,fkdzwarningdays,stopdate,ltbuyinsday,ltbuyorderday,ltbuyrtday,
            ltsaleoutsday,ltsaleorderday,ltsalertday,ConsigneeAddress,Consignee,ConsigneeTel,BackLimitDay,BackPercent FROM dbo.Bas_BType_Assist WHERE BID = @bid ";

            using (var _Client = Manger.Resolve<TelriDor.DbConnection.IDbContextFactory>().CreateString(ZTDBName))
            {
                return _Client.QueryFirstOrDefault<TB_Bas_BType_Assist_Entity>(sqlClient, new
                {
                    bid = bid,
                });
            }
        }
        /// <summary>
        ///  根据bid查询供应商账期天数表
        /// </summary>
        /// <param name="bid">供应商对应的Int型id</param>
        /// <returns></returns>
        private TB_Bas_Btype_Credit_Entity GetBas_Btype_CreditById(int bid, string ZTDBName)
        {


            // A BID may have several credit rows, but only the first is returned, with no ORDER
            // BY; null is returned when there are none.
            string SqlBtypeCredit = @"SELECT ID,BID,[SID],Credit FROM dbo.Bas_Btype_Credit b WHERE b.BID=@bid";

            using (var _Client = Manger.Resolve<TelriDor.DbConnection.IDbContextFactory>().CreateString(ZTDBName))
            {
                return _Client.QueryFirstOrDefault<TB_Bas_Btype_Credit_Entity>(SqlBtypeCredit, new
                {
                    bid = bid,
                });
            }
        }


        /// <summary>
        /// 客户/供应商资料变动日志
        /// </summary>
        /// <param name="BaseType"></param>
        /// <param name="DataMode"></param>
        /// <returns></returns>
        private string Bas_BaseInfoLog(string BaseType, string DataMode)
        {
            // Only builds SQL text; the caller must execute it, supplying BaseType, DataMode,
            // LoginID, BillID, BaseID, BaseTypeID, BaseCode, BaseName and Comment.
            string sqlBaseInfolog = "";

            string Bas_CategoryName = "";
            // Any BaseType other than "BType" targets Bas_PType.
            if (BaseType == "BType")
            {
                Bas_CategoryName = "Bas_BType";
            }
            else
            {
                Bas_CategoryName = "Bas_PType";
            }

            // Mode "3" copies UserCode and FullName from the row whose typeId equals @BaseTypeID
            // as the old values. It must therefore run before that row changes, and it inserts
            // nothing if no row matches.
            if (DataMode == "3")
            {
                sqlBaseInfolog = string.Format(@"INSERT INTO dbo.Wlt_Bas_BaseInfoLog
                                            ( BaseType ,DataMode ,LoginID ,BillID ,BaseID ,BaseTypeID ,OldBaseCode ,
                                              OldBaseName ,BaseCode ,BaseName ,CreateTime,Comment
                                            )
                                            SELECT 
                                              @BaseType , -- BaseType - varchar(100)
                                              @DataMode , -- DataMode - int
                                              @LoginID, -- LoginID - int
                                              @BillID , -- BillID - varchar(100)
                                              @BaseID , -- BaseID - bigint
                                              @BaseTypeID , -- BaseTypeID - varchar(100)
                                              UserCode , -- OldBaseCode - varchar(100)
                                              FullName , -- OldBaseName - varchar(200)
                                              @BaseCode , -- BaseCode - varchar(100)
                                              @BaseName , -- BaseName - varchar(200)
                                              CONVERT(VARCHAR(20),GETDATE(),120) , -- CreateTime - varchar(50)
                                              @Comment  -- Comment - varchar(1000)
                                            FROM {0} WHERE typeId=@BaseTypeID;
                                            ", Bas_CategoryName);

            }
            else
            {
                // Other modes insert one row with empty old code and name; this text has no {0},
                // so the table name is not used.
                sqlBaseInfolog = string.Format(@"INSERT INTO dbo.Wlt_Bas_BaseInfoLog
                                            ( BaseType ,DataMode ,LoginID ,BillID ,BaseID ,BaseTypeID ,OldBaseCode ,
                                              OldBaseName ,BaseCode ,BaseName ,CreateTime,Comment
                                            )
                                           VALUES ( 
                                              @BaseType , -- BaseType - varchar(100)
                                              @DataMode , -- DataMode - int
                                              @LoginID, -- LoginID - int
                                              @BillID , -- BillID - varchar(100)
                                              @BaseID , -- BaseID - bigint
                                              @BaseTypeID , -- BaseTypeID - varchar(100)
                                              '' , -- OldBaseCode - varchar(100)
                                              '' , -- OldBaseName - varchar(200)
                                              @BaseCode , -- BaseCode - varchar(100)
                                              @BaseName , -- BaseName - varchar(200)
                                              CONVERT(VARCHAR(20),GETDATE(),120) , -- CreateTime - varchar(50)
                                              @Comment  -- Comment - varchar(1000)
                                             )");
            }


            return sqlBaseInfolog;

        }

        /// <summary>
        /// Stores Base64 images for the record ID and returns the new PicIDs in list order. For
        /// mType 3 it first clears old pictures, parking extra links in a holding table that is
        /// refilled and dropped at the end. Each step opens its own connection, so the steps do not
        /// share one transaction.
        /// </summary>
        public List<string> AddImages(string ZTDBName, PictureType pictureType, int mType, string ID, List<ImageListModel> ImagesList)
        {

            var output = new List<string>();

            var sql = new StringBuilder();

            // The holding table name is a fixed prefix plus GenerateRandomCode(4); the table is
            // created, filled and dropped within this call.
            string Tablename = "Wlt_Bas_PictureTemp" + GenerateRandomCode(4);


            // An empty list skips everything, including removal of old pictures, and returns an
            // empty list.
            if (ImagesList.Count > 0)
            {
                using (var _Client = Manger.Resolve<TelriDor.DbConnection.IDbContextFactory>().CreateString(ZTDBName))
                {

                    // The holding table is created only when no user table with that name exists.
                    sql.AppendLine(" IF NOT EXISTS(SELECT 1 FROM sysobjects WHERE type='U' AND id=object_id('" + Tablename + "')) ");
                    sql.AppendLine(" BEGIN ");
                    sql.AppendLine("     CREATE TABLE [dbo].[" + Tablename + "]([Id] [NVARCHAR](400),[IsDefault] [NVARCHAR](400),[PicId] [NVARCHAR](400),[DataVersion] [TIMESTAMP],typetab VARCHAR(10)); ");
                    sql.AppendLine(" END; ");

                    _Client.Execute(sql.ToString());


                }

                // Only mType 3 replaces the record's existing pictures.
                if (mType == 3)
                {

                    sql.Clear();
                    if (pictureType == PictureType.Goods)
                    {
                        // If any of this goods record's pictures is also linked to another record,
                        // only the links for its first three pictures by _ID are removed, so
                        // shared picture data survives; otherwise the picture rows and image data
                        // go too.
                        sql.AppendLine(" IF EXISTS(SELECT 1 FROM dbo.Bas_PType_Picture bpp WHERE EXISTS(SELECT 1 FROM dbo.Bas_PType_Picture WHERE PID = @Id AND PicID = bpp.PicID) AND bpp.PID <> @Id) ");
                        sql.AppendLine(" BEGIN ");
                        sql.AppendLine("     DELETE FROM dbo.Bas_PType_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_PType_Picture WHERE PID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" END; ");
                        sql.AppendLine(" ELSE ");
                        sql.AppendLine(" BEGIN ");
                        sql.AppendLine(" 	DELETE FROM dbo.Bas_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_PType_Picture WHERE PID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" 	DELETE FROM dbo.Dynamic_PictureWithDB WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_PType_Picture WHERE PID = @Id ORDER BY _ID ASC ); ");
                        // The link rows go last, because the two deletes above find their PicIDs
                        // through them.
                        sql.AppendLine(" 	DELETE FROM dbo.Bas_PType_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_PType_Picture WHERE PID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" END; ");
                        sql.AppendLine(" --将超出三张的图片记录到临时表中 ");
                        // Links beyond the first three are parked with a typetab marker and then
                        // removed, so the new pictures' links are inserted ahead of them.
                        sql.AppendLine(" INSERT INTO dbo." + Tablename + "(Id,IsDefault,PicId,typetab) SELECT PID,IsDefault,PicID,'bas_ptype' FROM dbo.Bas_PType_Picture WHERE PID = @Id ORDER BY _ID ASC; ");
                        sql.AppendLine(" --记录数据到临时表后，删除管家婆的图片信息 ");
                        sql.AppendLine(" DELETE FROM dbo.Bas_PType_Picture WHERE PID = @Id; ");
                    }
                    else
                    {

                        // Same rule for customer/supplier pictures: shared pictures lose only
                        // their links for the first three by _ID, and unshared ones also lose
                        // picture rows and image data.
                        sql.AppendLine(" IF EXISTS(SELECT 1 FROM dbo.Bas_BType_Picture bpp WHERE EXISTS(SELECT 1 FROM dbo.Bas_BType_Picture WHERE BID = @Id AND PicID = bpp.PicID) AND bpp.BID <> @Id) ");
                        sql.AppendLine(" BEGIN ");
                        sql.AppendLine("     DELETE FROM dbo.Bas_BType_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_BType_Picture WHERE BID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" END; ");
                        sql.AppendLine(" ELSE ");
                        sql.AppendLine(" BEGIN ");
                        sql.AppendLine(" 	DELETE FROM dbo.Bas_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_BType_Picture WHERE BID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" 	DELETE FROM dbo.Dynamic_PictureWithDB WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_BType_Picture WHERE BID = @Id ORDER BY _ID ASC ); ");
                        // Deleted last for the same reason: the deletes above select PicIDs from
                        // this table.
                        sql.AppendLine(" 	DELETE FROM dbo.Bas_BType_Picture WHERE PicID IN (SELECT TOP 3 PicID FROM dbo.Bas_BType_Picture WHERE BID = @Id ORDER BY _ID ASC ); ");
                        sql.AppendLine(" END; ");
                        sql.AppendLine(" --将超出三张的图片记录到临时表中 ");
                        // Extra links are parked under typetab 'bas_btype' and removed, to be
                        // re-added after the new pictures.
                        sql.AppendLine(" INSERT INTO dbo." + Tablename + "(Id,IsDefault,PicId,typetab) SELECT BID,IsDefault,PicID,'bas_btype' FROM dbo.Bas_BType_Picture WHERE BID = @Id ORDER BY _ID ASC; ");
                        sql.AppendLine(" --记录数据到临时表后，删除管家婆的图片信息 ");
                        sql.AppendLine(" DELETE FROM dbo.Bas_BType_Picture WHERE BID = @Id; ");
                    }

                    using (var _Client = Manger.Resolve<TelriDor.DbConnection.IDbContextFactory>().CreateString(ZTDBName))
                    {
                        _Client.Execute(sql.ToString(), new { Id = ID });
                    }
                }

                using (var _Client = Manger.Resolve<TelriDor.DbConnection.IDbContextFactory>().CreateString(ZTDBName))
                {
                    byte[] _ImageBody = null;

                    string TableId = "1";
                    string dbname = "Dynamic_PictureWithDB";


                    // The Bas_PictureTable row with the highest TableId names the table that
                    // receives image bytes; with no rows, TableId "1" and Dynamic_PictureWithDB
                    // are used.
                    IHashObject _Hash = _Client.SelectFirstRow("SELECT TOP 1 TableId,TableName FROM Bas_PictureTable ORDER BY TableId DESC");
                    if (_Hash != null)
                    {
                        TableId = _Hash.GetValue<string>("TableId");
                        dbname = _Hash.GetValue<string>("TableName");
                    }

                    foreach (ImageListModel list in ImagesList)
                    {
                        // PicData must be valid Base64, or Convert throws FormatException.
                        _ImageBody = Convert.FromBase64String(list.PicData);

                        //使用内存流写入二进制数组；
                        System.IO.MemoryStream ms = new System.IO.MemoryStream(_ImageBody);
                        // Reading the stream back yields the same bytes that were just decoded.
                        _ImageBody = new System.IO.BinaryReader(ms).ReadBytes((int)ms.Length);

                        // Length is the Base64 text length, so 3000 image bytes are recorded as
                        // 4000. PID and BID both carry ID so that either link insert binds.
                        var _IMG = new
                        {
                            IsDefault = list.IsDefault,
                            Name = list.PicName,
                            FileName = string.Format("{0}_{1}.jpeg", pictureType.Equals(PictureType.Goods) ? "PType" : "BType", Guid.NewGuid()),
                            FilePath = "",
                            ImgType = "jpeg",
                            Length = list.PicData.Length,
                            FolderID = (int)pictureType,
                            Image = _ImageBody,
                            TableId = TableId,
                            PID = ID,
                            BID = ID
                        };

                        sql.Clear();

                        // The batch runs as one statement, so these variables are shared by all of
                        // its inserts.
                        sql.AppendLine(" DECLARE @PicID INT; ");
                        sql.AppendLine(" DECLARE @UpdateTime DATETIME = CONVERT(VARCHAR(20),GETDATE(),120); ");
                        sql.AppendLine("  ");
                        sql.AppendLine(" INSERT INTO dbo.Bas_Picture([Name],[FileName],FilePath,ImgType,[Length],FolderID,UpTime,Comment,StorageType,TableID,UpBasID) VALUES  ( " +
                                    "@Name ," +
                                    "@FileName ," +
                                    "@FilePath ," +
                                    "@ImgType ," +
                                    "@Length," +
                                    "@FolderID ," +
                                    "@UpdateTime," +
                                    "N'',0 ," +
                                    "@TableId,0); ");
                        // SCOPE_IDENTITY returns the identity of the Bas_Picture row inserted just
                        // above in this batch, and that value links the image bytes and the
                        // record.
                        sql.AppendLine(" SET @PicID=SCOPE_IDENTITY(); ");
                        sql.AppendLine("  ");
                        // The image table name is concatenated from the Bas_PictureTable lookup.
                        sql.AppendLine(" INSERT INTO dbo." + dbname + " (PicID,Pic,TableID,UpTime) VALUES ( @PicID,@Image,1,@UpdateTime); ");
                        sql.AppendLine("  ");

                        if (pictureType.Equals(PictureType.Goods))
                        {
                            sql.AppendLine(" INSERT INTO dbo.Bas_PType_Picture (PID,IsDefault,PicID) VALUES ( @PID,@IsDefault,@PicID); ");
                        }
                        else
                        {
                            sql.AppendLine(" INSERT INTO dbo.Bas_BType_Picture (BID,IsDefault,PicID) VALUES ( @BID,@IsDefault,@PicID); ");
                        }

                        sql.AppendLine(" SELECT @PicID AS PicID; ");

                        // Returns @PicID from the final SELECT.
                        int PicId = _Client.QueryFirstOrDefault<int>(sql.ToString(), _IMG);

                        output.Add(PicId.ToString());
                    }
                }

                // Restores parked links after the new pictures. For example, a record with five
                // pictures p1 to p5 and two new images n1 and n2 loses p1 to p3, parks p4 and p5,
                // inserts n1 and n2, and then re-links p4 and p5, giving the order n1, n2, p4, p5.
                sql.Clear();
                if (pictureType.Equals(PictureType.Goods))
                {
                    if (mType == 3)
                    {
                        sql.AppendLine(" INSERT INTO dbo.Bas_PType_Picture( PID, IsDefault, PicID ) ");
                        sql.AppendLine(" SELECT id,IsDefault,PicID FROM dbo." + Tablename + " WHERE typetab='bas_ptype'; ");
                    }
                }
                else
                {
                    if (mType == 3)
                    {
                        sql.AppendLine(" INSERT INTO dbo.Bas_BType_Picture(BID, IsDefault, PicID ) ");
                        sql.AppendLine(" SELECT id,IsDefault,PicID FROM dbo." + Tablename + " WHERE typetab='bas_btype'; ");
                    }
                }

                // The holding table is dropped for every mType, including when it was never
                // filled.
                sql.AppendLine(" IF EXISTS(SELECT 1 FROM sysobjects WHERE type='U' AND id=object_id('" + Tablename + "')) ");
                sql.AppendLine(" BEGIN ");
                sql.AppendLine(" DROP TABLE dbo." + Tablename + "; ");
                sql.AppendLine(" END; ");

                using (var _Client = Manger.Resolve<TelriDor.DbConnection.IDbContextFactory>().CreateString(ZTDBName))
                {
                    _Client.Execute(sql.ToString());
                }


            }
            // Empty when ImagesList is empty; otherwise it holds one PicID per image, in input
            // order.
            return output;
        }



        #endregion
    }
}
