/*
 * Stores a native C++ CPURL value in 8 opaque bytes and routes its assignment and destruction, by
 * pointer, to Module1.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct CPURL
{
    [SpecialName]
    public unsafe static void op_Assign(CPURL* t, CPURL* source)
    {
        ObsoleteBridge.Module1.CPURLAssign(t, source);
    }

    [SpecialName]
    public unsafe static void op_Destruct(CPURL* t)
    {
        // Only the target pointer is passed on.
        ObsoleteBridge.Module1.CPURLDestruct(t);
    }
}
