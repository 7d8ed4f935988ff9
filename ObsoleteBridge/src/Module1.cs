/*
 * Bridges a native object library and GDI+ to PdfSharpCore drawing. It declares P/Invoke entry
 * points into CPNative, the C runtime, GDI+, ole32 and kernel32, and adds helpers that read and
 * write native structure fields at fixed byte offsets. Managed objects such as the document, page,
 * graphics, font, colour, brush and dash style are reached from native memory through GCHandle
 * slots, and each slot must be constructed before it is assigned, read or destructed. The
 * PDFDocumentWin and PDFWin helpers take their drawing state from those slots and report failures
 * as false or 0. Static fields with fixed addresses track module start-up, unload, lock references
 * and encoded exit tables.
 */
#pragma warning disable 626

using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using Gdiplus;
using ObsoleteBridge;
using PDFManager;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using b;

namespace ObsoleteBridge
{
	internal partial class Module1
	{
		/// <summary>
		/// ThisCall passes p0 as the instance pointer, so p0 is the object the native method acts
		/// on and any later parameters are ordinary arguments. The same holds for every ThisCall
		/// import here. SetLastError makes the runtime save the Win32 last error after each call,
		/// and Marshal.GetLastWin32Error reads it.
		/// </summary>
		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPString* CPStringConstruct(CPString* p0, CPString* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPStringDestruct(CPString* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPString* CPStringAssign(CPString* p0, CPString* p1);

		[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void delete(void* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPObject* CPObjectConstruct(CPObject* p0, CPObject* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPObjectDestruct(CPObject* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPObject* CPObjectAssign(CPObject* p0, CPObject* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPUserDefaultsDestruct(CPUserDefaults* p0);

		/// <summary>
		/// The single-source CPStringConstruct overloads differ only in p1: none, a pointer to
		/// 2-byte UTF-16 chars, or a pointer to 1-byte sbyte chars. Overload resolution picks among
		/// them by the pointer type the caller passes.
		/// </summary>
		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPString* CPStringConstruct(CPString* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPString* CPStringConstruct(CPString* p0, char* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPString* CPStringConstruct(CPString* p0, sbyte* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPData* CPStringGetData(CPString* p0, CPData* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPString* CPStringConcat(CPString* p0, CPString* p1, CPString* p2);

		/// <summary>
		/// Standard C wide-string comparison. It returns 0 when both null-terminated UTF-16 strings
		/// match, and a negative or positive value by the first differing unit otherwise.
		/// </summary>
		[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern int wcscmp(char* p0, char* p1);

		/// <summary>
		/// Unlike the ThisCall imports, this is a plain Cdecl function. Here p0 is an ordinary
		/// first argument rather than an instance pointer, and the caller pops the arguments.
		/// </summary>
		[DllImport("CPNative", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPData* CPDataFromString(CPData* p0, CPString* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPData* CPDataConstruct(CPData* p0, CPData* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPData* CPDataConstruct(CPData* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPDataDestruct(CPData* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPDataWriteTo(CPData* p0, CPString* p1);

		/// <summary>
		/// The U1 marshaling reads the return as a single byte, matching a native one-byte bool.
		/// The default marshaling for a bool return is the 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[return: MarshalAs(UnmanagedType.U1)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern bool CPDataIsEmpty(CPData* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern uint CPDataLength(CPData* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void* CPDataBytes(CPData* p0);

		/// <summary>
		/// .NET char is 2 bytes, so the pointer returned here is read as UTF-16 units.
		/// CPDataAnsiChars returns sbyte, which is read one byte per character.
		/// </summary>
		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern char* CPDataWideChars(CPData* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[return: MarshalAs(UnmanagedType.U1)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern bool CPFileExists(CPString* p0, bool* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[return: MarshalAs(UnmanagedType.U1)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern bool CPStringCheck(CPString* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPString* CPStringTransform(CPString* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPObject* CPObjectFromId(CPId* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPObject* CPObjectConstruct(CPObject* p0, CPId* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPObject* CPObjectConstruct(CPObject* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPObject* CPObjectAssign(CPObject* p0, CPId* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPObjectRelease(CPObject* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern uint CPObjectGetCount(CPObject* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPId* CPObjectGetId(CPObject* p0, CPId* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPValue* CPValueConstruct(CPValue* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPValueDestruct(CPValue* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPValue* CPValueConstruct(CPValue* p0, void* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void* CPValueGetPointer(CPValue* p0);

		/// <summary>
		/// C runtime malloc returns null when the request cannot be met. Memory from it goes back
		/// through free or delete, not through GdipFree.
		/// </summary>
		[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void* malloc(uint p0);

		/// <summary>
		/// Wraps the HGLOBAL in p0 in an IStream written to p2. A nonzero p1 makes the stream free
		/// that HGLOBAL when the stream is released. The return is an HRESULT, where 0 means
		/// success.
		/// </summary>
		[DllImport("ole32", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern int CreateStreamOnHGlobal(void* p0, int p1, IStream** p2);

		[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void free(void* p0);

		/// <summary>
		/// GDI+ must be started before any other Gdip call. The token written through p0 is the one
		/// GdiplusShutdown needs later, and ReleaseGdiplus passes the stored gdiplusToken for that.
		/// </summary>
		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdiplusStartup(uint* p0, GdiplusStartupInput* p1, GdiplusStartupOutput* p2);

		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipGetImageWidth(GpImage* p0, uint* p1);

		/// <summary>
		/// The clone is a separate native image with its own lifetime, released through its own
		/// GdipDisposeImage call.
		/// </summary>
		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipCloneImage(GpImage* p0, GpImage** p1);

		/// <summary>
		/// p1 is a null-terminated UTF-16 path and p2 the CLSID of an image encoder, such as one
		/// taken from the GdipGetImageEncoders list. p3 may be null when no encoder parameters are
		/// needed.
		/// </summary>
		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipSaveImageToFile(GpImage* p0, char* p1, _GUID* p2, Gdiplus.EncoderParameters* p3);

		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipCloneStringFormat(GpStringFormat* p0, GpStringFormat** p1);

		/// <summary>
		/// Fills p2 with p0 codec entries inside a buffer of p1 bytes. Both numbers come from
		/// GdipGetImageEncodersSize, which must be called first.
		/// </summary>
		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipGetImageEncoders(uint p0, uint p1, Gdiplus.ImageCodecInfo* p2);

		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipClonePath(GpPath* p0, GpPath** p1);

		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipDisposeImage(GpImage* p0);

		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipGetImageEncodersSize(uint* p0, uint* p1);

		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void* GdipAlloc(uint p0);

		/// <summary>
		/// The ICM variant applies the image's embedded colour profile while loading.
		/// GdipLoadImageFromStream below loads the same stream without colour management.
		/// </summary>
		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipLoadImageFromStreamICM(IStream* p0, GpImage** p1);

		/// <summary>
		/// The resolution comes back in dots per inch through the float pointer. The horizontal
		/// variant below works the same way.
		/// </summary>
		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipGetImageVerticalResolution(GpImage* p0, float* p1);

		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipGetImageHeight(GpImage* p0, uint* p1);

		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipGetImageHorizontalResolution(GpImage* p0, float* p1);

		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void GdipFree(void* p0);

		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern Gdiplus.Status GdipLoadImageFromStream(IStream* p0, GpImage** p1);

		/// <summary>
		/// Takes the token by value. No GDI+ object may be used after shutdown.
		/// </summary>
		[DllImport("gdiplus.dll", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public static extern void GdiplusShutdown(uint p0);

		/// <summary>
		/// C runtime floor and ceil on doubles. For example, floor(2.5) is 2, ceil(2.5) is 3 and
		/// floor(-2.5) is -3.
		/// </summary>
		[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public static extern double floor(double p0);

		[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public static extern double ceil(double p0);

		[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "malloc", SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void* @new(uint p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPData* CPDataAssign(CPData* p0, CPData* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPURL* CPURLAssign(CPURL* p0, CPURL* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPURLDestruct(CPURL* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPDictionary* CPDictionaryAssign(CPDictionary* p0, CPDictionary* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPDictionaryDestruct(CPDictionary* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPString* CPStringAssign(CPString* p0, sbyte* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern int CPStringLength(CPString* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPData* CPStringGetAnsiData(CPString* p0, CPData* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern sbyte* CPDataAnsiChars(CPData* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPData* CPDataFromBytes(CPData* p0, void* p1, uint p2);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPData* CPDataSubdata(CPData* p0, CPData* p1, CPRange* p2);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPDataAppend(CPData* p0, CPData* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPRange* MakeCPRange(CPRange* p0, uint p1, uint p2);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPData* CPStringGetEncodedData(CPString* p0, CPData* p1);

		/// <summary>
		/// The MSVC runtime routine that raises a native C++ exception from the object at p0,
		/// described by the throw information at p1. It does not return normally.
		/// </summary>
		[DllImport("msvcr80", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPDate* CPDateNow(CPDate* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPDateDestruct(CPDate* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPDateFormatter* CPDateFormatterCreate(CPDateFormatter* p0, CPString* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPDateFormatterDestruct(CPDateFormatter* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPString* CPDateFormatterFormat(CPDateFormatter* p0, CPString* p1, CPDate* p2);

		[DllImport("CPNative", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPError* CPErrorCreate(CPError* p0, int p1, CPString* p2, CPString* p3);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPError* CPErrorConstruct(CPError* p0, CPError* p1);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPError* CPErrorConstruct(CPError* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.ThisCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void CPErrorDestruct(CPError* p0);

		[DllImport("CPNative", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern CPString* FilePathToDomain(CPString* p0, CPString* p1);

		[MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void* _getFiberPtrId();

		[DllImport("msvcr80", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public static extern void _amsg_exit(int p0);

		[MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		public static extern void __security_init_cookie();

		/// <summary>
		/// Blocks the calling thread for p0 milliseconds.
		/// </summary>
		[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Sleep(uint p0);

		/// <summary>
		/// This managed overload keeps p1 as the inner exception, so the load failure carries its
		/// original cause. Initialize calls this overload because it passes two arguments.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		public static void ThrowModuleLoadException(string p0, Exception p1)
		{
			throw new Exception(p0, p1);
		}

		[DllImport("msvcm80", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public static extern void ThrowModuleLoadException(string p0);

		[DllImport("msvcm80", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public static extern void ThrowModuleLoadFailure();

		/// <summary>
		/// AggregateException keeps both exceptions, p0 first, in its InnerExceptions list.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		public static void ThrowNestedModuleException(Exception p0, Exception p1)
		{
			throw new AggregateException(p0, p1);
		}

		[SuppressUnmanagedCodeSecurity]
		public static void RegisterModuleUninitializer(EventHandler p0)
		{
			// The same handler is attached to both domain unload and process exit, so it can be
			// called twice in one process. Only the first call passes the Interlocked.Exchange
			// test in DomainUnload.
			AppDomain.CurrentDomain.DomainUnload += p0;
			AppDomain.CurrentDomain.ProcessExit += p0;
		}

		/// <summary>
		/// _cexit runs the C runtime's exit-time work, such as registered atexit functions and
		/// stream flushing, without ending the process.
		/// </summary>
		[DllImport("msvcr80", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public static extern void _cexit();

		[DllImport("msvcr80", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

		[DllImport("msvcr80", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public static extern void terminate();

		/// <summary>
		/// _encode_pointer and _decode_pointer are inverse transforms, so a pointer stored encoded
		/// must be decoded before it is read or called. _encoded_null gives the encoded form of
		/// null for comparisons.
		/// </summary>
		[DllImport("msvcr80", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void* _encode_pointer(void* p0);

		[DllImport("msvcr80", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void* _decode_pointer(void* p0);

		[DllImport("msvcr80", CallingConvention = CallingConvention.Cdecl, SetLastError=true), MethodImpl(MethodImplOptions.Unmanaged)]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void* _encoded_null();

		/// <summary>
		/// An id is one 4-byte integer, and a newly constructed id holds 0.
		/// </summary>
		internal static unsafe CPId* CPIdConstruct(CPId* r)
		{
			*(int*)r = 0;
			return r;
		}

		/// <summary>
		/// Copy construction copies those 4 bytes and returns the destination.
		/// </summary>
		[SpecialName]
		internal static unsafe CPId* CPIdConstruct(CPId* r, CPId* P)
		{
			*(int*)r = *(int*)P;
			return r;
		}

		internal static unsafe CPId* CPIdAssign(CPId* r, CPId* P)
		{
			*(int*)r = *(int*)P;
			CPId* ptr = r;
			return ptr;
		}

		/// <summary>
		/// Compares only the two 4-byte values. Unlike CPIdEquals, it does not first test whether r
		/// and P are the same storage, which would give the same answer anyway.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool CPIdNotEquals(CPId* r, CPId* P)
		{
			bool result;
			if (*(int*)r != *(int*)P)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool CPIdNotEquals(CPId* r, void* P)
		{
			bool result;
			// Compares the stored 32-bit id against the raw pointer value, treating the id as an
			// address.
			if (!(*(int*)r == (nint)P ))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool CPIdEquals(CPId* r, void* P)
		{
			bool result;
			// The stored id is widened as an unsigned 32-bit value before it is compared with the
			// address, so an id holding -1 matches address 0xFFFFFFFF.
			if (!((nint)(uint)(*(int*)r)  != (nint)P ))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool CPIdEquals(CPId* r, CPId* P)
		{
			bool result;
			// Two ids are equal when they are the same storage or hold the same 4-byte value, so
			// comparing an id with itself never reads past the pointer check.
			if ((nint)r  != (nint)P  && *(int*)r != *(int*)P)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		internal static unsafe void* CPIdGetPointer(CPId* r)
		{
			// The id's 4-byte value is reinterpreted as an address. This holds only where pointers
			// fit in 32 bits.
			void* result = (void*)*(int*)r;
			return result;
		}

		internal static unsafe CPDateFormat* CPDateFormatAssign(CPDateFormat* r, CPDateFormat* s)
		{
			CPDateFormat* ptr = r;
			return ptr;
		}

		internal static unsafe CPFileManager* CPFileManagerAssign(CPFileManager* r, CPFileManager* s)
		{
			CPFileManager* ptr = r;
			return ptr;
		}

		internal static unsafe CPUserDefaults* CPUserDefaultsAssign(CPUserDefaults* r, CPUserDefaults* s)
		{
			CPObjectAssign((CPObject*)r, (CPObject*)s);
			// Offsets follow the wrapper layout: the base object comes first, then the string at
			// 8, then a one-byte flag at 16. All three must be copied for the assignment to be
			// complete.
			CPStringAssign((CPString*)((nint)r  + 8), (CPString*)((nint)s  + 8));
			*(byte*)((nint)r  + 16) = *(byte*)((nint)s  + 16);
			CPUserDefaults* ptr = r;
			return ptr;
		}

		/// <summary>
		/// Bit 0 of s chooses between destructing in place and destructing then releasing the
		/// memory. The original pointer is returned in both cases, even after it has been released.
		/// </summary>
		internal static unsafe void* CPUserDefaultsDelete(CPUserDefaults* r, uint s)
		{
			CPUserDefaultsDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		internal static unsafe Base64Encoding* Base64EncodingAssign(Base64Encoding* r, Base64Encoding* s)
		{
			Base64Encoding* ptr = r;
			return ptr;
		}

		/// <summary>
		/// Same contract as CPUserDefaultsDelete: OBColorDestruct always runs, and the memory goes
		/// back through delete only when bit 0 of s is 1. For example, s = 1 or 3 frees, while s =
		/// 0 or 2 does not.
		/// </summary>
		internal static unsafe void* OBColorDelete(OBColor* r, uint s)
		{
			OBColorDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		/// <summary>
		/// The channel setters store plain floats at offsets 4, 8, 12 and 16 with no range check,
		/// so values outside 0 to 1 are kept as given. ToARGB later masks such values to 8 bits.
		/// </summary>
		internal static unsafe void OBColorSetRed(OBColor* r, float RedPercentage)
		{
			*(float*)((nint)r  + 4) = RedPercentage;
		}

		internal static unsafe void OBColorSetGreen(OBColor* r, float GreenPercentage)
		{
			*(float*)((nint)r  + 8) = GreenPercentage;
		}

		internal static unsafe void OBColorSetBlue(OBColor* r, float BluePercentage)
		{
			*(float*)((nint)r  + 12) = BluePercentage;
		}

		internal static unsafe void OBColorSetAlpha(OBColor* r, float AlphaPercentage)
		{
			*(float*)((nint)r  + 16) = AlphaPercentage;
		}

		/// <summary>
		/// Sets the channels through the individual setters in red, green, blue, alpha order.
		/// ToARGB takes alpha first, so arguments passed between the two must be reordered.
		/// </summary>
		internal static unsafe void OBColorSet(OBColor* r, float Red, float Green, float Blue, float Alpha)
		{
			OBColorSetRed(r, Red);
			OBColorSetGreen(r, Green);
			OBColorSetBlue(r, Blue);
			OBColorSetAlpha(r, Alpha);
		}

		internal static float AlphaFromARGB(int ARGB)
		{
			// The mask keeps the top byte, and the byte cast discards the sign bits that an
			// arithmetic right shift of a negative int would bring in. For example, 0x80FF0000
			// gives 128 / 255 ≈ 0.502.
			float result = (float)((byte)((ARGB  & -16777216) >> 24) / 255.0);
			return result;
		}

		internal static float RedFromARGB(int ARGB)
		{
			// The mask selects bits 16 to 23. For example, 0x00FF8000 gives red 255 / 255 = 1.0.
			float result = (float)((byte)((ARGB  & 16711680) >> 16) / 255.0);
			return result;
		}

		internal static float GreenFromARGB(int ARGB)
		{
			// Bits 8 to 15 give green. For example, 0x00008000 gives 128 / 255 ≈ 0.502.
			float result = (float)((byte)((ARGB  & 65280) >> 8) / 255.0);
			return result;
		}

		internal static float BlueFromARGB(int ARGB)
		{
			// The low byte is blue. For example, 0x0000007F gives 127 / 255 ≈ 0.498.
			float result = (float)((byte)(ARGB  & 255) / 255.0);
			return result;
		}

		/// <summary>
		/// Each channel is scaled by 255, truncated and masked to 8 bits, so out-of-range inputs
		/// wrap instead of spilling into the neighbouring channel. For example, (1.0, 0.5, 0, 0)
		/// gives 0xFF7F0000, because 0.5 × 255 = 127.5 truncates to 127.
		/// </summary>
		internal static int ToARGB(float ARGBAlpha, float ARGBRed, float ARGBGreen, float ARGBBlue)
		{
			uint argb = ((uint)(ARGBAlpha * 255.0) & 255u) << 24;
			argb += ((uint)(ARGBRed * 255.0) & 255u) << 16;
			argb += ((uint)(ARGBGreen * 255.0) & 255u) << 8;
			argb += (uint)(ARGBBlue * 255.0) & 255u;
			// The unchecked cast lets an alpha of 128 or more produce a negative int, which
			// matches the ARGB int layout the *FromARGB methods expect.
			int result = (int)argb;
			return result;
		}

		internal static unsafe int OBColorGetARGB(OBColor* r)
		{
			int result = OBColorToARGB(r);
			return result;
		}

		internal static unsafe void* OBFontSpecDelete(OBFontSpec* r, uint s)
		{
			OBFontSpecDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		internal static unsafe OBFontSpec* OBFontSpecAssign(OBFontSpec* r, OBFontSpec* Font)
		{
			// Copies the name at offset 8, the size float at 4 and the style code at 16. The style
			// code is what ToXFontStyle reads.
			CPStringAssign((CPString*)((nint)r  + 8), (CPString*)((nint)Font  + 8));
			*(float*)((nint)r  + 4) = *(float*)((nint)Font  + 4);
			*(int*)((nint)r  + 16) = *(int*)((nint)Font  + 16);
			OBFontSpec* ptr = r;
			return ptr;
		}

		internal static unsafe void GdiplusDelete(void* in_pVoid)
		{
			GdipFree(in_pVoid);
		}

		internal static unsafe void* GdiplusNew(uint in_size)
		{
			// Allocation and release both go through GDI+ (GdipAlloc and GdipFree), so memory from
			// GdiplusNew must be released with GdiplusDelete or GdiplusDeleteArray, never with
			// free or delete.
			void* result = GdipAlloc(in_size);
			return result;
		}

		internal static unsafe void GdiplusDeleteArray(void* in_pVoid)
		{
			// GdiplusDelete and GdiplusDeleteArray are identical, and both hand the block back to
			// GdipFree.
			GdipFree(in_pVoid);
		}

		/// <summary>
		/// Copies the two 4-byte float fields, width at 0 and height at 4, from size into r, then
		/// returns r so the result can be passed straight on. SizeCopy, PointFCopy and PointCopy do
		/// the same for int sizes and for float and int points.
		/// </summary>
		[SpecialName]
		internal static unsafe Gdiplus.SizeF * SizeFCopy(Gdiplus.SizeF * r, Gdiplus.SizeF * size)
		{
			*(float*)r = *(float*)size;
			*(float*)((nint)r  + 4) = *(float*)((nint)size  + 4);
			return r;
		}

		[SpecialName]
		internal static unsafe Gdiplus.Size * SizeCopy(Gdiplus.Size * r, Gdiplus.Size * size)
		{
			*(int*)r = *(int*)size;
			*(int*)((nint)r  + 4) = *(int*)((nint)size  + 4);
			return r;
		}

		[SpecialName]
		internal static unsafe Gdiplus.PointF * PointFCopy(Gdiplus.PointF * r, Gdiplus.PointF * point)
		{
			*(float*)r = *(float*)point;
			*(float*)((nint)r  + 4) = *(float*)((nint)point  + 4);
			return r;
		}

		[SpecialName]
		internal static unsafe Gdiplus.Point * PointCopy(Gdiplus.Point * r, Gdiplus.Point * point)
		{
			*(int*)r = *(int*)point;
			*(int*)((nint)r  + 4) = *(int*)((nint)point  + 4);
			return r;
		}

		internal static unsafe Gdiplus.Status ImageSetStatus(Gdiplus.Image* r, Gdiplus.Status status)
		{
            Gdiplus.Status result;
            // Only a non-Ok status is recorded at offset 8. An earlier error therefore survives
            // later successful calls until ImageGetLastStatus reads it.
            if (status != Gdiplus.Status.Ok)
			{
				*(int*)((nint)r  + 8) = (int)status;
				result = status;
			}
			else
			{
				result = status;
			}
			return result;
		}

		/// <summary>
		/// The wrapper holds the native format pointer at offset 0 and a status at offset 4.
		/// Zeroing offset 0 first means a failed clone leaves a null native pointer rather than
		/// stale data. Unlike ImageSetStatus, the clone's status is stored even when it is Ok.
		/// </summary>
		[SpecialName]
		internal static unsafe Gdiplus.StringFormat * StringFormatCopy(Gdiplus.StringFormat * r, Gdiplus.StringFormat * source)
		{
			*(int*)r = 0;
			*(int*)((nint)r  + 4) = (int)GdipCloneStringFormat((Gdiplus.GpStringFormat*)*(int*)source , (Gdiplus.GpStringFormat**)r);
			return r;
		}

		/// <summary>
		/// The native path pointer is kept in the first 4 bytes of the wrapper, with the status
		/// slot right after it at offset 4.
		/// </summary>
		internal static unsafe void GraphicsPathSetNativePath(Gdiplus.GraphicsPath* r, GpPath* nativePath)
		{
			*(int*)r = (int)nativePath;
		}

		internal static unsafe Gdiplus.Status GraphicsPathSetStatus(Gdiplus.GraphicsPath* r, Gdiplus.Status status)
		{
            Gdiplus.Status result;
            // Same rule as ImageSetStatus: only failures overwrite the stored status at offset 4.
            if (status != Gdiplus.Status.Ok)
			{
				*(int*)((nint)r  + 4) = (int)status;
				result = status;
			}
			else
			{
				result = status;
			}
			return result;
		}

		internal static unsafe Gdiplus.Status ImageSave(Gdiplus.Image* r, char* filename, _GUID* clsidEncoder, Gdiplus.EncoderParameters* encoderParams)
		{
			// The native image pointer lives at offset 4 of the wrapper. The save status goes
			// through ImageSetStatus so a failure is kept for ImageGetLastStatus.
			Gdiplus.Status result = ImageSetStatus(r, GdipSaveImageToFile((GpImage*)*(int*)((nint)r  + 4), filename, clsidEncoder, encoderParams));
			return result;
		}

		internal static unsafe Gdiplus.Status ImageGetLastStatus(Gdiplus.Image* r)
		{
			// Read and clear: the stored status is reset to Ok, so a second call returns Ok unless
			// a new error occurred in between.
			Gdiplus.Status result = (Gdiplus.Status)(*(int*)((nint)r  + 8) );
			*(int*)((nint)r  + 8) = 0;
			return result;
		}

		/// <summary>
		/// ImageSave reads the native pointer back from this same offset 4, so the native image
		/// must be set here before any save.
		/// </summary>
		internal static unsafe void ImageSetNativeImage(Gdiplus.Image* r, GpImage* nativeImage)
		{
			*(int*)((nint)r  + 4) = (int)nativeImage;
		}

		/// <summary>
		/// Gives the number of encoders and the byte size that GetImageEncoders needs for its
		/// buffer. That size covers the codec entries and the strings they point to, so it is
		/// larger than the count times the size of one entry.
		/// </summary>
		internal static unsafe Gdiplus.Status GetImageEncodersSize(uint* numEncoders, uint* size)
		{
			Gdiplus.Status result = GdipGetImageEncodersSize(numEncoders, size);
			return result;
		}

		internal static unsafe Gdiplus.Status GetImageEncoders(uint numEncoders, uint size, Gdiplus.ImageCodecInfo* encoders)
		{
			Gdiplus.Status result = GdipGetImageEncoders(numEncoders, size, encoders);
			return result;
		}

		internal static unsafe void* OBImageDelete(OBImage* r, uint s)
		{
			OBImageDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		internal static void ReleaseGdiplus()
		{
			// Each call undoes one earlier increment of gdiplusReferenceCount. A call made with
			// the count already at 0 takes it to -1, and shutdown is then skipped.
			gdiplusReferenceCount--;
			// Shutdown happens only when the count drops to exactly 0, and the token is cleared
			// afterwards.
			if (gdiplusReferenceCount == 0)
			{
				GdiplusShutdown(gdiplusToken);
				gdiplusToken = 0u;
			}
		}

		internal static unsafe void* OBPointDelete(OBPoint* r, uint s)
		{
			OBPointDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		/// <summary>
		/// Only x and y, doubles at offsets 8 and 16, are copied. The first 8 bytes of r are left
		/// as they are.
		/// </summary>
		internal static unsafe OBPoint* OBPointAssign(OBPoint* r, OBPoint* Point)
		{
			*(double*)((nint)r  + 8) = *(double*)((nint)Point  + 8);
			*(double*)((nint)r  + 16) = *(double*)((nint)Point  + 16);
			OBPoint* ptr = r;
			return ptr;
		}

		/// <summary>
		/// Returns its input unchanged, so 2.0 stays 2.0. The centre helpers use it for their
		/// divisor.
		/// </summary>
		internal static double ToOBCoordinate(double Coordinate)
		{
			double result = Coordinate;
			return result;
		}

		internal static unsafe void* OBRectDelete(OBRect* r, uint s)
		{
			OBRectDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		internal static unsafe double OBRectGetRight(OBRect* r)
		{
			// Right edge = x (offset 16) + width (offset 40). For example, x 10 and width 5 give
			// 15.
			double result = *(double*)((nint)r  + 16) + *(double*)((nint)r  + 40);
			return result;
		}

		internal static unsafe double OBRectGetBottom(OBRect* r)
		{
			// Bottom edge = y (offset 24) + height (offset 48).
			double result = *(double*)((nint)r  + 24) + *(double*)((nint)r  + 48);
			return result;
		}

		internal static unsafe double OBRectGetCenterX(OBRect* r)
		{
			// Precedence makes this x + (width / 2), which is the horizontal midpoint. For x 10
			// and width 6, the centre is 13.
			double result = *(double*)((nint)r  + 16) + *(double*)((nint)r  + 40) / ToOBCoordinate(2.0);
			return result;
		}

		internal static unsafe double OBRectGetCenterY(OBRect* r)
		{
			// The same rule applies on the vertical axis. For y 4 and height 10, the centre is 9.
			double result = *(double*)((nint)r  + 24) + *(double*)((nint)r  + 48) / ToOBCoordinate(2.0);
			return result;
		}

		/// <summary>
		/// x, y, width and height are doubles at offsets 16, 24, 40 and 48. The drawing helpers
		/// build each XRect from these four getters.
		/// </summary>
		internal static unsafe double OBRectGetX(OBRect* r)
		{
			double result = *(double*)((nint)r  + 16);
			return result;
		}

		internal static unsafe double OBRectGetY(OBRect* r)
		{
			double result = *(double*)((nint)r  + 24);
			return result;
		}

		internal static unsafe double OBRectGetWidth(OBRect* r)
		{
			double result = *(double*)((nint)r  + 40);
			return result;
		}

		internal static unsafe double OBRectGetHeight(OBRect* r)
		{
			double result = *(double*)((nint)r  + 48);
			return result;
		}

		internal static unsafe void* OBSizeDelete(OBSize* r, uint s)
		{
			OBSizeDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		/// <summary>
		/// PDFPoint is handled as an OBPoint through a pointer cast, so it must begin with the
		/// OBPoint layout. The same holds for PDFSize, PDFRect, PDFFont, PDFColor and PDFImage
		/// below.
		/// </summary>
		internal static unsafe void PDFPointDestruct(PDFPoint* r)
		{
			OBPointDestruct((OBPoint*)r);
		}

		internal static unsafe PDFPoint* PDFPointAssign(PDFPoint* r, PDFPoint* s)
		{
			OBPointAssign((OBPoint*)r, (OBPoint*)s);
			PDFPoint* ptr = r;
			return ptr;
		}

		internal static unsafe void* PDFPointDelete(PDFPoint* r, uint s)
		{
			PDFPointDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		internal static unsafe void PDFSizeDestruct(PDFSize* r)
		{
			OBSizeDestruct((OBSize*)r);
		}

		internal static unsafe void PDFRectDestruct(PDFRect* r)
		{
			OBRectDestruct((OBRect*)r);
		}

		internal static unsafe PDFRect* PDFRectAssign(PDFRect* r, PDFRect* s)
		{
			OBRectAssign((OBRect*)r, (OBRect*)s);
			PDFRect* ptr = r;
			return ptr;
		}

		internal static unsafe void* PDFRectDelete(PDFRect* r, uint s)
		{
			PDFRectDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		internal static unsafe PDFFont* PDFFontAssign(PDFFont* r, PDFFont* s)
		{
			OBFontSpecAssign((OBFontSpec*)r, (OBFontSpec*)s);
			PDFFont* ptr = r;
			return ptr;
		}

		internal static unsafe PDFColor* PDFColorAssign(PDFColor* r, PDFColor* s)
		{
			OBColorAssign((OBColor*)r, (OBColor*)s);
			PDFColor* ptr = r;
			return ptr;
		}

		internal static unsafe void* PDFColorDelete(PDFColor* r, uint s)
		{
			PDFColorDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		internal static unsafe void* PDFPolygonInfoDelete(PDFPolygonInfo* r, uint s)
		{
			PDFPolygonInfoDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		internal static unsafe PDFSupport.PDF* PDFAssign(PDFSupport.PDF* r, PDFSupport.PDF* s)
		{
			PDFSupport.PDF* ptr = r;
			return ptr;
		}

		internal static unsafe void* PDFDelete(PDFSupport.PDF* r, uint s)
		{
			PDFDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		internal static unsafe void PDFPrepare(PDFSupport.PDF* r)
		{
		}

		internal static unsafe void PDFFinish(PDFSupport.PDF* r)
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool PDFGetDisableScaling(PDFSupport.PDF* r)
		{
			bool result = false;
			return result;
		}

		internal static unsafe void PDFSetDisableScaling(PDFSupport.PDF* r, [MarshalAs(UnmanagedType.U1)] bool DisableScaling)
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool PDFDocumentWinCreateDocument(PDFManager.PDFDocumentWin* r)
		{
			// Any exception makes the result false. This includes one from the PdfDocument
			// constructor, and one from a document slot that was never constructed, whose zero
			// handle cannot be converted.
			bool result = true;
			try
			{
				// The document slot at offset 8 must already hold a constructed handle, because
				// Assign only retargets it.
				DocumentRootAssign((be*)((nint)r  + 8), new PdfDocument());
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Landscape is stored as an int, 1 or 0, at offset 52, and nothing else is changed here.
		/// </summary>
		internal static unsafe void PDFDocumentWinSetLandscape(PDFManager.PDFDocumentWin* r, [MarshalAs(UnmanagedType.U1)] bool IsLandscape)
		{
			*(int*)((nint)r  + 52) = (IsLandscape ? 1 : 0);
		}

		internal static unsafe void PDFDocumentWinSetClipRegion(PDFManager.PDFDocumentWin* r, PDFRect* ClipRegion)
		{
			// The clip region is copied into the document's own rectangle at offset 112, so the
			// caller's rectangle may be released afterwards.
			PDFRectAssign((PDFRect*)((nint)r  + 112), ClipRegion);
		}

		internal static unsafe int PDFDocumentWinGetPageCount(PDFManager.PDFDocumentWin* r)
		{
			int result = *(int*)((nint)r  + 168);
			return result;
		}

		/// <summary>
		/// Adds 1 to the count at offset 168 in place. For example, three calls after a reset give
		/// 3.
		/// </summary>
		internal static unsafe void PDFDocumentWinIncrementPageCount(PDFManager.PDFDocumentWin* r)
		{
			*(int*)((nint)r  + 168) = *(int*)((nint)r  + 168) + 1;
		}

		/// <summary>
		/// Sets the count back to 0, so the next increment gives 1.
		/// </summary>
		internal static unsafe void PDFDocumentWinResetPageCount(PDFManager.PDFDocumentWin* r)
		{
			*(int*)((nint)r  + 168) = 0;
		}

		internal static unsafe void PDFDocumentWinCreateGraphics(PDFManager.PDFDocumentWin* r)
		{
			// Graphics are created only once a page exists. Without a page, the graphics slot
			// keeps its previous target, which may be null.
			if (PageRootGet((bf*)((nint)r  + 12)) != null)
			{
				GraphicsRootAssign((bg*)((nint)r  + 16), XGraphics.FromPdfPage(PageRootGet((bf*)((nint)r  + 12))));
			}
		}

		/// <summary>
		/// Any value is stored here, including 0 or a negative width. PDFDocumentWinStrokeRect
		/// replaces it with 1.0 at the next stroke, so 150 is stored now and becomes 1.0 then.
		/// </summary>
		internal static unsafe void PDFDocumentWinSetLineWidth(PDFManager.PDFDocumentWin* r, double lineWidth)
		{
			*(double*)((nint)r  + 176) = lineWidth;
		}

		internal static unsafe void PDFDocumentWinSetDash(PDFManager.PDFDocumentWin* r, [MarshalAs(UnmanagedType.U1)] bool bDashOn)
		{
            XDashStyle value;
            if (bDashOn)
			{
				value = XDashStyle.Dash;
			}
			else
			{
				value = XDashStyle.Solid;
			}
			// The dash choice is stored as a boxed XDashStyle in the slot at offset 48, which
			// PDFDocumentWinStrokeRect reads back.
			DashStyleRootAssign((bl*)((nint)r  + 48), value);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool PDFDocumentWinStrokeRect(PDFManager.PDFDocumentWin* r, PDFRect* drawingRect, [MarshalAs(UnmanagedType.U1)] bool isRounded)
		{
			XPen pen = null;
			Enum dashStyle = null;
			bool result = true;
			try
			{
				// The pen colour comes from the slot at offset 40 as a boxed value. If that slot
				// holds null, the (XColor) unboxing below throws and the method returns false.
				object penColor = ColorRootGet((bj*)((nint)r  + 40));
				// Widths that are not strictly between 0 and 100 are replaced by 1.0 and written
				// back into the document's state, so the clamp persists for later strokes. NaN
				// fails both comparisons and is replaced too.
				if (!(*(double*)((nint)r  + 176) > 0.0) || !(*(double*)((nint)r  + 176) < 100.0))
				{
					*(double*)((nint)r  + 176) = 1.0;
				}
				pen = new XPen((XColor)penColor, *(double*)((nint)r  + 176));
				dashStyle = DashStyleRootGet((bl*)((nint)r  + 48));
				// A null dash style leaves the pen at its default instead of failing on the
				// unboxing cast.
				if (dashStyle != null)
				{
					pen.DashStyle = (XDashStyle)dashStyle;
				}
				// rect is used only by the square-cornered branch. The rounded branch passes the
				// four values directly.
				XRect rect = new XRect(OBRectGetX((OBRect*)drawingRect), OBRectGetY((OBRect*)drawingRect), OBRectGetWidth((OBRect*)drawingRect), OBRectGetHeight((OBRect*)drawingRect));
				// With no graphics attached, nothing is drawn and the method still reports
				// success.
				if (GraphicsRootGet((bg*)((nint)r  + 16)) != null)
				{
					if (isRounded)
					{
						// Rounded rectangles always use a fixed corner ellipse of 10 by 5 units,
						// regardless of rectangle size.
						GraphicsRootDeref((bg*)((nint)r  + 16)).DrawRoundedRectangle(pen, OBRectGetX((OBRect*)drawingRect), OBRectGetY((OBRect*)drawingRect), OBRectGetWidth((OBRect*)drawingRect), OBRectGetHeight((OBRect*)drawingRect), 10.0, 5.0);
					}
					else
					{
						GraphicsRootDeref((bg*)((nint)r  + 16)).DrawRectangle(pen, rect);
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool PDFDocumentWinFillRect(PDFManager.PDFDocumentWin* r, PDFRect* drawingRect)
		{
			// As in the stroke helper, the result stays true when no graphics are attached, so
			// true does not prove that anything was drawn.
			bool result = true;
			try
			{
				XRect rect = new XRect(OBRectGetX((OBRect*)drawingRect), OBRectGetY((OBRect*)drawingRect), OBRectGetWidth((OBRect*)drawingRect), OBRectGetHeight((OBRect*)drawingRect));
				// The brush comes from the slot at offset 44. If that slot's target is null, the
				// draw call throws and the catch turns it into false.
				if (GraphicsRootGet((bg*)((nint)r  + 16)) != null)
				{
					GraphicsRootDeref((bg*)((nint)r  + 16)).DrawRectangle(BrushRootGet((bk*)((nint)r  + 44)), rect);
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool PDFDocumentWinFillOval(PDFManager.PDFDocumentWin* r, PDFRect* rectangleEnclosingOval)
		{
			bool result = true;
			try
			{
				// Uses the same brush slot as PDFDocumentWinFillRect. The oval is the ellipse that
				// fits inside the given rectangle.
				XRect rect = new XRect(OBRectGetX((OBRect*)rectangleEnclosingOval), OBRectGetY((OBRect*)rectangleEnclosingOval), OBRectGetWidth((OBRect*)rectangleEnclosingOval), OBRectGetHeight((OBRect*)rectangleEnclosingOval));
				if (GraphicsRootGet((bg*)((nint)r  + 16)) != null)
				{
					GraphicsRootDeref((bg*)((nint)r  + 16)).DrawEllipse(BrushRootGet((bk*)((nint)r  + 44)), rect);
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		internal static unsafe double PDFDocumentWinGetFontHeight(PDFManager.PDFDocumentWin* r)
		{
			// Unlike the PDFWin variant, this does not catch. An unset font at offset 20 throws to
			// the caller.
			double result = FontRootDeref((bh*)((nint)r  + 20)).GetHeight();
			return result;
		}

		internal static unsafe double PDFDocumentWinMeasureString(PDFManager.PDFDocumentWin* r, CPString* StringToMeasure)
		{
			// Measures with the font currently held in the slot at offset 20, the same slot
			// PDFDocumentWinGetFontHeight reads.
			double result = PDFDocumentWinMeasureString(r, StringToMeasure, FontRootGet((bh*)((nint)r  + 20)));
			return result;
		}

		/// <summary>
		/// Only the exact codes 1, 2, 3, 4 and 8 are mapped. Any other value, including combined
		/// flags such as 5 (bold plus underline), falls back to Regular.
		/// </summary>
		internal static unsafe Enum ToXFontStyle(PDFFont* InFont)
		{
			Enum result;
			switch (*(int*)((nint)InFont  + 16))
			{
			case 1:
				result = XFontStyle.Bold;
				break;
			case 2:
				result = XFontStyle.Italic;
				break;
			case 3:
				result = XFontStyle.BoldItalic;
				break;
			case 4:
				result = XFontStyle.Underline;
				break;
			case 8:
				result = XFontStyle.Strikeout;
				break;
			default:
				result = XFontStyle.Regular;
				break;
			}
			return result;
		}

		internal static unsafe be* DocumentRootConstruct(be* r, PdfDocument t)
		{
			// Each *RootConstruct pins nothing. It allocates a normal GCHandle, so the managed
			// object stays reachable from native memory, and stores the handle in the first 4
			// bytes of the slot. Every other *Root method reads the handle back from those same 4
			// bytes, so Construct must run on a slot before Assign, Get, Deref or Destruct.
			IntPtr handlePointer = (IntPtr)GCHandle.Alloc(t);
			*(int*)r = (int)handlePointer.ToPointer();
			return r;
		}

		[DebuggerStepThrough]
		internal static unsafe void DocumentRootDestruct(be* r)
		{
			// The explicit IntPtr conversion is GCHandle.FromIntPtr, which throws
			// InvalidOperationException for a zero value. Destruct on an already destructed slot
			// therefore throws rather than freeing twice.
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			// Frees the handle and zeroes the slot. A second Destruct, or any Get after this,
			// would rebuild a handle from 0, so a destructed slot must be constructed again before
			// reuse.
			handle.Free();
			*(int*)r = 0;
		}

		[DebuggerStepThrough]
		internal static unsafe be* DocumentRootAssign(be* r, PdfDocument t)
		{
			be* result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			// Assign retargets the existing handle rather than allocating a new one. Repeated
			// assignments therefore never grow the handle count, and the previous target simply
			// becomes collectable.
			handle.Target = t;
			result = (be*)r;
			return result;
		}

		/// <summary>
		/// DocumentRootDeref and DocumentRootGet read the slot the same way, and both return null
		/// while the handle's target is null.
		/// </summary>
		internal static unsafe PdfDocument DocumentRootDeref(be* r)
		{
			PdfDocument result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			result = (PdfDocument)handle.Target;
			return result;
		}

		internal static unsafe PdfDocument DocumentRootGet(be* r)
		{
			PdfDocument result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			result = (PdfDocument)handle.Target;
			return result;
		}

		internal static unsafe bf* PageRootConstruct(bf* r, PdfPage t)
		{
			// Uses the same slot scheme as the document root. PDFDocumentWin keeps its page slot
			// at offset 12, which PDFDocumentWinCreateGraphics reads.
			IntPtr handlePointer = (IntPtr)GCHandle.Alloc(t);
			*(int*)r = (int)handlePointer.ToPointer();
			return r;
		}

		[SpecialName]
		internal static unsafe bf* PageRootConstruct(bf* r, bf* s)
		{
			IntPtr value = new IntPtr(*(int*)s);
			GCHandle handle = (GCHandle)value;
			// The copy gets its own handle to the same page instead of sharing the source's
			// handle. Each slot can then be destructed independently without leaving the other
			// holding a freed handle.
			IntPtr handlePointer = (IntPtr)GCHandle.Alloc(handle.Target);
			*(int*)r = (int)handlePointer.ToPointer();
			return r;
		}

		[DebuggerStepThrough]
		internal static unsafe void PageRootDestruct(bf* r)
		{
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Free();
			*(int*)r = 0;
		}

		[DebuggerStepThrough]
		internal static unsafe bf* PageRootAssign(bf* r, PdfPage t)
		{
			bf* result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			// Retargets in place. A slot made with the copy constructor holds its own handle, so
			// it keeps the old page.
			handle.Target = t;
			result = (bf*)r;
			return result;
		}

		internal static unsafe PdfPage PageRootGet(bf* r)
		{
			PdfPage result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			result = (PdfPage)handle.Target;
			return result;
		}

		/// <summary>
		/// Graphics slot, kept at offset 16 of PDFDocumentWin. PDFDocumentWinCreateGraphics fills
		/// it through GraphicsRootAssign.
		/// </summary>
		internal static unsafe bg* GraphicsRootConstruct(bg* r, XGraphics t)
		{
			IntPtr handlePointer = (IntPtr)GCHandle.Alloc(t);
			*(int*)r = (int)handlePointer.ToPointer();
			return r;
		}

		[DebuggerStepThrough]
		internal static unsafe void GraphicsRootDestruct(bg* r)
		{
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Free();
			*(int*)r = 0;
		}

		[DebuggerStepThrough]
		internal static unsafe bg* GraphicsRootAssign(bg* r, XGraphics t)
		{
			bg* result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Target = t;
			result = (bg*)r;
			return result;
		}

		/// <summary>
		/// The drawing helpers use GraphicsRootGet for their null checks and GraphicsRootDeref for
		/// the calls. Both return the same target.
		/// </summary>
		internal static unsafe XGraphics GraphicsRootGet(bg* r)
		{
			XGraphics result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			result = (XGraphics)handle.Target;
			return result;
		}

		internal static unsafe XGraphics GraphicsRootDeref(bg* r)
		{
			XGraphics result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			result = (XGraphics)handle.Target;
			return result;
		}

		/// <summary>
		/// Font slot, at offset 20 in PDFDocumentWin and at offset 16 in PDFWin.
		/// </summary>
		internal static unsafe bh* FontRootConstruct(bh* r, XFont t)
		{
			IntPtr handlePointer = (IntPtr)GCHandle.Alloc(t);
			*(int*)r = (int)handlePointer.ToPointer();
			return r;
		}

		[DebuggerStepThrough]
		internal static unsafe void FontRootDestruct(bh* r)
		{
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Free();
			*(int*)r = 0;
		}

		[DebuggerStepThrough]
		internal static unsafe bh* FontRootAssign(bh* r, XFont t)
		{
			bh* result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Target = t;
			result = (bh*)r;
			return result;
		}

		internal static unsafe XFont FontRootGet(bh* r)
		{
			XFont result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			result = (XFont)handle.Target;
			return result;
		}

		internal static unsafe XFont FontRootDeref(bh* r)
		{
			XFont result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			result = (XFont)handle.Target;
			return result;
		}

		/// <summary>
		/// Passing an enum value as Enum boxes it, so the slot holds its own copy of the value.
		/// </summary>
		internal static unsafe bi* EnumRootConstruct(bi* r, Enum t)
		{
			IntPtr handlePointer = (IntPtr)GCHandle.Alloc(t);
			*(int*)r = (int)handlePointer.ToPointer();
			return r;
		}

		[DebuggerStepThrough]
		internal static unsafe void EnumRootDestruct(bi* r)
		{
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Free();
			*(int*)r = 0;
		}

		[DebuggerStepThrough]
		internal static unsafe bi* EnumRootAssign(bi* r, Enum t)
		{
			bi* result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Target = t;
			result = (bi*)r;
			return result;
		}

		internal static unsafe Enum EnumRootGet(bi* r)
		{
			Enum result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			result = (Enum)handle.Target;
			return result;
		}

		/// <summary>
		/// Colour slot at offset 40 of PDFDocumentWin. Passing a struct as ValueType stores a boxed
		/// copy, so later changes to the caller's XColor variable are not seen through the slot.
		/// </summary>
		internal static unsafe bj* ColorRootConstruct(bj* r, ValueType t)
		{
			IntPtr handlePointer = (IntPtr)GCHandle.Alloc(t);
			*(int*)r = (int)handlePointer.ToPointer();
			return r;
		}

		[DebuggerStepThrough]
		internal static unsafe void ColorRootDestruct(bj* r)
		{
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Free();
			*(int*)r = 0;
		}

		[DebuggerStepThrough]
		internal static unsafe bj* ColorRootAssign(bj* r, ValueType t)
		{
			bj* result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Target = t;
			result = (bj*)r;
			return result;
		}

		internal static unsafe ValueType ColorRootGet(bj* r)
		{
			ValueType result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			result = (ValueType)handle.Target;
			return result;
		}

		/// <summary>
		/// Brush slot at offset 44, read by the fill helpers for both rectangles and ovals.
		/// </summary>
		internal static unsafe bk* BrushRootConstruct(bk* r, XBrush t)
		{
			IntPtr handlePointer = (IntPtr)GCHandle.Alloc(t);
			*(int*)r = (int)handlePointer.ToPointer();
			return r;
		}

		[DebuggerStepThrough]
		internal static unsafe void BrushRootDestruct(bk* r)
		{
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Free();
			*(int*)r = 0;
		}

		[DebuggerStepThrough]
		internal static unsafe bk* BrushRootAssign(bk* r, XBrush t)
		{
			bk* result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Target = t;
			result = (bk*)r;
			return result;
		}

		internal static unsafe XBrush BrushRootGet(bk* r)
		{
			XBrush result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			result = (XBrush)handle.Target;
			return result;
		}

		/// <summary>
		/// Dash-style slot at offset 48. Both SetDash helpers write it, and
		/// PDFDocumentWinStrokeRect reads it.
		/// </summary>
		internal static unsafe bl* DashStyleRootConstruct(bl* r, Enum t)
		{
			IntPtr handlePointer = (IntPtr)GCHandle.Alloc(t);
			*(int*)r = (int)handlePointer.ToPointer();
			return r;
		}

		[DebuggerStepThrough]
		internal static unsafe void DashStyleRootDestruct(bl* r)
		{
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Free();
			*(int*)r = 0;
		}

		[DebuggerStepThrough]
		internal static unsafe bl* DashStyleRootAssign(bl* r, Enum t)
		{
			bl* result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Target = t;
			result = (bl*)r;
			return result;
		}

		internal static unsafe Enum DashStyleRootGet(bl* r)
		{
			Enum result;
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			result = (Enum)handle.Target;
			return result;
		}

		internal static unsafe void* PDFFontDelete(PDFFont* r, uint s)
		{
			PDFFontDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		internal static unsafe void* PDFImageDelete(PDFImage* r, uint s)
		{
			PDFImageDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		/// <summary>
		/// Both overloads forward to OBImageAssign. The second accepts a plain OBImage as the
		/// source, so a PDFImage can be set from either type.
		/// </summary>
		internal static unsafe PDFImage* PDFImageAssign(PDFImage* r, PDFImage* ImageIn)
		{
			OBImageAssign((OBImage*)r, (OBImage*)ImageIn);
			PDFImage* ptr = r;
			return ptr;
		}

		internal static unsafe PDFImage* PDFImageAssign(PDFImage* r, OBImage* ImageIn)
		{
			OBImageAssign((OBImage*)r, (OBImage*)ImageIn);
			PDFImage* ptr = r;
			return ptr;
		}

		internal static unsafe uint PDFPolygonInfoGetPointCount(PDFPolygonInfo* r)
		{
			// The point count is stored as an int at offset 12 and reinterpreted as unsigned, so a
			// negative stored value reads as a very large count.
			uint result = (uint)(*(int*)((nint)r  + 12) );
			return result;
		}

		internal static unsafe void* PDFSizeDelete(PDFSize* r, uint s)
		{
			PDFSizeDestruct(r);
			if ((s & 1u) != 0u)
			{
				delete(r);
			}
			void* result = (void*)r;
			return result;
		}

		internal static unsafe double PDFWinGetFontHeight(PDFManager.PDFWin* r)
		{
			double result = 0.0;
			try
			{
				// Errors such as an unset font are swallowed, and 0.0 is returned. The font slot
				// here is at offset 16, not 20 as in PDFDocumentWin.
				result = FontRootDeref((bh*)((nint)r  + 16)).GetHeight();
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Same mapping as PDFDocumentWinSetDash: true gives Dash and false gives Solid, stored in
		/// the slot at offset 48.
		/// </summary>
		internal static unsafe void PDFWinSetDash(PDFManager.PDFWin* r, [MarshalAs(UnmanagedType.U1)] bool bDashOn)
		{
			XDashStyle value;
			if (bDashOn)
			{
				value = XDashStyle.Dash;
			}
			else
			{
				value = XDashStyle.Solid;
			}
			DashStyleRootAssign((bl*)((nint)r  + 48), value);
		}

		[DebuggerStepThrough]
		internal static unsafe bj* ColorRootConstruct(bj* r)
		{
			// Creates the handle with a null target so later ColorRootAssign calls have a handle
			// to retarget. ColorRootGet returns null until then.
			IntPtr handlePointer = (IntPtr)GCHandle.Alloc(null);
			*(int*)r = (int)handlePointer.ToPointer();
			return r;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool IsInDllMain()
		{
			bool result;
			// uint.MaxValue means no DllMain notification is in progress. Any other value is the
			// reason code currently being handled.
			if (__native_dllmain_reason == uint.MaxValue)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool IsProcessAttach()
		{
			bool result;
			// Reason 1 is the Windows DLL_PROCESS_ATTACH code.
			if (__native_dllmain_reason == 1)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool IsProcessDetach()
		{
			bool result;
			// Reason 0 is the Windows DLL_PROCESS_DETACH code.
			if (__native_dllmain_reason == 0)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool IsInVcclrit()
		{
			bool result;
			// Same sentinel rule as IsInDllMain, applied to the vcclrit reason: uint.MaxValue
			// means none is in progress.
			if (__native_vcclrit_reason == uint.MaxValue)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool IsSafeToInitialize()
		{
			bool result;
			if (__native_dllmain_reason == uint.MaxValue)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			// Outside DllMain, initializing is always allowed. Inside it, initializing is allowed
			// when the vcclrit reason is set, and otherwise only when the DllMain reason is
			// neither attach (1) nor detach (0).
			if (!result)
			{
				result = true;
			}
			else
			{
				if (__native_vcclrit_reason == uint.MaxValue)
				{
					result = false;
				}
				else
				{
					result = true;
				}
				if (result)
				{
					result = true;
				}
				else
				{
					if (__native_dllmain_reason == 1)
					{
						result = false;
					}
					else
					{
						if (__native_dllmain_reason == 0)
						{
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
			}
			return result;
		}

		internal static unsafe int DefaultDomainCallback(void* cookie)
		{
			// The callback does nothing but must return 0 to report success to its caller.
			return 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool NeedsInitialization()
		{
			bool result;
			// Initialization is needed when a per-process part exists and has not run. It is also
			// needed when a native part exists, has not run, and native start-up is still
			// uninitialized. If native start-up has already left that state, the native part alone
			// does not require it.
			if ((HasPerProcess() && !initializedPerProcess) || (HasNative() && !initializedNative && __native_startup_state == __enative_startup_state.uninitialized))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool IsModuleReady()
		{
			// Ready means the default domain has been entered, and the flag is returned as is.
			bool result = enteredDefaultDomain;
			return result;
		}

		/// <summary>
		/// The Reset helpers return single pieces of start-up state to their starting values:
		/// counters to 0, flags to false and stage states to Idle.
		/// </summary>
		internal static void ResetInitialized()
		{
			initialized = 0;
		}

		internal static void ResetUninitialized()
		{
			uninitialized = 0;
		}

		internal static void ResetIsDefaultDomain()
		{
			isDefaultDomain = false;
		}

		internal static void ResetPerProcessState()
		{
			perProcessState = Progress.State.Idle;
		}

		internal static void ResetNativeState()
		{
			nativeState = Progress.State.Idle;
		}

		internal static void ResetPerAppDomainState()
		{
			perAppDomainState = Progress.State.Idle;
		}

		internal static void ResetVtableState()
		{
			vtableState = Progress.State.Idle;
		}

		internal static unsafe void InitializeDefaultAppDomain(LanguageSupport* r)
		{
			// Each start-up stage first records its own failure text, so an exception reports
			// which stage failed.
			MessageRootAssign((dl*)r, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
			RunDefaultDomainCallback();
		}

		[DebuggerStepThrough]
		internal static unsafe void RegisterUnloadEvents(LanguageSupport* r)
		{
			MessageRootAssign((dl*)r, "The C++ module failed to load during registration for the unload events.\n");
			RegisterModuleUninitializer(DomainUnload);
		}

		internal static void RunAppExitCallbacks()
		{
			_app_exit_callback();
		}

		internal static unsafe int NativeExitCallback(void* cookie)
		{
			_exit_callback();
			// Start-up flags are cleared after the exit callbacks run, so a later load sees the
			// module as not started.
			initializedPerProcess = false;
			if (initializedNativeFromModule)
			{
				// The C runtime exit runs only when that flag was set, and the native startup
				// state is reset with it.
				_cexit();
				__native_startup_state = __enative_startup_state.uninitialized;
				initializedNativeFromModule = false;
			}
			initializedNative = false;
			return 0;
		}

		[PrePrepareMethod]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		internal static void DomainUnload(object source, EventArgs arguments)
		{
			// Runs only after initialization, and the exchange lets exactly one unload through
			// even if the event fires more than once or concurrently.
			if (initialized != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
			{
				// Decrement before running the exit callbacks so the last-reference decision
				// reflects this unload alone.
				bool lastReference = Interlocked.Decrement(ref moduleReferenceCount) == 0;
				_app_exit_callback();
				if (lastReference)
				{
					UninitializeDefaultDomain();
				}
			}
		}

		[DebuggerStepThrough]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		internal static unsafe void Cleanup(LanguageSupport* r, Exception innerException)
		{
			try
			{
				bool lastReference = Interlocked.Decrement(ref moduleReferenceCount) == 0;
				RunAppExitCallbacks();
				if (lastReference)
				{
					UninitializeDefaultDomain();
				}
			}
			catch (Exception e)
			{
				// An exception during cleanup is combined with the one that triggered cleanup, so
				// neither is lost.
				ThrowNestedModuleException(innerException, e);
			}
		}

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[DebuggerStepThrough]
		internal static unsafe void Initialize(LanguageSupport* r)
		{
			bool referenceAdded = false;
			// The increment sits in a finally block of a constrained region so it cannot be
			// interrupted between the count change and the flag being set. Cleanup then runs
			// exactly when the count was raised.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				MessageRootAssign((dl*)r, "The C++ module failed to load.\n");
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					Interlocked.Increment(ref moduleReferenceCount);
					referenceAdded = true;
				}
				// The stage runner can assign a more specific message before each stage, so the
				// text thrown below names the last stage that started.
				RunStartupStages(r);
			}
			catch (Exception e)
			{
				// Only undo the reference when it was actually taken. Otherwise a failure before
				// the increment would decrement a count this call never raised.
				if (referenceAdded)
				{
					Cleanup(r, e);
				}
				// The message last assigned tells the caller which stage failed. The original
				// exception is passed along as the inner exception.
				ThrowModuleLoadException(MessageRootGet((dl*)r), e);
			}
		}

		/// <summary>
		/// The message slot is the first field of LanguageSupport and must be constructed before
		/// Initialize, because every stage message only retargets its handle.
		/// </summary>
		internal static unsafe LanguageSupport* LanguageSupportConstruct(LanguageSupport* r)
		{
			MessageRootConstruct((dl*)r);
			return r;
		}

		internal static unsafe void LanguageSupportDestruct(LanguageSupport* r)
		{
			// Frees the message handle, after which the slot reads as 0 and must be constructed
			// again before reuse.
			MessageRootDestruct((dl*)r);
		}

		[DebuggerStepThrough]
		internal static unsafe dl* MessageRootConstruct(dl* r)
		{
			// The message slot starts with a null target. MessageRootGet returns null if no stage
			// message was ever assigned.
			IntPtr handlePointer = (IntPtr)GCHandle.Alloc(null);
			*(int*)r = (int)handlePointer.ToPointer();
			return r;
		}

		[DebuggerStepThrough]
		internal static unsafe void MessageRootDestruct(dl* r)
		{
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Free();
			*(int*)r = 0;
		}

		[DebuggerStepThrough]
		internal static unsafe dl* MessageRootAssign(dl* r, string t)
		{
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			handle.Target = t;
			return r;
		}

		internal static unsafe string MessageRootGet(dl* r)
		{
			IntPtr value = new IntPtr(*(int*)r);
			GCHandle handle = (GCHandle)value;
			return (string)handle.Target;
		}

		[DebuggerStepThrough]
		internal static unsafe ValueType GetLockHandle()
		{
			// A null stored handle means no lock is registered, and null is returned instead of a
			// boxed GCHandle.
			if (lockHandle != null)
			{
				IntPtr value = new IntPtr(lockHandle);
				return GCHandle.FromIntPtr(value);
			}
			return null;
		}

		[DebuggerStepThrough]
		internal static unsafe void SetLockObject(object value)
		{
			lockHandle = null;
			AllocateLockHandle(value);
		}

		[DebuggerStepThrough]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool IsLockCreated()
		{
			bool result;
			// Whether a lock exists is judged only by GetLockObject returning a non-null object.
			if (GetLockObject() == null)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		[DebuggerStepThrough]
		internal static unsafe void AddLockReference()
		{
			// The first reference creates the lock object and restarts the count at 0 before
			// incrementing, so the count always starts at 1 for a new lock.
			if (!IsLockCreated())
			{
				object value = new object();
				lockHandle = null;
				AllocateLockHandle(value);
				lockReferenceCount = 0;
			}
			lockReferenceCount++;
		}

		[DebuggerStepThrough]
		internal static void RemoveLockReference()
		{
			// The lock object is dropped when the count reaches 0. A release without a matching
			// add drives the count negative, and the drop is then never reached.
			lockReferenceCount--;
			if (lockReferenceCount == 0)
			{
				FreeLockHandle();
			}
		}

		[DebuggerStepThrough]
		internal static void EnterLock()
		{
			// With no lock, GetLockObject gives null, and Monitor.Enter then throws
			// ArgumentNullException.
			Monitor.Enter(GetLockObject());
		}

		[DebuggerStepThrough]
		internal static void ExitLock()
		{
			// Monitor.Exit throws SynchronizationLockException when the calling thread does not
			// hold the lock, so each ExitLock must follow an EnterLock on the same thread.
			Monitor.Exit(GetLockObject());
		}

		[DebuggerStepThrough]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool TryEnterLock()
		{
			bool result = false;
			// These Try variants do nothing and return false when no lock exists, unlike EnterLock
			// and ExitLock, which use the lock unconditionally.
			if (IsLockCreated())
			{
				Monitor.Enter(GetLockObject());
				result = true;
			}
			return result;
		}

		[DebuggerStepThrough]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool TryExitLock()
		{
			bool result = false;
			if (IsLockCreated())
			{
				Monitor.Exit(GetLockObject());
				result = true;
			}
			return result;
		}

		[DebuggerStepThrough]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool EnsureLock()
		{
			// Each call adds one reference, so every EnsureLock must be balanced by a ReleaseLock.
			// For example, two EnsureLock calls need two ReleaseLock calls before the lock is
			// dropped.
			AddLockReference();
			return IsLockCreated();
		}

		[DebuggerStepThrough]
		internal static void ReleaseLock()
		{
			// Identical to RemoveLockReference: the count drops by 1, and the handle is freed only
			// at exactly 0.
			lockReferenceCount--;
			if (lockReferenceCount == 0)
			{
				FreeLockHandle();
			}
		}

		[DebuggerStepThrough]
		internal static unsafe int _initatexit_m()
		{
			// created holds true, so the test below asks whether EnsureLock reported a lock.
			bool created = true;
			int result = 0;
			// The list is set up only when the lock exists. Otherwise this returns 0 and leaves
			// the list pointers unchanged.
			if (EnsureLock() == created)
			{
				// 128 bytes hold 32 four-byte entries, matching the list size of 32 set below.
				// Begin equal to end means the exit list is empty.
				IntPtr pv = Marshal.AllocHGlobal(128);
				// The table address is kept only in encoded form, so it must be decoded before
				// use.
				__onexitbegin_m = (delegate*<void>*)_encode_pointer((void*)pv);
				__onexitend_m = __onexitbegin_m;
				__exit_list_size_m = 32u;
				result = 1;
			}
			return result;
		}

		[DebuggerStepThrough]
		internal static unsafe int _initatexit_app_domain()
		{
			bool created = true;
			if (EnsureLock() == created)
			{
				// Same 128-byte, 32-entry table as in _initatexit_m, kept in the app-domain
				// variables instead.
				IntPtr pv = Marshal.AllocHGlobal(128);
				__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer((void*)pv);
				__onexitend_app_domain = __onexitbegin_app_domain;
				__exit_list_size_app_domain = 32u;
			}
			// Unlike _initatexit_m, this reports 1 even when the lock could not be ensured.
			return 1;
		}

		[DebuggerStepThrough]
		internal static ModuleHandle GetThisModuleHandle()
		{
			// Handle of the module that contains ThisModule. ResolveFunctionPointer uses it to
			// turn method tokens into entry points.
			return typeof(ThisModule).Module.ModuleHandle;
		}

		[DebuggerStepThrough]
		internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
		{
			// The value passed in is a metadata method token, not a callable address. It is
			// resolved against this module to get the real entry point.
			IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
			return (delegate*<void*>)(void*)functionPointer;
		}


		/// <summary>
		/// Set to 1 by the first DomainUnload through Interlocked.Exchange, and back to 0 by
		/// ResetUninitialized. FixedAddressValueType keeps each of these statics at one address for
		/// the life of the domain, so native code can hold pointers to them.
		/// </summary>
		[FixedAddressValueType]
		internal static int uninitialized;

		/// <summary>
		/// Each stage state returns to Idle through its own Reset helper.
		/// </summary>
		[FixedAddressValueType]
		internal static Progress.State vtableState;

		[FixedAddressValueType]
		internal static bool isDefaultDomain;

		[FixedAddressValueType]
		internal static Progress.State nativeState;

		/// <summary>
		/// Must be nonzero for DomainUnload to do any work. ResetInitialized sets it to 0.
		/// </summary>
		[FixedAddressValueType]
		internal static int initialized;

		[FixedAddressValueType]
		internal static Progress.State perProcessState;

		[FixedAddressValueType]
		internal static Progress.State perAppDomainState;

		/// <summary>
		/// Capacity of the app-domain exit table in entries, which is 32 after
		/// _initatexit_app_domain.
		/// </summary>
		[FixedAddressValueType]
		internal static uint __exit_list_size_app_domain;

		/// <summary>
		/// Begin and end of that table, both stored in encoded form. Begin equal to end means no
		/// callbacks are registered.
		/// </summary>
		[FixedAddressValueType]
		internal unsafe static void* __onexitbegin_app_domain;

		[FixedAddressValueType]
		internal unsafe static void* __onexitend_app_domain;

		/// <summary>
		/// Raw GCHandle value of the lock object. Null means no lock is registered, and
		/// GetLockHandle then returns null.
		/// </summary>
		[FixedAddressValueType]
		internal unsafe static void* lockHandle;

		/// <summary>
		/// Counts outstanding lock references. The lock is dropped when the count returns to
		/// exactly 0.
		/// </summary>
		[FixedAddressValueType]
		internal static int lockReferenceCount;
	}
}
