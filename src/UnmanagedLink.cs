/*
 * Wraps a native DLL loaded with LoadLibrary so its exported functions can be called as managed
 * delegates. The constructor loads the library or throws, MethodGen turns an export name into a
 * delegate of a caller-given type, and Dispose or the finalizer frees the module once, guarded by
 * disposedValue. Delegates from MethodGen point into the module and must not be called after it is
 * freed.
 */
using System;
using System.Runtime.InteropServices;

namespace MineRel
{
    public class UnmanagedLink:IDisposable
    {
        // Get handle
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern System.IntPtr LoadLibrary(string lpFileName);

        // Get method fn()
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        // Release dll
        [DllImport("kernel32.dll")]
        static extern bool FreeLibrary(IntPtr hModule);
        private IntPtr moduleHandle = System.IntPtr.Zero;

        #region constructor
        public UnmanagedLink(string FileName)
        {
            moduleHandle = LoadLibrary(FileName);
            if (moduleHandle == System.IntPtr.Zero)
                throw new Exception(string.Format("Library {0} not found", FileName));
        }

        public bool IsEnable()
        {
            return moduleHandle != System.IntPtr.Zero;
        }
        #endregion constructor

        #region 生成函数
        /// <summary>
        /// Returns null only when no module is loaded; a missing export instead raises the
        /// exception built from the Win32 last error, which SetLastError on GetProcAddress
        /// preserves.
        /// </summary>
        public Delegate MethodGen(Type delegateType, string lpProcName)
        {
            if (moduleHandle == System.IntPtr.Zero)
                return null;
            IntPtr methodhndle = GetProcAddress(moduleHandle, lpProcName);
            if (methodhndle == System.IntPtr.Zero)
            {
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            }

            return Marshal.GetDelegateForFunctionPointer(methodhndle, delegateType);
        }
        #endregion 生成函数

        #region IDisposable Support

        // Release resource
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls and the later finalizer free the module
            // just once.
            if (!disposedValue)
            {
                // Release unmanaged resources
                if (moduleHandle != System.IntPtr.Zero)
                    FreeLibrary(moduleHandle);

                disposedValue = true;
            }
        }
        private bool disposedValue = false;

        ~UnmanagedLink()
        {
            Dispose(false);
        }

        // This code added to implement IDisposable accurately
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion IDisposable Support
    }
}
