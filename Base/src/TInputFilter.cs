using System.Windows.Forms;
using Base.Controller;

namespace Base
{
    /// <summary>
    /// Passes key and mouse button messages of every window of the program to the controller,
    /// mouse buttons as Keys.LButton and Keys.RButton. Messages go on unchanged.
    /// </summary>
    internal class TInputFilter : IMessageFilter
    {
        private readonly TController _controller;

        public TInputFilter(TController controller)
        {
            _controller = controller;
        }

        public bool PreFilterMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x100: // WM_KEYDOWN
                    _controller.KeyDown((Keys)m.WParam.ToInt32() & Keys.KeyCode);
                    break;
                case 0x101: // WM_KEYUP
                    _controller.KeyUp((Keys)m.WParam.ToInt32() & Keys.KeyCode);
                    break;
                case 0x201: // WM_LBUTTONDOWN, then its double click
                case 0x203:
                    _controller.KeyDown(Keys.LButton);
                    break;
                case 0x202:
                    _controller.KeyUp(Keys.LButton);
                    break;
                case 0x204: // WM_RBUTTONDOWN, then its double click
                case 0x206:
                    _controller.KeyDown(Keys.RButton);
                    break;
                case 0x205:
                    _controller.KeyUp(Keys.RButton);
                    break;
            }
            return false;
        }
    }
}
