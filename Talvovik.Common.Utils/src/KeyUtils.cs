/*
 * Asks Windows, through the user32 GetAsyncKeyState call, for a key's state and returns true when
 * that result shifted right by one bit is nonzero.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace Talvovik.Common.Utils
{
    public static class KeyUtils
    {
        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(Keys key);
        
        public static bool GetKeyState(Keys key)
        {
            bool isKeyDown = (GetAsyncKeyState(key) >> 1) != 0;
            return isKeyDown;
        }
    }
}
