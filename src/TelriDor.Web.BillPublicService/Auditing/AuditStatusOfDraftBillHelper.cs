/*
 * Builds lists of hash objects, each holding id, text and an enable flag set to true, from the
 * descriptions attached to the fields of the AuditStatusOfDraftBill and AuditStatusOfNoAudit
 * enums. Both methods read the descriptions the same way, and only BindAuditStatus can narrow the
 * result to one entry.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing
{
    public class AuditStatusOfDraftBillHelper
    {
        public static IHashObjectList BindAuditStatus(bool isini)
        {
            EnumDescriptionAttribute[] mEnumTexts = EnumDescriptionAttribute.GetFieldTexts(typeof(AuditStatusOfDraftBill));

            HashObjectList list = new HashObjectList();
            // An enum with no described fields yields an empty list, even when isini asks for the
            // single initial entry.
            if (mEnumTexts.Length == 0)
            {
                return list;
            }
            // With isini set, the list holds just one entry: id 0 with the OriginalDraft
            // description, instead of every status.
            if (isini)
            {
                HashObject first = new HashObject();
                first["id"] = 0;
                first["text"] = EnumDescriptionAttribute.GetFieldExplain(AuditStatusOfDraftBill.OriginalDraft); //在稿
                first["enable"] = true;
                list.Add(first);
                return list;
            }
            else
            {
                // Entries keep the order GetFieldTexts returns, using each field's value as id and
                // its explanation as text.
                foreach (var item in mEnumTexts)
                {
                    HashObject hash = new HashObject();
                    hash["id"] = item.EnumValue;
                    hash["text"] = item.EnumExplain;
                    hash["enable"] = true;
                    list.Add(hash);
                }
                return list;
            }
        }

        /// <summary>
        /// 绑定无需审核单据的审核状态
        /// </summary>
        public static IHashObjectList BindAuditStatusNoAudit()
        {
            EnumDescriptionAttribute[] mEnumTexts = EnumDescriptionAttribute.GetFieldTexts(typeof(AuditStatusOfNoAudit));
            HashObjectList list = new HashObjectList();
            if (mEnumTexts.Length == 0)
            {
                return list;
            }

            foreach (var item in mEnumTexts)
            {
                HashObject hash = new HashObject();
                hash["id"] = item.EnumValue;
                hash["text"] = item.EnumExplain;
                hash["enable"] = true;
                list.Add(hash);
            }
            return list;
        }
    }
}
