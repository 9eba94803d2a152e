using System;
using System.Runtime.InteropServices;
using Sumo.Support.DataManipulation;
using Xunit;

namespace Sumo.Tests.Stubs
{
    public class NativeLibraryTests
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int IntNoParam();

        [Fact]
        public void BareLibraryNameLoadsFromProgramFolderAndMissingExportThrows()
        {
            NativeMethods.SetErrorMode(NativeMethods.ErrorModes.SYSTEM_DEFAULT);
            IntPtr dll = NativeMethods.LoadLibrary("slcompiler.dll");
            Assert.NotEqual(IntPtr.Zero, dll);
            Assert.NotNull(NativeMethods.GetFunction(dll, "getProgress", typeof(IntNoParam)));
            Assert.Throws<InvalidOperationException>(() => NativeMethods.GetFunction(dll, "noSuchExport", typeof(IntNoParam)));
            Assert.Equal(IntPtr.Zero, NativeMethods.LoadLibrary("no_such_library.dll"));
        }
    }
}
