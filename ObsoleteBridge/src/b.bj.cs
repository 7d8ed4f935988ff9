using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;


namespace b
{
    /// <summary>
    /// Declares b.bj as 4 bytes. PDFDocumentWin keeps one at byte 40, which ColorRootAssign sets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    [DebugInfoInPDB]
    [MiscellaneousBits(64)]
    internal struct bj
    {
    }
}
