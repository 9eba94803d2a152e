// Stand-in for the Windows taskbar COM object (the TaskbarList coclass) that GUI/Basic/ProgressBars/TaskbarProgress.cs
// creates and casts to ITaskbarList3. There is no Windows taskbar here, so it is a plain class whose calls do nothing.
namespace Sumo.GUI.Basic.ProgressBars
{
    static partial class TaskbarProgress
    {
        class TaskbarInstance : ITaskbarList3
        {
            public void HrInit() { }
            public void AddTab(System.IntPtr hwnd) { }
            public void DeleteTab(System.IntPtr hwnd) { }
            public void ActivateTab(System.IntPtr hwnd) { }
            public void SetActiveAlt(System.IntPtr hwnd) { }
            public void MarkFullscreenWindow(System.IntPtr hwnd, bool fFullscreen) { }
            public void SetProgressValue(System.IntPtr hwnd, ulong ullCompleted, ulong ullTotal) { }
            public void SetProgressState(System.IntPtr hwnd, TaskbarStates state) { }
        }
    }
}
