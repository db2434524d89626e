/*
 * Binds FreeType's FT_Outline_Embolden from libfreetype.so with the C calling convention; it takes
 * a native outline pointer and a strength and returns FreeType's integer error code.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace FreeTypeWrap {
    public struct Outline {
        /// <summary>
        /// Emboldens an outline by the given strength.
        /// </summary>
        [DllImport("libfreetype.so", EntryPoint = "FT_Outline_Embolden", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int FT_Outline_Embolden(
            IntPtr outline,
            FT_Pos strength
        );
    }
}
