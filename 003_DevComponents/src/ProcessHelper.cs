using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Finds the process that started this one: the IDE when the designer is launched by its
/// extension.
/// </summary>
internal static class ProcessHelper
{
    [StructLayout(LayoutKind.Sequential)]
    private struct ProcessBasicInformation
    {
        public IntPtr ExitStatus;
        public IntPtr PebBaseAddress;
        public IntPtr AffinityMask;
        public IntPtr BasePriority;
        public IntPtr UniqueProcessId;
        public IntPtr InheritedFromUniqueProcessId;
    }

    [DllImport("ntdll.dll")]
    private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);

    /// <summary>
    /// The id of the parent process, or 0 when it cannot be read.
    /// </summary>
    public static int GetParentProcessId(Process process)
    {
        try
        {
            var info = new ProcessBasicInformation();
            int length;
            // Class 0 is ProcessBasicInformation; a non-zero status means failure.
            if (NtQueryInformationProcess(process.Handle, 0, ref info, Marshal.SizeOf(info), out length) != 0)
            {
                return 0;
            }
            return info.InheritedFromUniqueProcessId.ToInt32();
        }
        catch (Exception)
        {
            return 0;
        }
    }
}
