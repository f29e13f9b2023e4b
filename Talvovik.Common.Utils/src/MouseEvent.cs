/*
 * Exposes user32 calls that move the cursor and synthesize mouse button presses, plus the button
 * flags that mouse_event takes.
 */
namespace Talvovik.Common.Utils
{
    using System;
    using System.Runtime.InteropServices;

    public static class MouseEvent
    {
        /// <summary>
        /// Each flag is its own bit, so flags combine with bitwise OR.
        /// </summary>
        public const int MOUSEEVENTF_LEFTDOWN = 0x02;
        public const int MOUSEEVENTF_LEFTUP = 0x04;
        public const int MOUSEEVENTF_RIGHTDOWN = 0x08;
        public const int MOUSEEVENTF_RIGHTUP = 0x10;

        [DllImport("user32.dll", EntryPoint = "mouse_event")]
        public static extern void mouse_event(int flags, int x, int y, int data, IntPtr extraInfo);

        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        public static extern bool SetCursorPos(int x, int y);
    }
}
