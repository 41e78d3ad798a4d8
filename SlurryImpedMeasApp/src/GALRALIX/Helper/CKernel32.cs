/*
 * Declares Win32 kernel functions and access-right constants, and uses them to pin the calling
 * thread to one processor and to count processors. AssignProcessorAtCurrentThread reads the
 * processor count and the process affinity mask, opens a handle to the current thread, and sets
 * its affinity and ideal processor. The handle it returns is later passed to
 * FreeProcessorAtCurrentThread, which closes it. GetNumCpuCore reads only the processor count from
 * GetSystemInfo.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GALRALIX.Helper
{
    /// <summary>
    /// KERNEL32.DLLをDLLImportする
    /// </summary>
    public class CKernel32
    {
        /// <summary>
        /// CPUの最大数
        /// </summary>
        public const uint MAXIMUM_PROCESSORS = 32;
        public const uint SYNCHRONIZE = 0x00100000;
        public const uint STANDARD_RIGHTS_REQUIRED = 0x000F0000;
        public const uint THREAD_TERMINATE = 0x00000001;
        public const uint THREAD_SUSPEND_RESUME = 0x00000002;
        public const uint THREAD_GET_CONTEXT = 0x00000008;
        public const uint THREAD_SET_CONTEXT = 0x00000010;
        public const uint THREAD_SET_INFORMATION = 0x00000020;
        public const uint THREAD_QUERY_INFORMATION = 0x00000040;
        public const uint THREAD_SET_THREAD_TOKEN = 0x00000080;
        public const uint THREAD_IMPERSONATE = 0x00000100;
        public const uint THREAD_DIRECT_IMPERSONATION = 0x00000200;
        /// <summary>
        /// Combines the standard rights, SYNCHRONIZE and every thread-specific bit: 0x000F0000 |
        /// 0x00100000 | 0xFFFF gives 0x001FFFFF.
        /// </summary>
        public const uint THREAD_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | SYNCHRONIZE | 0xFFFF);

        /// <summary>
        /// Filled by GetSystemInfo; this class reads only dwNumberOfProcessors from it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SYSTEM_INFO
        {
            public uint dwOemId;
            public uint dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public uint wProcessorLevel;
            public uint wProcessorRevision;
        };

        /// <summary>
        /// Win32-APIのGetSystemInfo関数をDllImportする
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern void GetSystemInfo(ref SYSTEM_INFO sti);

        /// <summary>
        /// Win32-APIのGetProcessAffinityMask関数をDllImportする
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern int GetProcessAffinityMask(
            IntPtr process,
            ref UIntPtr prcaff_mask,
            ref UIntPtr sysacc_mask);

        /// <summary>
        /// Win32-APIのSetProcessAffinityMask関数をDllImportする
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern uint SetProcessAffinityMask(
            IntPtr process,
            uint prcaff_mask);

        /// <summary>
        /// Win32-APIのSetThreadAffinityMask関数をDllImportする
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern uint SetThreadAffinityMask(
            IntPtr handle,
            uint thraff_mask);

        /// <summary>
        /// Win32-APIのSetThreadIdealProcessor関数をDllImportする
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern uint SetThreadIdealProcessor(
            IntPtr handle,
            uint processor);

        /// <summary>
        /// Win32-APIのGetCurrentThreadId関数をDllImportする
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern uint GetCurrentThreadId();

        /// <summary>
        /// Win32-APIのOpenThread関数をDllImportする
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern IntPtr OpenThread(
            uint acc,
            int inherit,
            uint id);

        /// <summary>
        /// Win32-APIのCloseHandle関数をDllImportする
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern int CloseHandle(
            IntPtr handle);

        /// <summary>
        /// Win32-APIのGetLastError関数をDllImportする
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern uint GetLastError();

        /// <summary>
        /// 指定されたCPU番号のプロセッサにカレントスレッドを割り当てる
        /// </summary>
        /// <param name="nCPU">CPU番号</param>
        /// <returns>割り当てられたCPUのスレッドハンドル</returns>
        public static IntPtr AssignProcessorAtCurrentThread(int nCPU)
        {
            IntPtr handle = IntPtr.Zero;

            // 指定されたCPU番号が1以上か否かをチェックし、
            // 1以上ならば、プロセッサ数、スレッドの割り当て状態の
            // 取得、チェックを行い、制御可能であれば、プロセッサの割
            // り当てを行う。
            if (0 < nCPU)
            {
                SYSTEM_INFO si = new SYSTEM_INFO();
                UIntPtr prcaff_mask = UIntPtr.Zero;
                UIntPtr sysaff_mask = UIntPtr.Zero;

                GetSystemInfo(ref si);
                GetProcessAffinityMask(Process.GetCurrentProcess().Handle, ref prcaff_mask, ref sysaff_mask);

                // nCPU is 1-based. For example, nCPU 3 is accepted only if at least three
                // processors are reported and bit 2 (mask 0x4) is set in the process affinity
                // mask, so a processor the process may not use is refused.
                if ((nCPU <= si.dwNumberOfProcessors) && (0 != ((ulong)prcaff_mask & (1u << (nCPU - 1)))))
                {
                    uint id = GetCurrentThreadId();
                    // The handle is opened with full thread access from the OS id of the calling
                    // thread. On every failure path below it is closed and zero is returned, so
                    // the caller owns only a non-zero result.
                    handle = OpenThread(THREAD_ALL_ACCESS, 0, id);
                    if (IntPtr.Zero != handle)
                    {
                        uint result = 0;
                        // Uses the same 1-based mapping as the check above: nCPU 1 gives mask 0x1,
                        // and nCPU 4 gives 0x8.
                        uint thraff_mask = 1u << (nCPU - 1);

                        result = SetThreadAffinityMask(handle, thraff_mask);
                        // SetThreadAffinityMask returns the previous mask, so zero means the call
                        // failed.
                        if (0 == result)
                        {
                            CloseHandle(handle);
                            handle = IntPtr.Zero;
                        }
                        else
                        {
                            // The ideal processor is the 0-based index of the same CPU.
                            // SetThreadIdealProcessor reports failure as (DWORD)-1, which is
                            // 0xFFFFFFFF.
                            result = SetThreadIdealProcessor(handle, (uint)(nCPU - 1));
                            if (0xFFFFFFFF == result)
                            {
                                CloseHandle(handle);
                                handle = IntPtr.Zero;
                            }
                        }
                    }
                }
            }
            // The result is zero when nCPU is below 1, out of range or not allowed by the process
            // mask, or when any call failed.
            return handle;
        }

        /// <summary>
        /// 割り当てたプロセッサを開放する
        /// </summary>
        /// <param name="handle">AssignProcessorで割り当てた時に返されたスレッドハンドル</param>
        public static void FreeProcessorAtCurrentThread(IntPtr handle)
        {
            // Only the handle is closed; the affinity and ideal processor set earlier stay on the
            // thread. A zero handle, as returned on failure, is ignored.
            if(IntPtr.Zero != handle)
            {
                CloseHandle(handle);
            }
        }

        /// <summary>
        /// CPUの数を取得します
        /// </summary>
        public static int GetNumCpuCore()
        {
            var si = new SYSTEM_INFO();
            GetSystemInfo(ref si);
            // GetSystemInfo reports the number of logical processors.
            return (int)si.dwNumberOfProcessors;
        }
    }
}
