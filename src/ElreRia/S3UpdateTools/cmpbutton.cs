/*
 * A standard button that never draws the dotted focus rectangle, because ShowFocusCues always
 * returns false.
 */
using System.Security.Permissions;
using System.Windows.Forms;

namespace S3UpdateTools
{
    class cmpbutton : System.Windows.Forms.Button
    {
        public cmpbutton()
            :
        base()
        {

        }
        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }
        }
    }
}
