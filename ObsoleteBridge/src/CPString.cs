/*
 * Keeps a native C++ CPString value as 8 opaque bytes, handing its assignment and destruction to
 * Module1 through pointers.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;


[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct CPString
{
    [SpecialName]
    public unsafe static void op_Assign(CPString* t, CPString* source)
    {
        // The target pointer is passed first, then the source.
        ObsoleteBridge.Module1.CPStringAssign(t, source);
    }

    [SpecialName]
    public unsafe static void op_Destruct(CPString* t)
    {
        ObsoleteBridge.Module1.CPStringDestruct(t);
    }
}
