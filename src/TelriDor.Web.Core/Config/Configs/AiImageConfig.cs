/*
 * Serializable settings with three recognition endpoint URLs for tables, handwriting and voice,
 * each preset to a default, plus a debug flag that is false unless set.
 */
using System;
using System.ComponentModel;

namespace TelriDor.Web.Core.Config.Configs
{
    /// <summary>
    /// ai识别图片配置
    /// </summary>
    [Serializable]
    public class AiImageConfig
    {
        /// <summary>
        /// Initializer values hold only until something assigns the property after construction.
        /// </summary>
        [Description("表格识别")]
        public string UrlTalbe { get; set; }=
            "http://ocr.recognition.example/vanGoOCR/recognizeTable";

        [Description("手写体识别")]
        public string UrlHand { get; set; } =
            "http://ocr.recognition.example/vanGoOCR/recognizeAsBill";

        [Description("语音识别")]
        public string UrlVoice { get; set; } =
            "http://voice.recognition.example/vanGoVoice/voiceBilling";
        
        [Description("是否是调试模式")]
        public bool IsDebugMode { get; set; }
    }
}
