namespace TelriDor
{
    /// <summary>
    /// TelriDor 製品バージョン情報です。
    /// </summary>
    public class ProductVersion : IProductVersion
    {
        /// <summary>
        /// ProductID and ReleaseTime are fixed when the object is built, while MadeNo and the
        /// version text are read from TelriDorConditional on every call.
        /// </summary>
        public ProductVersion()
        {
            ProductID = TelriDorConditional.ProductID;
            ReleaseTime = "2020.06.28";
        }

        /// <summary>
        /// Made識別番号を取得します。
        /// </summary>
        public string MadeNo
        {
            get
            {
                // Read on every access instead of being stored, so it always reflects the current
                // TelriDorConditional value.
                return TelriDorConditional.MadeNo;
            }
        }

        public int ProductID
        {
            get;
            private set;
        }

        /// <summary>
        /// 製品リリース時間を取得します。
        /// </summary>
        public string ReleaseTime
        {
            get;
            private set;
        }

        /// <summary>
        /// バージョンタグとバージョンテキストを取得します。
        /// </summary>
        public VersionTagText VersionText()
        {
            // The tag and its helper text are fetched separately and combined into a new
            // VersionTagText on each call.
            var versionTagHelper = TelriDorConditional.getProductVersionTagText();

            return new VersionTagText(TelriDorConditional.VersionTag, versionTagHelper);
        }
    }
}
