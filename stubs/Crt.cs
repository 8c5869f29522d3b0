// Stand-in for the C runtime that the helper DLL was linked with: the memory and wide-string
// functions that Module calls, as managed methods (the extern declarations have no body under Mono).
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module
{
    public static unsafe void delete(void* pMemory)
    {
        Marshal.FreeHGlobal((IntPtr)pMemory);
    }

    public static unsafe UInt16* wcscpy(UInt16* szDest, UInt16* szSource)
    {
        UInt32 i = 0;
        do
        {
            szDest[i] = szSource[i];
        }
        while (szSource[i++] != 0);
        return szDest;
    }

    public static unsafe UInt32 wcslen(UInt16* szString)
    {
        UInt32 i = 0;
        while (szString[i] != 0)
            i++;
        return i;
    }

    public static unsafe void* @new(UInt32 uSize)
    {
        return (void*)Marshal.AllocHGlobal((IntPtr)uSize);
    }

    // The managed runtime sets itself up, so these have nothing to do; they report success as the
    // C runtime's do.
    static int __crt_dll_initialize()
    {
        return 1;
    }

    static int __crt_dll_terminate()
    {
        return 1;
    }
}
