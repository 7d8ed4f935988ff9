using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct CPURL
{
    /// <summary>
    /// Works on raw pointers; copying is left entirely to the native URL assignment routine.
    /// </summary>
    [SpecialName]
    public unsafe static void op_Assign(CPURL* t, CPURL* source)
    {
        Module1.__CPURL_operator_assign(t, source);
    }

    [SpecialName]
    public unsafe static void op_Destruct(CPURL* t)
    {
        Module1.__CPURL_operator_destruct(t);
    }
}
