/*
 * Text box that drops left and right mouse button down, up and double-click messages before the
 * base handler sees them, so mouse clicks never reach the TextBox's own processing. Every other
 * message, keyboard input included, goes to the base WndProc.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Belrario.Driver.Core.Download
{
    public class MyTextBox : System.Windows.Forms.TextBox
    {
        protected override void WndProc(ref Message message)
        {
            switch (message.Msg)
            {
                case 0x201: //WM_LBUTTONDOWN
                    return;
                case 0x202: //WM_LBUTTONUP
                    return;
                case 0x203: //WM_LBUTTONDBLCLK
                    return;
                case 0x204: //WM_RBUTTONDOWN
                    return;
                case 0x205: //WM_RBUTTONUP
                    return;
                case 0x206: //WM_RBUTTONDBLCLK
                    return;
                // Passing other messages on is required; otherwise the control would not paint or
                // take input at all.
                default:
                    base.WndProc(ref message);
                    return;
            }
        }

    }
}
