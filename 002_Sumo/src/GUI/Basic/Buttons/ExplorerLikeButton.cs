/*
 * Gives a button an Explorer-style look. At rest it is flat, borderless and white; while the
 * pointer is over it, it switches to the standard system-drawn button with its visual-style
 * background.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sumo.GUI.Basic.Buttons
{
    class ExplorerLikeButton : Button
    {
        public ExplorerLikeButton()
        {
            this.MouseEnter += bt_MouseEnter;
            this.MouseLeave += bt_MouseLeave;
            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderColor = Color.White;
            this.FlatAppearance.BorderSize = 0;
            this.BackColor = Color.White;
        }


        void bt_MouseEnter(object sender, EventArgs e)
        {
            this.BackColor = SystemColors.Control;
            this.UseVisualStyleBackColor = true;
            this.FlatStyle = FlatStyle.Standard;
        }
        /// <summary>
        /// Restores exactly the resting state set in the constructor, so the hover and leave
        /// handlers must stay in step.
        /// </summary>
        void bt_MouseLeave(object sender, EventArgs e)
        {
            this.BackColor = Color.White;
            this.UseVisualStyleBackColor = false;
            this.FlatStyle = FlatStyle.Flat;
        }
    }
}
