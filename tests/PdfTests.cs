/*
 * Drives the PDF document wrapper end to end: construct, create the document, set page state,
 * draw, save to a temporary file, then read the PDF text and reopen it with PdfSharpCore. Helpers
 * build colours from ARGB values and 12-point fonts from style codes. Saving turns off content
 * compression so the drawing operators can be matched as plain text. Each test destroys the
 * document and fonts it builds.
 */
using System;
using System.IO;
using ObsoleteBridge;
using PDFManager;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using Xunit;

public unsafe class PdfTests
{
	private static void Colour(PDFColor* r, int argb)
	{
		// The ARGB value is split into channels; 0xFFFF0000 yields red 255, green 0, blue 0 and
		// alpha 255, which the saved PDF writes as 1 0 0.
		Module1.OBColorSet((OBColor*)r, Module1.RedFromARGB(argb), Module1.GreenFromARGB(argb), Module1.BlueFromARGB(argb), Module1.AlphaFromARGB(argb));
	}

	private static void Font(PDFFont* r, int style)
	{
		CPString name;
		NativeValueTests.Construct(&name, "Liberation Sans");
		Module1.OBFontSpecConstruct((OBFontSpec*)r, &name, 12f, style);
		// The name is destroyed right after construction, so the font spec must keep its own
		// reference to the text.
		CPString.op_Destruct(&name);
	}

	private static string Save(PDFDocumentWin* document, string file)
	{
		// Content streams are left uncompressed so the tests can search the saved file for PDF
		// operators.
		Module1.DocumentRootGet((b.be*)((byte*)document + 8)).Options.CompressContentStreams = false;
		CPString path;
		NativeValueTests.Construct(&path, file);
		Module1.PDFDocumentWinSave(document, &path);
		CPString.op_Destruct(&path);
		return File.ReadAllText(file);
	}

	private static void Start(PDFDocumentWin* document)
	{
		Module1.PDFDocumentWinConstruct(document);
		Assert.True(Module1.PDFDocumentWinCreateDocument(document));
		Module1.PDFDocumentWinStartPage(document);
	}

	[Fact]
	public void DrawnDocumentSavesAsOneLandscapePage()
	{
		PDFDocumentWin document;
		PDFColor pen, fill;
		PDFRect rect;
		Module1.PDFDocumentWinConstruct(&document);
		Assert.True(Module1.PDFDocumentWinCreateDocument(&document));
		// Landscape, clip region and colours are all set before StartPage, so they apply to the
		// first page.
		Module1.PDFDocumentWinSetLandscape(&document, true);
		Module1.OBRectConstruct((OBRect*)&rect, 20.0, 30.0, 400.0, 300.0);
		Module1.PDFDocumentWinSetClipRegion(&document, &rect);
		Colour(&pen, unchecked((int)0xFFFF0000));
		Colour(&fill, unchecked((int)0xFF00FF00));
		Module1.PDFDocumentWinSetColor(&document, &pen);
		Module1.PDFDocumentWinSetFillColor(&document, &fill);
		Module1.PDFDocumentWinStartPage(&document);
		Module1.OBRectConstruct((OBRect*)&rect, 40.0, 40.0, 100.0, 50.0);
		Assert.True(Module1.PDFDocumentWinStrokeRect(&document, &rect, true));
		Assert.True(Module1.PDFDocumentWinFillRect(&document, &rect));
		Assert.True(Module1.PDFDocumentWinFillOval(&document, &rect));
		Assert.Equal(1, Module1.PDFDocumentWinGetPageCount(&document));
		string file = Path.GetTempFileName();
		string content = Save(&document, file);
		Module1.PDFDocumentWinDestruct(&document);
		// The clip 20, 30, 400, 300 comes out flipped in y: 565 = 595 − 30 and 265 = 595 − 330,
		// while x runs from 20 to 20 + 400 = 420. W* n then clips with the even-odd rule without
		// painting.
		Assert.Contains("20 565 m\n420 565 l\n420 265 l\n20 265 l\nh\nW* n", content);
		// In PDF, RG sets the stroke colour and rg the fill colour, so the pen is red, the fill is
		// green, and blue is never used.
		Assert.Contains("1 0 0 RG", content);
		Assert.Contains("0 1 0 rg", content);
		Assert.DoesNotContain("0 0 1 rg", content);
		PdfDocument read = PdfReader.Open(file, PdfDocumentOpenMode.Import);
		Assert.Equal(1, read.PageCount);
		Assert.True(read.Pages[0].Width > read.Pages[0].Height);
		File.Delete(file);
	}

