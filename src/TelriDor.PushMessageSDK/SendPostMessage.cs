/*
 * Entry points that tie payload building to sending. The QQD methods build JSON with a fresh
 * BasInfoService and post it with a fresh QQDMessage, so each call gets a new timestamp. The
 * result is true only when the remote reply has code 0. AuditMeassage serializes the audit model
 * and posts it through RequestWltMessage.
 */
using TelriDor.PushMessageSDK.QQD;
using TelriDor.PushMessageSDK.WLT;

namespace TelriDor.PushMessageSDK
{
    public class SendPostMessage
    {
        #region 发送企订单
        /// <param name="Id">主键ID</param>
        /// <param name="baseinfotype">类型</param>
        /// <param name="operationType">操作类型</param>
        /// <param name="billType">单据类型</param>
        /// <param name="omstype">是否是云</param>
        /// <param name="isErp">前端还是hs后台要进行推送</param>
        public bool QQDSendMessage(int Id, string baseinfotype, string operationType, int billType = 0, int omstype = 0, int isErp = 0)
        {
            //组装数据格式
            string data = new BasInfoService().GetBasData(Id, baseinfotype, operationType, billType, omstype, isErp);
            //推送data数据到企云定
            return new QQDMessage().Invoker(data);
        }
        /// <summary>
        /// 批量操作
        /// </summary>
        public bool QQDBacthSendMessage(DataResultModel data)
        {
            //组装数据格式
            string d = new BasInfoService().GetBasData(data);
            //推送data数据到企云定
            return new QQDMessage().Invoker(d);
        }
        #endregion

        #region 发送万里通
        /// <summary>
        /// The reply or error text returned by RequestWltMessage.Request is discarded, so the
        /// caller cannot tell whether the post succeeded.
        /// </summary>
        public void AuditMeassage(string Url,AuditMessageModel message)
        {
            // The whole model is serialized to JSON, including the untyped Data object and a null
            // RecipientIDS list if one is set.
            string postdata = Newtonsoft.Json.JsonConvert.SerializeObject(message);
            RequestWltMessage.Request(Url, postdata);
        }
        #endregion
    }
}
