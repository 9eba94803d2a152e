/*
 * Shows progress on a window's taskbar button through the shell COM interface ITaskbarList3. One
 * static COM object is created when the type initializes. SetState and SetValue forward to it only
 * when the OS version is 6.1 or later, and otherwise do nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Sumo.GUI.Basic.ProgressBars
{
    static partial class TaskbarProgress
    {       
		/// <summary>
		/// States for the Taskbar
		/// </summary>
        public enum TaskbarStates
        {
            NoProgress      = 0,
            Indeterminate   = 0x1,
            Normal          = 0x2,
            Error           = 0x4,
            Paused          = 0x8
        }

        /// <summary>
        /// COM calls go by slot position, so these methods must stay in the native interface's
        /// order; reordering or removing one would call the wrong native method.
        /// </summary>
        [ComImportAttribute()]
		[GuidAttribute("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf")]
		[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
        interface ITaskbarList3
        {
            [PreserveSig]
            void HrInit();
            [PreserveSig]
            void AddTab(IntPtr hwnd);
            [PreserveSig]
            void DeleteTab(IntPtr hwnd);
            [PreserveSig]
            void ActivateTab(IntPtr hwnd);
            [PreserveSig]
            void SetActiveAlt(IntPtr hwnd);
            [PreserveSig]
            void MarkFullscreenWindow(
                IntPtr hwnd,
                [MarshalAs(UnmanagedType.Bool)] bool fFullscreen);            
			[PreserveSig]
			void SetProgressValue(
				IntPtr hwnd, 
				UInt64 ullCompleted,
				UInt64 ullTotal);
			[PreserveSig]
			void SetProgressState(
				IntPtr hwnd, 
				TaskbarStates state);
        }
      
        static private ITaskbarList3 taskbarInstance = (ITaskbarList3)new TaskbarInstance();
        static private bool taskbarSupported = Environment.OSVersion.Version >= new Version(6, 1);
        static public void SetState(IntPtr windowHandle, TaskbarStates taskbarState)
        {
            if(taskbarSupported) taskbarInstance.SetProgressState(windowHandle, taskbarState);
        }
        static public void SetValue(IntPtr windowHandle, double progressValue, double progressMax)
        {
            // Both doubles are truncated to whole numbers, e.g. 2.7 of 10 reports 2 of 10.
            if(taskbarSupported) taskbarInstance.SetProgressValue(windowHandle, (ulong)progressValue, (ulong)progressMax);
        }
        
    }
}