	[Fact]
	public void StrokeRectResetsWidthsOutsideTheOpenRangeAndDashes()
	{
		PDFDocumentWin document;
		PDFColor pen;
		PDFRect rect;
		Start(&document);
		Colour(&pen, unchecked((int)0xFF000000));
		Module1.PDFDocumentWinSetColor(&document, &pen);
		Module1.OBRectConstruct((OBRect*)&rect, 10.0, 10.0, 20.0, 20.0);
		// The stored line width is read directly from byte offset 176 of the document.
		double* width = (double*)((byte*)&document + 176);
		// Zero, a negative value, 100 and NaN are each reset to 1 when stroking, so 100 lies
		// outside the accepted range.
		foreach (double bad in new[] { 0.0, -2.0, 100.0, double.NaN })
		{
			Module1.PDFDocumentWinSetLineWidth(&document, bad);
			Assert.True(Module1.PDFDocumentWinStrokeRect(&document, &rect, false));
			Assert.Equal(1.0, *width);
		}
		// A width of 99.5 is inside the range and is kept.
		Module1.PDFDocumentWinSetLineWidth(&document, 99.5);
		Module1.PDFDocumentWinSetDash(&document, true);
		Assert.True(Module1.PDFDocumentWinStrokeRect(&document, &rect, false));
		Assert.Equal(99.5, *width);
		string file = Path.GetTempFileName();
		string content = Save(&document, file);
		Module1.PDFDocumentWinDestruct(&document);
		File.Delete(file);
		Assert.Contains("99.5 w", content);
		// After the width is set, the dash operator must carry a non-empty pattern rather than the
		// solid []0 d.
		Assert.Contains("]0 d", content.Substring(content.IndexOf("99.5 w")));
		Assert.DoesNotContain("[]0 d", content.Substring(content.IndexOf("99.5 w")));
	}

	[Fact]
	public void DrawingFailsWithoutColourOrBrushButNotWithoutAPage()
	{
		PDFDocumentWin document;
		PDFColor pen;
		PDFRect rect;
		Module1.PDFDocumentWinConstruct(&document);
		Module1.PDFDocumentWinCreateDocument(&document);
		Module1.OBRectConstruct((OBRect*)&rect, 10.0, 10.0, 20.0, 20.0);
		Colour(&pen, unchecked((int)0xFF0000FF));
		Module1.PDFDocumentWinSetColor(&document, &pen);
		// Stroking with a colour succeeds even before any page has been started.
		Assert.True(Module1.PDFDocumentWinStrokeRect(&document, &rect, false));
		Module1.PDFDocumentWinDestruct(&document);
		// A fresh document with a page but no colour set makes every stroke and fill call return
		// false.
		Start(&document);
		Assert.False(Module1.PDFDocumentWinStrokeRect(&document, &rect, false));
		Assert.False(Module1.PDFDocumentWinStrokeRect(&document, &rect, true));
		Assert.False(Module1.PDFDocumentWinFillRect(&document, &rect));
		Assert.False(Module1.PDFDocumentWinFillOval(&document, &rect));
		Module1.PDFDocumentWinDestruct(&document);
	}

	[Fact]
	public void FontStylesMapOnlyTheirExactCodes()
	{
		// Only exact codes map to a style: 0 to 3 and 4 and 8 map as listed, while 5 combines bits
		// and falls back to Regular.
		var expected = new (int code, XFontStyle style)[] { (0, XFontStyle.Regular), (1, XFontStyle.Bold), (2, XFontStyle.Italic), (3, XFontStyle.BoldItalic), (4, XFontStyle.Underline), (5, XFontStyle.Regular), (8, XFontStyle.Strikeout) };
		foreach (var (code, style) in expected)
		{
			PDFFont font, copy = default;
			Font(&font, code);
			Module1.PDFFontAssign(&copy, &font);
			// The source font is destroyed before the copy is read, so the copy must stand on its
			// own.
			Module1.PDFFontDelete(&font, 0u);
			Assert.Equal(style, (XFontStyle)Module1.ToXFontStyle(&copy));
			// The font size is a float at offset 4 and the name is a CPString at offset 8.
			Assert.Equal(12f, *(float*)((byte*)&copy + 4));
			Assert.Equal("Liberation Sans", Module1.CPStringGetText((CPString*)((byte*)&copy + 8)));
			Module1.PDFFontDelete(&copy, 0u);
		}
	}

	[Fact]
	public void FontHeightsAndMeasuredWidths()
	{
		PDFWin window;
		PDFFont font;
		Module1.PDFWinConstruct(&window);
		// A window with no font reports a height of 0.
		Assert.Equal(0.0, Module1.PDFWinGetFontHeight(&window));
		Font(&font, 0);
		Module1.PDFWinSetFont(&window, &font);
		Assert.InRange(Module1.PDFWinGetFontHeight(&window), 12.0, 16.0);
		Module1.PDFWinDestruct(&window);

		PDFDocumentWin document;
		Start(&document);
		PDFDocumentWin* unset = &document;
		// Unlike the window, the document throws NullReferenceException when asked for a height
		// before any font is set.
		Assert.Throws<NullReferenceException>(() => Module1.PDFDocumentWinGetFontHeight(unset));
		Module1.PDFDocumentWinSetFont(&document, &font);
		Assert.InRange(Module1.PDFDocumentWinGetFontHeight(&document), 12.0, 16.0);
		double last = -1.0;
		// Each string extends the previous one, so the measured widths must strictly increase,
		// starting above −1 for the empty string.
		foreach (string text in new[] { "", "i", "iW", "iW iW" })
		{
			CPString measured;
			NativeValueTests.Construct(&measured, text);
			double width = Module1.PDFDocumentWinMeasureString(&document, &measured);
			CPString.op_Destruct(&measured);
			Assert.True(width > last, text);
			last = width;
		}
		Module1.PDFDocumentWinDestruct(&document);
		Module1.PDFFontDelete(&font, 0u);
	}
}
