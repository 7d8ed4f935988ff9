/*
 * Declares OBRect as 56 bytes: an OBPoint at byte 8 holding x and y, and an OBSize at 32 holding
 * width and height.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;


[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct OBRect
{
}
