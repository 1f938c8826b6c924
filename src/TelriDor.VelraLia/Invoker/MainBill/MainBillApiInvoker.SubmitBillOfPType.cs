/*
 * Saves commodity bills such as purchases, sales, returns, stock gains and losses, transfers,
 * price adjustments, orders and stock checks, under lockObject. The request is deserialized and
 * login info is set first; then the method fills in bill type, source type and bill code, checks
 * units, applies third-party payment fields, decides on draft mode and reads three user config
 * values before a per-type handler fills _BillResultOutput. A virtual-stock confirmation result
 * stops there and returns a structured control item, so the client can resubmit with that control
 * forced. Otherwise success writes submit and operate logs, replaces image attachments and sends a
 * notification, and validation errors are appended to the message.
 */
using System;
using System.Linq;
using TelriDor.Web;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Output.MainBill;
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.DealMessage;
using TelriDor.Web.Core;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.VelraLia.Invoker.MainBill.Domain;
using TelriDor.DbConnection;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// 传统版调用销售单据退货单保存
        /// </summary>
        /// <returns></returns>
        public ExecuteResult SubmitBillOfPType()
        {
            // The whole save runs under lockObject, so it never overlaps with SubmitBillPass or
            // any other code locking the same object.
            lock (lockObject)
            {
                try
                {
                    //参数赋值
                    SubmitBillReqData model = JsonConvert.DeserializeObject<SubmitBillReqData>(Param.ToString());
                    // This response object is filled on every path, including the virtual-stock
                    // early return.
                    var _SaveBillOutput = new SubmitBillResData();
                    //更新用户信息缓存
                    SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo
                    {
                        CompanyID = long.Parse(model.CompanyID),
                        UserID = int.Parse(model.LoginID),
                        AccountID = int.Parse(GetAccountID(model.ZTCode)),
                        AccountCode = model.ZTCode,
                        DataBase = model.ZTDBName.Trim(),
                        ConnectionString = ConnectionUtils.GetConnectionString(model.ZTDBName),
                        IsLoginOpManage = false,
                    });
                    // The integer bill type drives the handler switch, the bill code request and
                    // the logs.
                    model.BillType = (int)model.BillHeadData.BillType;
                    // An empty or whitespace SourceBillType maps to BillTypeToId.NULL; otherwise
                    // it is parsed as a BillTypeToId name or number, and an unknown name throws
                    // and lands in the catch below.
                    model.SourceBillType = (int)(model.BillHeadData.SourceBillType.IsNullOrWhiteSpace()
                        ? BillTypeToId.NULL
                        : (BillTypeToId)Enum.Parse(typeof(BillTypeToId), model.BillHeadData.SourceBillType)
                        );
                    var data = new GetBillCodeReqData()
                    {
                        BillDate = model.BillHeadData.BillDate,
                        BillTypeID = model.BillType.ToString(),
                        BillType = model.BillHeadData.BillType.ToString(),
                        SID = model.BillHeadData.SID,
                        ZTDBName = model.ZTDBName
                    };
                    // An edit ("1") keeps the client's code; other values get a new one generated
                    // from date, type and SID.
                    model.BillHeadData.BillCode = model.BillHeadData.IfEditBill == "1" ? model.BillHeadData.BillCode : GetBillCode(data);
                    // The code stays Error unless the handler reports Success state with Success
                    // type.
                    var code = ApiCode.Error;

                    #region 基础数据验证
                    //基础数据验证
                    if (!IsPtypeUnit(model))
                    {
                        // A unit check failure returns before any handler runs, so no bill, log or
                        // message is produced.
                        return new ExecuteResult(ApiCode.Error, "单据提交失败,商品单位不存在");
                    }
                    #endregion

                    //商家数据根据是否启用第3方支付获取
                    if (Isusedthirdpartypay(model.ZTDBName))
                    {
                        // With third-party payment enabled, the Deal* trading unit replaces BID,
                        // BTypeName and BTypeCode; an empty DealBID becomes "0".
                        model.BillHeadData.BID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? "0" : model.BillHeadData.DealBID;
                        model.BillHeadData.BTypeName = model.BillHeadData.DealBTypeName;
                        model.BillHeadData.BTypeCode = model.BillHeadData.DealBTypeCode;
                    }
                    // Status "2" turns off draft mode, except for bill types equal to BuyOrder or
                    // SaleOrder, which are always saved as drafts.
                    if (model.SubmitBillStatus == "2" && !new Enum[] { BillTypeToId.BuyOrder, BillTypeToId.SaleOrder }.Contains(model.BillHeadData.BillType))
                    {
                        model.Draft = false;
                    }
                    else
                    {
                        // Covers every status other than "2", null included, as well as the two
                        // order types.
                        model.Draft = true;
                    }
                    //默认价格类型为 不变动原价
                    if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
                    {
                        // An empty PriceType defaults to "Nothing", meaning the original price is
                        // left unchanged.
                        model.BillHeadData.PriceType = "Nothing";
                    }

                    //单据保存草稿
                    string DraftPostingJson = GetSys_UserConfigDataByName(model.ZTDBName, "DraftPosting");
                    //库存负数判断 0简单 1精确库存为负库存判断用Sys_UserConfig里的virtualinventoryjudgment
                    string negativeInventoryJudgment = GetSys_UserConfigDataByName(model.ZTDBName, "virtualinventoryjudgment");
                    //虚拟库存管控方式 1信息提示 2严格管控
                    string VirtualStockModeJson = GetSys_UserConfigDataByName(model.ZTDBName, "VirtualStockMode");

                    //提交控制项验证
                    bool IsVirtualInventoryNegativeControl = false;
                    // ForcedToSubmitBill lists the control items the client chose to override on
                    // resubmission.
                    if (model.ForcedToSubmitBill.Count > 0)
                    {
                        for (var i = 0; i < model.ForcedToSubmitBill.Count; i++)
                        {
                            switch (model.ForcedToSubmitBill[i])
                            {
                                // Only the virtual inventory control changes behaviour; it later
                                // sets SkipVirtualStock.
                                case ControlItemEnum.VirtualInventoryNegativeControl:
                                    IsVirtualInventoryNegativeControl = true;
                                    break;
                                // This item is recognised but has no effect here.
                                case ControlItemEnum.InventoryNegativeCheck:
                                    break;
                            }
                        }
                    }

                    // The raw VirtualStockMode config value is passed on to the handlers.
                    model.VirtualStockMode = VirtualStockModeJson;
                    // SkipVirtualStock becomes true only when the client forced the virtual
                    // inventory control, so a resubmission after the confirmation response can go
                    // through.
                    model.SkipVirtualStock = false;
                    if (IsVirtualInventoryNegativeControl)
                    {
                        model.SkipVirtualStock = true;
                    }

                    // Thirteen commodity bill types are sent to their handlers; each writes its
                    // outcome to _BillResultOutput, which the code below reads.
                    switch (model.BillType)
                    {
                        //采购退货单
                        case (int)BillTypeToId.BuyBack:
                            _BillResultOutput = BuyBackBill(model);
                            break;
                        //盘亏单
                        case (int)BillTypeToId.LoseBill:
                            _BillResultOutput = LoseBill(model);
                            break;
                        //销售单
                        case (int)BillTypeToId.Sale:
                            _BillResultOutput = SaleBill(model);
                            break;
                        //盘盈单
                        case (int)BillTypeToId.OverFlowBill:
                            _BillResultOutput = OverFlowBill(model);
                            break;
                        //商品配送单
                        case (int)BillTypeToId.SameMove:
                            _BillResultOutput = AllotBill(model);
                            break;
                        //调价单
                        case (int)BillTypeToId.DistinctMove:
                            _BillResultOutput = AllotPriceBill(model);
                            break;
                        //采购单
                        case (int)BillTypeToId.Buy:
                            _BillResultOutput = BuyBill(model);
                            break;
                        //销售退货单
                        case (int)BillTypeToId.SaleBack:
                            _BillResultOutput = SaleBackBill(model);
                            break;
                        //其它入库单
                        case (int)BillTypeToId.OtherInBill:
                            _BillResultOutput = OtherInBill(model);
                            break;
                        //其它出库单
                        case (int)BillTypeToId.OtherOutBill:
                            _BillResultOutput = OtherOutBill(model);
                            break;
                        //销售订单
                        case (int)BillTypeToId.SaleOrder:
                            _BillResultOutput = SaleOrderBill(model);
                            break;
                        //采购订单
                        case (int)BillTypeToId.BuyOrder:
                            _BillResultOutput = BuyOrderBill(model);
                            break;
                        //库存盘点单
                        case (int)BillTypeToId.StockCheck:
                            _BillResultOutput = StockCheckBill(model);
                            break;
                    }
                    // This default message is kept only if Result is null.
                    string MesgType = "单据保存调用失败！";
                    //返回结果集
                    if (_BillResultOutput.Result != null)
                    {
                        var controlItem = new SubmitCheckControlItem();
                        var BillNumberId = "";
                        // This result type means virtual stock would go short. MetaData is
                        // round-tripped through JSON into LorravikPTypeList rows that describe the
                        // affected items.
                        if (_BillResultOutput.Result.Type == MsgType.WithVirtualStockConfirm)
                        {
                            var list = JsonConvert.DeserializeObject<List<LorravikPTypeList>>(
                                    JsonConvert.SerializeObject(_BillResultOutput.Result.MetaData));

                            // The control item is named after VirtualInventoryNegativeControl, the
                            // value the client sends back in ForcedToSubmitBill to skip the check.
                            controlItem.ControlItem =
                            Enum.GetName(typeof(ControlItemEnum),
                           ControlItemEnum.VirtualInventoryNegativeControl);
                            // VirtualStockMode "1" gives a warning-only control; any other value,
                            // empty included, gives strict control.
                            controlItem.ControlWay = VirtualStockModeJson == "1"
                                ? Enum.GetName(typeof(ControlWay),
                                    ControlWay.CheckMsgWarn)
                                : Enum.GetName(typeof(ControlWay),
                                    ControlWay.CheckStrictControl);

                            // A DraftPosting config containing "0,1" allows every submit type;
                            // otherwise only a draft save is offered.
                            controlItem.ControlBillSubmitType = DraftPostingJson.Contains("0,1")
                            ? Enum.GetName(typeof(ControlBillSubmitType), ControlBillSubmitType.All)
                            : Enum.GetName(typeof(ControlBillSubmitType), ControlBillSubmitType.Draft);

                            // The client is told to show the item list as message data.
                            controlItem.CheckShowDataType = "MsgData";
                            controlItem.MsgDataList = new List<string>();

                            List<PTypeList> _list = new List<PTypeList>();
                            // Each metadata row maps to a PTypeList entry; numeric IDs become
                            // strings, billqty becomes BaseQty and vqty becomes StockQty.
                            if (list.Count > 0)
                            {
                                PTypeList item = null;
                                for (int i = 0; i < list.Count; i++)
                                {
                                    item = new PTypeList();
                                    item.KID = list[i].kid.ToString();
                                    item.KTypeCode = list[i].kusercode;
                                    item.KTypeName = list[i].kfullname;
                                    item.PID = list[i].pid.ToString();
                                    item.PTypeCode = list[i].pusercode;
                                    item.PTypeName = list[i].pfullname;
                                    item.CargoID = list[i].cargoid.ToString();
                                    item.CargoName = list[i].cargofullname;
                                    item.GoodsNumber = list[i].goodsnumber;
                                    item.ProduceDate = list[i].producedate;
                                    item.ValidDate = list[i].validdate;
                                    item.ItemID = list[i].itemid.ToString();
                                    item.ItemName = list[i].itemname;
                                    item.BaseQty = list[i].billqty.ToString();
                                    item.StockQty = list[i].vqty.ToString();
                                    _list.Add(item);
                                }
                            }
                            // The raw virtualinventoryjudgment config value goes back with the
                            // item list so the client knows which stock judgment was applied.
                            controlItem.InventoryControlData = new InventoryControlData()
                            {
                                VirtualInventoryJudgment = negativeInventoryJudgment,
                                PTypeList = _list,

                            };
                            //赋值
                            _SaveBillOutput.AppBillID = "";//wlt单据编号
                            // No bill was saved, so the number, code, posting and audit fields are
                            // all blank or "0".
                            _SaveBillOutput.BillNumberID = "";//单据内码
                            _SaveBillOutput.BillCode = "";//单据编码
                            _SaveBillOutput.AccountStatus = "0";//是否记账0否1是2记账失败
                            _SaveBillOutput.AuditStatus = "0";//是否审核0否1是                                                                     
                            _SaveBillOutput.SubmitCheckControlItem = controlItem;
                            // Returns Error with the control item and skips logs, images and
                            // notification; resubmitting with the control forced sets
                            // SkipVirtualStock.
                            var Vresult = new ExecuteResult(ApiCode.Error, "虚拟库存不足", _SaveBillOutput);
                            return Vresult;
                        }

                        //发送单据提交消息
                        var message = new MessageParams
                        {
                            MessageType = 1,
                            Sender = int.Parse(model.LoginID),
                            SendTime = DateTime.Now,
                            BillType = model.BillType,
                            Recipients = model.LoginID,
                            Message = ""
                        };
                        // Unlike the money bill path, AppBillID always stays empty here and the
                        // client's ID goes only into the submit log comment.
                        _SaveBillOutput.AppBillID = "";//wlt单据编号
                        _SaveBillOutput.AccountStatus = "0";//是否记账0否1是2记账失败
                        // Success here needs Type Success, while the money bill path checks for
                        // Info.
                        if (_BillResultOutput.Result.State == BillHandleState.Success && _BillResultOutput.Result.Type == MsgType.Success)
                        {
                            code = ApiCode.Success;
                            MesgType = _BillResultOutput.Result.Message;
                            // A successful save with status "2" reports posted ("1"); failure with
                            // status "2" reports "2" below.
                            if (model.SubmitBillStatus == "2")
                            {
                                _SaveBillOutput.AccountStatus = "1";
                            }
                            // Audit status is set only when the message contains that phrase.
                            if (_BillResultOutput.Result.Message.Contains("单据已经提交审核"))
                            {
                                _SaveBillOutput.AuditStatus = "1";
                            }
                            //单据编号
                            _SaveBillOutput.BillCode = _BillResultOutput.Result.Message.Replace("编号为：", "").Replace("的单据保存成功！", "");
                            // The internal bill number links the logs, the attachments and the
                            // notification.
                            _SaveBillOutput.BillNumberID = _BillResultOutput.Result.BillNumberid.ToString();//单据内码
                            //保存提交日志
                            BillSubmitLogEntity add = new BillSubmitLogEntity
                            {
                                LoginID = int.Parse(model.LoginID),
                                AppBillID = _SaveBillOutput.BillNumberID,
                                BillType = model.BillType.ToString(),
                                BillCode = _SaveBillOutput.BillCode,
                                BillDate = model.BillHeadData.BillDate,
                                SubmitBillStatus = int.Parse(model.SubmitBillStatus),
                                CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                Comment = "wlt单据编号：" + model.BillHeadData.AppBillID,
                            };
                            // This submit log stores the internal BillNumberID as AppBillID and
                            // the client's AppBillID in Comment, the reverse of the money bill
                            // log.
                            SaveBillSubmitLog(add, model.ZTDBName);

                            //保存单据保存操作日志
                            var logadd = new SaveOperateLogEntity
                            {
                                OperateType = model.BillHeadData.IfEditBill == "1" ? "3" : "0",
                                OperateEID = model.LoginID,
                                BillnumberID = _SaveBillOutput.BillNumberID,
                                BillType = (int)Enum.Parse(typeof(BillTypeToId), model.BillType.ToString()),
                                BillCode = _SaveBillOutput.BillCode,
                                BillDate = model.BillHeadData.BillDate,
                                Draft = model.SubmitBillStatus == "1" ? "1" : "0",
                                RedWord = "0",
                                BID = model.BillHeadData.BID,
                                DealBID = model.BillHeadData.DealBID,
                                EID = model.BillHeadData.EID,
                                DID = model.BillHeadData.DID,
                                NTotalMoney = model.BillHeadData.BillTaxTotal,
                            };
                            // OperateType is "3" for edits and "0" otherwise, and Draft is "1"
                            // only for status "1"; Enum.Parse of the numeric string keeps the same
                            // integer bill type.
                            SaveOperateLog(logadd, model.ZTDBName);
                        }
                        else
                        {
                            // A failed save with status "2" reports posting failure "2"; other
                            // statuses keep "0".
                            if (model.SubmitBillStatus == "2")
                            {
                                _SaveBillOutput.AccountStatus = "2";
                            }


                            // The handler's message replaces the default failure text.
                            MesgType = _BillResultOutput.Result.Message;
                        }
                        // Images are handled only after a successful save with a non-empty image
                        // list.
                        if (code == ApiCode.Success && model.BillImageDataList != null && model.BillImageDataList.Count > 0)
                        {
                            // One GUID groups every image uploaded in this submission.
                            string billGuid = Guid.NewGuid().ToString("N");
                            BillNumberId = _BillResultOutput.Result.BillNumberid.ToString();
                            // With no format arguments, string.Format returns the SQL unchanged;
                            // the statement removes only image attachments of this bill.
                            var Sql = string.Format(@" 
                                        IF(EXISTS(SELECT 1 FROM Bill_AttachFiles WHERE BillNumberId=@BillNumberId))
                                        BEGIN
		                                    DELETE FROM Bill_AttachFiles WHERE  BillNumberId=@BillNumberId AND FileType like 'image%'
                                        END");
                            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                            {
                                // Deleting first makes a resubmission replace the bill's images
                                // rather than add to them.
                                db.Execute(Sql, new { BillNumberId = BillNumberId });
                            }

                            model.BillImageDataList.ForEach(x =>
                            {
                                var imageType = x.ImageType == "1" ? "Signature_" : "";
                                // Example: trading unit "A", 3 images, row 2 and ImageType "1"
                                // give "Signature_A_3_2.jpg".
                                string fileName = string.Format("{0}{1}_{2}_{3}.jpg", imageType, model.BillHeadData.BTypeName, model.BillImageDataList.Count, x.RowNum);
                                // Each image is stored as image/jpeg from its base64 payload, with
                                // the current time and the row comment.
                                UpLoadBillFile(model.ZTDBName, model.LoginID, BillNumberId, model.BillType.ToString(), billGuid, fileName, "image/jpeg", DateTime.Now, x.ImageBase64, "0", x.Comment);
                            });
                        }


                        // The notification goes from the submitter to the submitter, names the
                        // bill code and carries the internal bill number.
                        if (code == ApiCode.Success)
                        {
                            //消息内容
                            message.Message = "【物联通S3】提交单据：" + _SaveBillOutput.BillCode + "，请查收";
                            //关联的消息收信人
                            message.BillNumberID = _BillResultOutput.Result.BillNumberid;
                            //处理消息业务
                            new MessageInfo().SendMessage(message);
                        }
                    }

                    //返回错误的验证提示
                    if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                    {
                        // Each error is appended after the current message, followed by CRLF, even
                        // after a success.
                        foreach (ValidationError error in _BillResultOutput.Errors)
                        {
                            MesgType += error.ErrorMessage + "\r\n";
                        }
                    }
                    // The response object goes back on failure too, with AccountStatus and any
                    // filled fields.
                    var result = new ExecuteResult(code, MesgType, _SaveBillOutput);
                    return result;
                }
                catch (Exception ex)
                {
                    // Logger.Error returns an ID, which is added to the caller's message when it
                    // is not empty so the log entry can be found.
                    string errorId = Logger.Error("wlt接口：SubmitBillOfPType ,错误内容:" + ex.ToString());
                    return new ExecuteResult(ApiCode.Error, "单据保存失败！" + ((!string.IsNullOrEmpty(errorId) ? "异常ID:" + errorId : string.Empty)));
                }

            }
        }
    }
}
