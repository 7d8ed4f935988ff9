/*
 * Brings the module up and implements the native value types that the PDF bridge passes around by
 * pointer. The static constructor hands a LanguageSupport to Initialize. RunStartupStages runs the
 * native, per-process and per-appdomain stages in order, and before each stage it sets the failure
 * message for that stage. The exit callbacks drain encoded lists of function pointers from the
 * last slot back to the first. Every struct helper reads and writes fields at fixed byte offsets,
 * so any offset change must match the struct's declared size and every other helper. The PDF types
 * reuse the OB code by casting pointers, and GDI+ is reference-counted across AcquireGdiplus
 * calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Gdiplus;
using PDFManager;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using b;

namespace ObsoleteBridge
{
	/// <summary>
	/// Module1's fields, the destructors and assignments of the native value types, the module's start-up
	/// stages and exit lists, and the starts and setters of the PDF document and window.
	/// </summary>
	internal partial class Module1
	{
		/// <summary>
		/// The module's own start: a C++/CLI module runs its start-up from the module constructor.
		/// </summary>
		unsafe static Module1()
		{
			LanguageSupport languageSupport;
			LanguageSupportConstruct(&languageSupport);
			try
			{
				Initialize(&languageSupport);
			}
			finally
			{
				// This runs in finally, so the LanguageSupport is destroyed even when Initialize
				// throws.
				LanguageSupportDestruct(&languageSupport);
			}
		}

		/// <summary>
		/// The native and per-process stages run only in the default appdomain. Elsewhere,
		/// default-domain set-up runs only when NeedsInitialization returns true. The per-appdomain
		/// stage runs in every domain. Because the failure text is assigned just before each stage
		/// starts, a stage that throws leaves its own message in place.
		/// </summary>
		internal unsafe static void RunStartupStages(LanguageSupport* r)
		{
			isDefaultDomain = AppDomain.CurrentDomain.IsDefaultAppDomain();
			if (isDefaultDomain)
			{
				enteredDefaultDomain = true;
				MessageRootAssign((dl*)r, "The C++ module failed to load during native initialization.\n");
				nativeState = Progress.State.Started;
				initializedNative = true;
				// This guard moves native start-up from uninitialized to initialized only once. On
				// any later pass the state reads initialized and the block is skipped.
				if (__native_startup_state == __enative_startup_state.uninitialized)
				{
					__native_startup_state = __enative_startup_state.initializing;
					__native_startup_state = __enative_startup_state.initialized;
					initializedNativeFromModule = true;
				}
				nativeState = Progress.State.Completed;
				MessageRootAssign((dl*)r, "The C++ module failed to load during process initialization.\n");
				perProcessState = Progress.State.Started;
				initializedPerProcess = true;
				_initatexit_m();
				perProcessState = Progress.State.Completed;
			}
			else if (NeedsInitialization())
			{
				InitializeDefaultAppDomain(r);
			}
			MessageRootAssign((dl*)r, "The C++ module failed to load during appdomain initialization.\n");
			perAppDomainState = Progress.State.Started;
			_initatexit_app_domain();
			perAppDomainState = Progress.State.Completed;
			// initialized is set only after every stage has completed and before unload handlers
			// are registered, so if any stage throws it stays 0.
			initialized = 1;
			RegisterUnloadEvents(r);
		}

		/// <summary>
		/// Per-process start-up exists here: the exit lists.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool HasPerProcess()
		{
			return true;
		}

		/// <summary>
		/// Native initializers do not exist here; the native code lives in other libraries.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool HasNative()
		{
			return false;
		}

		internal unsafe static void RunDefaultDomainCallback()
		{
			DefaultDomainCallback(null);
		}

		internal unsafe static void UninitializeDefaultDomain()
		{
			if (IsModuleReady())
			{
				NativeExitCallback(null);
			}
		}

		/// <summary>
		/// GCHandle.Alloc makes a normal handle, which keeps value reachable until FreeLockHandle.
		/// Only the handle's raw pointer is stored.
		/// </summary>
		internal unsafe static void AllocateLockHandle(object value)
		{
			lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
		}

		internal unsafe static object GetLockObject()
		{
			// A lock that was never allocated, or has already been freed, reads as null.
			if (lockHandle == null)
			{
				return null;
			}
			return GCHandle.FromIntPtr(new IntPtr(lockHandle)).Target;
		}

		/// <summary>
		/// This must follow AllocateLockHandle, because with lockHandle null GCHandle.FromIntPtr
		/// receives IntPtr.Zero and throws. Nulling the handle afterwards makes GetLockObject
		/// return null.
		/// </summary>
		internal unsafe static void FreeLockHandle()
		{
			GCHandle.FromIntPtr(new IntPtr(lockHandle)).Free();
			lockHandle = null;
		}

		/// <summary>
		/// Drains the per-process exit list, which is kept in the _m fields.
		/// </summary>
		internal unsafe static void _exit_callback()
		{
			RunExitList(ref __onexitbegin_m, ref __onexitend_m, ref __exit_list_size_m);
		}

		/// <summary>
		/// Drains the per-appdomain exit list, which is kept in the _app_domain fields.
		/// </summary>
		internal unsafe static void _app_exit_callback()
		{
			RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain);
		}

		/// <summary>
		/// Runs an exit list from its last entry to its first, frees it and releases the lock reference
		/// that setting it up took. Begin and end are kept encoded.
		/// </summary>
		private unsafe static void RunExitList(ref void* begin, ref void* end, ref uint size)
		{
			// A list that was never set up has a null begin, so the code skips straight to
			// ReleaseLock, which runs in both cases.
			if (begin != null)
			{
				void** first = (void**)_decode_pointer(begin);
				void** entry = (void**)_decode_pointer(end);
				// Slots are called from the highest down. With three entries the loop calls
				// first[2], then first[1], then first[0], and it stops once entry reaches first.
				while (entry > first)
				{
					entry--;
					((delegate*<void>)*entry)();
				}
				// The block is released with FreeHGlobal, so it must have come from AllocHGlobal.
				// Clearing begin, end and size means a second run only calls ReleaseLock.
				Marshal.FreeHGlobal((IntPtr)first);
				begin = null;
				end = null;
				size = 0u;
			}
			ReleaseLock();
		}

		internal unsafe static void OBColorDestruct(OBColor* r)
		{
		}

		/// <summary>
		/// A PDFColor has OBColor's layout and owns nothing, so it is destroyed through the empty
		/// OBColor destructor.
		/// </summary>
		internal unsafe static void PDFColorDestruct(PDFColor* r)
		{
			OBColorDestruct((OBColor*)r);
		}

		/// <summary>
		/// Copies the four channel floats at bytes 4 to 16 and leaves bytes 0 to 3 of r as they
		/// were.
		/// </summary>
		internal unsafe static OBColor* OBColorAssign(OBColor* r, OBColor* s)
		{
			*(float*)((nint)r  + 4) = *(float*)((nint)s  + 4);
			*(float*)((nint)r  + 8) = *(float*)((nint)s  + 8);
			*(float*)((nint)r  + 12) = *(float*)((nint)s  + 12);
			*(float*)((nint)r  + 16) = *(float*)((nint)s  + 16);
			return r;
		}

		internal unsafe static int OBColorToARGB(OBColor* r)
		{
			// Alpha at byte 16 is passed first, followed by red, green and blue. ToARGB scales
			// each by 255 and truncates, so red 1, green 0.25, blue 0 and alpha 0.5 give
			// 0x7FFF3F00.
			return ToARGB(*(float*)((nint)r  + 16), *(float*)((nint)r  + 4), *(float*)((nint)r  + 8), *(float*)((nint)r  + 12));
		}

		internal unsafe static void OBFontSpecDestruct(OBFontSpec* r)
		{
			// The name CPString at byte 8 is the only member torn down here. The size and the
			// style are plain numbers.
			CPStringDestruct((CPString*)((nint)r  + 8));
		}

		internal unsafe static void PDFFontDestruct(PDFFont* r)
		{
			OBFontSpecDestruct((OBFontSpec*)r);
		}

		internal unsafe static void OBPointDestruct(OBPoint* r)
		{
		}

		internal unsafe static void OBSizeDestruct(OBSize* r)
		{
		}

		internal unsafe static void PDFPolygonInfoDestruct(PDFPolygonInfo* r)
		{
		}

		internal unsafe static void PDFDestruct(PDFSupport.PDF* r)
		{
		}

		/// <summary>
		/// Members are destroyed in reverse layout order: the size at byte 32 first, then the point
		/// at byte 8.
		/// </summary>
		internal unsafe static void OBRectDestruct(OBRect* r)
		{
			OBSizeDestruct((OBSize*)((nint)r  + 32));
			OBPointDestruct((OBPoint*)((nint)r  + 8));
		}

		/// <summary>
		/// The point is copied through OBPointAssign, then width and height as the doubles at bytes
		/// 40 and 48. Bytes 0 to 7 and 32 to 39 of r are left as they were.
		/// </summary>
		internal unsafe static OBRect* OBRectAssign(OBRect* r, OBRect* s)
		{
			OBPointAssign((OBPoint*)((nint)r  + 8), (OBPoint*)((nint)s  + 8));
			*(double*)((nint)r  + 40) = *(double*)((nint)s  + 40);
			*(double*)((nint)r  + 48) = *(double*)((nint)s  + 48);
			return r;
		}

		internal unsafe static void OBImageDestruct(OBImage* r)
		{
			// A null pointer, as in a zeroed OBImage, is skipped. The field is not cleared, so a
			// caller that reuses the struct must reset it, as OBImageAssign does.
			if (*(GpImage**)((nint)r  + 8) != null)
			{
				GdipDisposeImage(*(GpImage**)((nint)r  + 8));
			}
		}

		internal unsafe static OBImage* OBImageAssign(OBImage* r, OBImage* s)
		{
			// Self-assignment is skipped, because disposing r first would destroy the very image
			// about to be cloned. The tests check that the pointer stays the same.
			if (r != s)
			{
				OBImageDestruct(r);
				*(GpImage**)((nint)r  + 8) = null;
				// The target receives its own GDI+ clone, so each OBImage disposes a separate
				// image.
				GdipCloneImage(*(GpImage**)((nint)s  + 8), (GpImage**)((nint)r  + 8));
			}
			return r;
		}

		internal unsafe static void PDFImageDestruct(PDFImage* r)
		{
			OBImageDestruct((OBImage*)r);
		}

		internal unsafe static double PDFDocumentWinMeasureString(PDFDocumentWin* r, CPString* StringToMeasure, XFont font)
		{
			// Only the width is returned. The graphics slot at byte 16 starts null from
			// PDFDocumentWinConstruct, so graphics must be set first; the example does this by
			// starting a page.
			return GraphicsRootGet((bg*)((nint)r  + 16)).MeasureString(CPStringGetText(StringToMeasure), font).Width;
		}

		/// <summary>
		/// The text of a CPString, read through its UTF-16 data.
		/// </summary>
		internal unsafe static string CPStringGetText(CPString* r)
		{
			CPData data;
			CPStringGetData(r, &data);
			// new string reads up to the first zero char and copies the characters, so the data
			// can be destroyed straight afterwards.
			string result = new string(CPDataWideChars(&data));
			CPDataDestruct(&data);
			return result;
		}

		/// <summary>
		/// Zeroes all 56 bytes, then writes x and y into the point at byte 8 and width and height
		/// into the size at byte 32. For example, (60, 240, 220, 120) lands at bytes 16, 24, 40 and
		/// 48.
		/// </summary>
		internal static unsafe OBRect* OBRectConstruct(OBRect* r, double x, double y, double width, double height)
		{
			*r = default;
			*(double*)((nint)r  + 16) = x;
			*(double*)((nint)r  + 24) = y;
			*(double*)((nint)r  + 40) = width;
			*(double*)((nint)r  + 48) = height;
			return r;
		}

		/// <summary>
		/// Zeroes the struct, so the name slot at byte 8 starts as zero bytes before CPStringAssign
		/// copies name into it. The size goes to byte 4 and the style to byte 16.
		/// </summary>
		internal static unsafe OBFontSpec* OBFontSpecConstruct(OBFontSpec* r, CPString* name, float size, int style)
		{
			*r = default;
			CPStringAssign((CPString*)((nint)r  + 8), name);
			*(float*)((nint)r  + 4) = size;
			*(int*)((nint)r  + 16) = style;
			return r;
		}

		internal static unsafe XFont ToXFont(PDFFont* InFont)
		{
			return new XFont(CPStringGetText((CPString*)((nint)InFont  + 8)), *(float*)((nint)InFont  + 4), (XFontStyle)ToXFontStyle(InFont));
		}

		/// <summary>
		/// Zeroes all 184 bytes, then builds each slot empty: document at 8, page at 12, graphics
		/// at 16, font at 20, colour at 40, brush at 44 and dash style at 48. The orientation int
		/// at 52 and the clip at 112 stay zero, which gives portrait pages and no clip.
		/// </summary>
		internal static unsafe PDFDocumentWin* PDFDocumentWinConstruct(PDFDocumentWin* r)
		{
			*r = default;
			DocumentRootConstruct((be*)((nint)r  + 8), null);
			PageRootConstruct((bf*)((nint)r  + 12), (PdfPage)null);
			GraphicsRootConstruct((bg*)((nint)r  + 16), null);
			FontRootConstruct((bh*)((nint)r  + 20), null);
			ColorRootConstruct((bj*)((nint)r  + 40));
			BrushRootConstruct((bk*)((nint)r  + 44), null);
			DashStyleRootConstruct((bl*)((nint)r  + 48), null);
			return r;
		}

		/// <summary>
		/// The slots are torn down in the exact reverse of the order in which they were
		/// constructed.
		/// </summary>
		internal static unsafe void PDFDocumentWinDestruct(PDFDocumentWin* r)
		{
			DashStyleRootDestruct((bl*)((nint)r  + 48));
			BrushRootDestruct((bk*)((nint)r  + 44));
			ColorRootDestruct((bj*)((nint)r  + 40));
			FontRootDestruct((bh*)((nint)r  + 20));
			GraphicsRootDestruct((bg*)((nint)r  + 16));
			PageRootDestruct((bf*)((nint)r  + 12));
			DocumentRootDestruct((be*)((nint)r  + 8));
		}

		/// <summary>
		/// Adds a page and orients it, where any nonzero int at byte 52 means landscape. It then
		/// stores the page, counts it and creates graphics for it.
		/// </summary>
		internal static unsafe void PDFDocumentWinStartPage(PDFDocumentWin* r)
		{
			PdfPage page = DocumentRootGet((be*)((nint)r  + 8)).AddPage();
			page.Orientation = (*(int*)((nint)r  + 52) != 0) ? PageOrientation.Landscape : PageOrientation.Portrait;
			PageRootAssign((bf*)((nint)r  + 12), page);
			PDFDocumentWinIncrementPageCount(r);
			PDFDocumentWinCreateGraphics(r);
			OBRect* clipRegion = (OBRect*)((nint)r  + 112);
			// The clip at byte 112 is applied only when both its width and its height are
			// positive. A zeroed clip, or one with width 300 and height 0, leaves drawing
			// unclipped.
			if (OBRectGetWidth(clipRegion) > 0.0 && OBRectGetHeight(clipRegion) > 0.0)
			{
				GraphicsRootGet((bg*)((nint)r  + 16)).IntersectClip(new XRect(OBRectGetX(clipRegion), OBRectGetY(clipRegion), OBRectGetWidth(clipRegion), OBRectGetHeight(clipRegion)));
			}
		}

		internal static unsafe void PDFDocumentWinSetFont(PDFDocumentWin* r, PDFFont* InFont)
		{
			FontRootAssign((bh*)((nint)r  + 20), ToXFont(InFont));
		}

		internal static unsafe void PDFDocumentWinSetColor(PDFDocumentWin* r, PDFColor* InColor)
		{
			// The pen colour reaches PdfSharpCore as the packed ARGB int from OBColorGetARGB.
			ColorRootAssign((bj*)((nint)r  + 40), XColor.FromArgb(OBColorGetARGB((OBColor*)InColor)));
		}

		internal static unsafe void PDFDocumentWinSetFillColor(PDFDocumentWin* r, PDFColor* InColor)
		{
			// Each call stores a new XSolidBrush, which is kept apart from the pen colour at byte
			// 40.
			BrushRootAssign((bk*)((nint)r  + 44), new XSolidBrush(XColor.FromArgb(OBColorGetARGB((OBColor*)InColor))));
		}

		internal static unsafe void PDFDocumentWinSave(PDFDocumentWin* r, CPString* path)
		{
			DocumentRootGet((be*)((nint)r  + 8)).Save(CPStringGetText(path));
		}

		/// <summary>
		/// Builds only the font slot at byte 16 and the dash slot at byte 48. PDFWinDestruct tears
		/// them down in reverse order.
		/// </summary>
		internal static unsafe PDFWin* PDFWinConstruct(PDFWin* r)
		{
			*r = default;
			FontRootConstruct((bh*)((nint)r  + 16), null);
			DashStyleRootConstruct((bl*)((nint)r  + 48), null);
			return r;
		}

		internal static unsafe void PDFWinDestruct(PDFWin* r)
		{
			DashStyleRootDestruct((bl*)((nint)r  + 48));
			FontRootDestruct((bh*)((nint)r  + 16));
		}

		internal static unsafe void PDFWinSetFont(PDFWin* r, PDFFont* InFont)
		{
			FontRootAssign((bh*)((nint)r  + 16), ToXFont(InFont));
		}

		/// <summary>
		/// ReleaseGdiplus's counterpart: the first reference starts GDI+, which writes a pointer-sized
		/// token; gdiplusToken keeps it for GdiplusShutdown.
		/// </summary>
		internal static unsafe void AcquireGdiplus()
		{
			// Only a call that finds the count at zero starts GDI+. Later calls just add to the
			// count, and the tests see the token unchanged after a second acquire.
			if (gdiplusReferenceCount == 0)
			{
				GdiplusStartupInput input = default;
				GdiplusStartupOutput output;
				*(int*)&input = 1;
				nuint token = 0;
				GdiplusStartup((uint*)&token, &input, &output);
				gdiplusToken = (uint)token;
			}
			gdiplusReferenceCount++;
		}

		/// <summary>
		/// Counts AcquireGdiplus calls that ReleaseGdiplus has not yet matched; the tests see it
		/// return to 0. FixedAddressValueType keeps each such static at one fixed address.
		/// </summary>
		[FixedAddressValueType]
		internal static int gdiplusReferenceCount;

		/// <summary>
		/// The tests read this back as 0 after the final ReleaseGdiplus.
		/// </summary>
		[FixedAddressValueType]
		internal static uint gdiplusToken;

		[FixedAddressValueType]
		internal static bool initializedPerProcess;

		[FixedAddressValueType]
		internal static bool initializedNative;

		[FixedAddressValueType]
		internal static bool initializedNativeFromModule;

		[FixedAddressValueType]
		internal static bool enteredDefaultDomain;

		[FixedAddressValueType]
		internal static int moduleReferenceCount;

		/// <summary>
		/// Holds the encoded start of the per-process exit list, which only RunExitList decodes
		/// here. It is null while no list exists.
		/// </summary>
		[FixedAddressValueType]
		internal unsafe static void* __onexitbegin_m;

		[FixedAddressValueType]
		internal unsafe static void* __onexitend_m;

		/// <summary>
		/// Reset to 0 when RunExitList drains the list.
		/// </summary>
		[FixedAddressValueType]
		internal static uint __exit_list_size_m;

		[FixedAddressValueType]
		internal static uint __native_dllmain_reason = uint.MaxValue;

		[FixedAddressValueType]
		internal static uint __native_vcclrit_reason = uint.MaxValue;

		/// <summary>
		/// Starts at uninitialized, the enum's zero value, and RunStartupStages advances it once.
		/// </summary>
		[FixedAddressValueType]
		internal static __enative_startup_state __native_startup_state;
	}
}
