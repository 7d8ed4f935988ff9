/*
 * Keeps a native C++ CPDictionary value as 8 opaque bytes, passing its assignment and destruction
 * through pointers to Module1.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;


/// <summary>
/// No fields are declared, so Size alone reserves the storage.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct CPDictionary
{
    [SpecialName]
    public unsafe static void op_Assign(CPDictionary* t, CPDictionary* source)
    {
        ObsoleteBridge.Module1.CPDictionaryAssign(t, source);
    }

    [SpecialName]
    public unsafe static void op_Destruct(CPDictionary* t)
    {
        ObsoleteBridge.Module1.CPDictionaryDestruct(t);
    }
}
