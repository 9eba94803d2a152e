/*
 * States for tab buttons: drawing style, mouse click phase and selection highlight.
 */
using System.Windows.Forms;

namespace Sumo.GUI.Basic.Panels
{
    enum TabButtonStyle { Normal, Skretch }

    enum ClickState { None, Click, Drag, LeftButton, RightButton }

    enum DySelected { Normal, Selected, Blinking, Hovered, Disabled }

}
