/*
 * Holds a native C++ value as 8 opaque bytes and forwards its assignment and destruction, through
 * raw pointers, to Module1.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct CPData
{
    [SpecialName]
    public unsafe static void op_Assign(CPData* t, CPData* source)
    {
        // No null check is made here.
        ObsoleteBridge.Module1.CPDataAssign(t, source);
    }

    [SpecialName]
    public unsafe static void op_Destruct(CPData* t)
    {
        ObsoleteBridge.Module1.CPDataDestruct(t);
    }
}
