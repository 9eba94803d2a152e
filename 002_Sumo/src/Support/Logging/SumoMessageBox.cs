/*
 * Thin static wrappers that pass straight through to the Windows Forms MessageBox overloads and
 * return their DialogResult; the aliases import just those types instead of the whole namespace.
 */
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Sumo.Support.Logging
{
    static class SumoMessageBox
    {
        /// <summary>
        /// Only this overload discards the DialogResult, so it fits plain notices that need no
        /// answer.
        /// </summary>
        public static void Show( string str ) 
        {
            MessageBox.Show(str);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon )
        {
            return MessageBox.Show( text, caption, buttons, icon );
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton button )
        {
            return MessageBox.Show( text, caption, buttons, icon, button );
        }
    }
}
