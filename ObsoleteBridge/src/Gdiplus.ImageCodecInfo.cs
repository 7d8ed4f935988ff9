/*
 * Declares ImageCodecInfo as 76 opaque bytes. GetImageEncoders writes codec records into memory
 * the caller supplies.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;


namespace Gdiplus
{
    [StructLayout(LayoutKind.Sequential, Size = 76)]
    [NativeCppClass]
    [DebugInfoInPDB]
    [MiscellaneousBits(64)]
    internal struct ImageCodecInfo
    {
    }
}
