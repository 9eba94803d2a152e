using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Sumo.Support.Logging;

namespace Sumo.Support.DataManipulation
{
	/// <summary>
	/// Native Windows functions for loading libraries and showing windows.
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// Error Modes
		/// </summary>
		/// <remarks>
		/// <para>The values of the SEM enumeration are bit values that are combined by a bitwise-OR operation. The combined value is used as a parameter to the SetErrorMode function.</para>
		/// </remarks>
		[Flags]
			public enum ErrorModes : uint
		{
			/// <summary>
			/// Use the system default, which is to display all error dialog boxes.
			/// </summary>
			SYSTEM_DEFAULT = 0x0,
			/// <summary>
			/// The system does not display the critical-error-handler message box. 
			/// Instead, the system sends the error to the calling process.
			/// </summary>
			SEM_FAILCRITICALERRORS = 0x0001,
			/// <summary>
			/// The system automatically fixes memory alignment faults and makes them invisible to the application. 
			/// </summary>
			SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
			/// <summary>
			/// The system does not display the general-protection-fault message box. 
			/// </summary>
			SEM_NOGPFAULTERRORBOX = 0x0002,
			/// <summary>
			/// The system does not display a message box when it fails to find a file. 
			/// Instead, the error is returned to the calling process.
			/// </summary>
			SEM_NOOPENFILEERRORBOX = 0x8000
		}
		/// <summary>
		/// Sets the error mode
		/// </summary>
		/// <param name="uMode">
		/// The process error mode. 
		/// This parameter can be one or more of the values in the <see cref="NativeMethods.ErrorModes"/> enum.
		/// </param>
		/// <returns>
		/// The return value is the previous state of the process's error-mode bit flags.
		/// </returns>
		/// <seealso cref="NativeMethods.ErrorModes"/>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern ErrorModes SetErrorMode(ErrorModes uMode);

		/// <summary>
		/// Passes a DLL to LoadLibrary
		/// </summary>
		/// <param name="dllToLoad">A DLL to load.</param>
		/// <returns>IntPtr</returns>
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern IntPtr LoadLibrary(string dllToLoad);

		[DllImport("kernel32.dll")]
		public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

		// Use FreeLibrary to free loaded DLLs. Free DLLs after use in the application.
		[DllImport("kernel32.dll")]
		public static extern bool FreeLibrary(IntPtr hModule);

		
		/// <summary>
		/// Resolves an export of a loaded library as a delegate of the given type, and throws
		/// InvalidOperationException if the name is not found.
		/// </summary>
		public static Delegate GetFunction(IntPtr pDll,string name,Type type)
		{
			IntPtr address = GetProcAddress(pDll,name);
			if (address == IntPtr.Zero)
			{
				throw new InvalidOperationException(name + " not found");
			}
			Delegate functionDelegate = Marshal.GetDelegateForFunctionPointer(address, type);
			if (functionDelegate == null)
			{
				throw new InvalidOperationException(name + " not found");
			}
			return functionDelegate;
		}

		private const int SW_SHOWNOACTIVATE = 4;
		private const int HWND_TOPMOST = -1;
		private const uint SWP_NOACTIVATE = 0x0010;

		[DllImport("user32.dll", EntryPoint = "SetWindowPos")]
		static extern bool SetWindowPos(int hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
		[DllImport("user32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// Shows the form topmost without taking activation, so focus stays where it was.
		/// </summary>
		public static void ShowInactiveTopmost(Form frm)
		{
			ShowWindow(frm.Handle, SW_SHOWNOACTIVATE);
			// The handle is narrowed to 32 bits because of the int declaration above.
			SetWindowPos(frm.Handle.ToInt32(), HWND_TOPMOST,
			frm.Left, frm.Top, frm.Width, frm.Height,
			SWP_NOACTIVATE);
		}
	}
}
