// Stand-in for the maker's helper library Brimeto.Notelib: the bitmap holder that the host fills
// and the window call that the test client makes.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brimeto.Notelib
{
    public class NLSmartBitmap
    {
        public Bitmap InternalImage { get; set; }
    }

    public static class NLWinAPI
    {
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null)
                return false;
            form.Activate();
            form.BringToFront();
            return true;
        }
    }
}
