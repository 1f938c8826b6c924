/*
 * A page that turns its parameters into context flags for a sort-condition dialog and builds a
 * radio list from two parallel comma-separated strings. Each optional setting arrives as a string.
 * An empty value hides or unchecks the option, and so does the literal "null" for the red-word
 * settings. For the value settings, "0" means false and any other value means true.
 */
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.ReportModules.Common.ShowSortCondition
{
    public class ShowSortCondition : Page<ShowSortConditionPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["title"] = "商品";
            string dataValues = pageParams.Values;
            string dataTexts = pageParams.Texts;
            string sortType = pageParams.SortType;
            // An empty SortType hides the sort-type option and leaves its text empty.
            if(string.IsNullOrEmpty(sortType) == true){
                this.Context["showsorttype"] = false;
                this.Context["sorttype"] = "";
            }
            else
            {
                this.Context["showsorttype"] = true;
                this.Context["sorttype"] = sortType;
            }
            string sortValue = pageParams.SortValue;
            if (string.IsNullOrEmpty(sortValue) == true)
            {
                this.Context["sortvalue"] = false;
            }
            else
            {
                // SortValue is false for an empty string or "0"; "1" or "x" gives true.
                if (sortValue == "0")
                {
                    this.Context["sortvalue"] = false;
                }
                else
                {
                    this.Context["sortvalue"] = true;
                }
                   
            }
            string showredword = pageParams.ShowRedWord;
            // The red-word option is shown with its text unless the text is empty or the literal
            // string "null".
            if ((string.IsNullOrEmpty(showredword) == true) ||(showredword == "null"))
            {
                this.Context["showredbill"] = false;
                this.Context["showredword"] = "";
            }
            else
            {
                this.Context["showredbill"] = true;
                this.Context["showredword"] = showredword;
            }
            string showredwordvalue = pageParams.ShowRedWordValue;
            if ((string.IsNullOrEmpty(showredwordvalue) == true) ||(showredwordvalue == "null"))
            {
                this.Context["showredwordvalue"] = false;
            }
            else
            {
                if (showredwordvalue == "0")
                {
                    this.Context["showredwordvalue"] = false;
                }
                else
                {
                    this.Context["showredwordvalue"] = true;
                }

            }
            IHashObjectList commonRadios = GetRadioDataSource(dataValues, dataTexts);
            this.Context["commonRadios"] = commonRadios;
        }

        /// <summary>
        /// Pairs values and texts by position, so "1,2" with "A,B" yields the items {1,A} and
        /// {2,B}. A null Values or Texts throws on Split.
        /// </summary>
        private IHashObjectList GetRadioDataSource(string dataValues, string dataTexts)
        {
            var dataValuesArray = dataValues.Split(',');
            var dataTextsArray = dataTexts.Split(',');
            // A count mismatch throws; for example, "1,2,3" against "A,B" reports V=3;T=2.
            if (dataValuesArray.Length != dataTextsArray.Length)
                throw new Exception("输入参数错误！V=" + dataValuesArray.Length + ";T=" + dataTextsArray.Length);
            IHashObjectList result = new HashObjectList();
            for (int i = 0; i < dataValuesArray.Length; i++)
            {
                IHashObject item = new HashObject();
                item["datafields"] = dataValuesArray[i];
                item["datatexts"] = dataTextsArray[i];
                result.Add(item);
            }
            return result;
        }
    }
}
