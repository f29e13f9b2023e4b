/*
 * Wraps the shell32 ShellExecute export together with its SW_ show-window constants.
 * OpenAndSelectFileInExplorer starts explorer with a /select argument and wraps the file name in
 * quotes, so a path with spaces stays one argument.
 */
using System;
using System.Runtime.InteropServices;



namespace Talvovik.Common.Utils 
{
	public class Shell 
	{
		/// <summary>
		/// The return value is the pointer-sized instance handle and the show flag an int, as in the
		/// native signature.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "ShellExecute")]
		public static extern IntPtr Execute(Int32 hWnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

		public const int SW_SHOWMINNOACTIVE = 7;
		public const int SW_SHOWNOACTIVATE  = 4;
		public const int SW_SCROLLCHILDREN  = 1;
		public const int SW_SHOWMINIMIZED   = 2;
		public const int SW_SHOWMAXIMIZED   = 3;
		public const int SW_SHOWDEFAULT     = 10;
		/// <summary>
		/// SW_SHOWNORMAL and SW_SCROLLCHILDREN share 1, as SW_MAXIMIZE and SW_SHOWMAXIMIZED share
		/// 3, so a value does not map back to one name.
		/// </summary>
		public const int SW_SHOWNORMAL      = 1;
		public const int SW_MINIMIZE        = 6;
		public const int SW_MAXIMIZE        = 3;
		public const int SW_RESTORE         = 9;
		public const int SW_SHOWNA          = 8;
		public const int SW_SHOW            = 5;
		public const int SW_HIDE            = 0;


		public static void OpenAndSelectFileInExplorer(String filename )
		{
			
			// A zero window handle gives the launch no owner window.
			Shell.Execute(0, "open", "explorer", "/select, \"" + filename + "\"","",Shell.SW_SHOWNORMAL);
		}

		public Shell()
		{ }
	}
}
