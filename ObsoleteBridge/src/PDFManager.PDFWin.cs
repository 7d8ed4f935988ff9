using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;


namespace PDFManager
{
    /// <summary>
    /// Declares PDFWin as 52 bytes, with a font slot at byte 16 and a dash slot at 48.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 52)]
    [NativeCppClass]
    [DebugInfoInPDB]
    [MiscellaneousBits(64)]
    internal struct PDFWin
    {
    }
}
