using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace Grouper.Sharing.Utils
{
    public class SharingUtils
    {
        // we're using a c++ dll and the NetDBSwbxLib will freak because it doesn't set the FPU
        // Exception Masks correctly, if we don't mask the exceptions here
        [DllImport("msvcr70.dll", EntryPoint="_controlfp", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
        public static extern int _controlfp(int n,int mask);
        
        public static void FixFPU()
        {
            try
            {
                // If the runtime library cannot be loaded, the error is swallowed and the FPU
                // state is left as it was.
                _controlfp(0x9001f,0xfffff);
            }
            catch{}
        }

    }
}
