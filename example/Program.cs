/*
 * Draws a stroked rectangle, a filled rectangle and a filled oval on one page, prints measurements
 * and saves the PDF to the single argument's path. Every native value lives on Main's stack and is
 * built and torn down through Module1.
 */
using System;
using ObsoleteBridge;
using PDFManager;

/// <summary>
/// Does the host's part: draws three shapes on one page through the bridge and saves the PDF.
/// </summary>
internal static class Program
{
	private static unsafe void Construct(CPString* r, string text)
	{
		// fixed pins the string only while CPStringConstruct runs, so the CPString has to hold its
		// own copy of the characters.
		fixed (char* chars = text)
		{
			Module1.CPStringConstruct(r, chars);
		}
	}

	private static unsafe int Main(string[] args)
	{
		// Exit code 2 means wrong usage, 1 means the document could not be created and 0 means
		// success.
		if (args.Length != 1)
		{
			Console.Error.WriteLine("usage: mono Example.exe OUTPUT.pdf");
			return 2;
		}
		PDFDocumentWin document;
		Module1.PDFDocumentWinConstruct(&document);
		if (!Module1.PDFDocumentWinCreateDocument(&document))
		{
			Console.Error.WriteLine("the document could not be created");
			return 1;
		}
		CPString name, text, path;
		Construct(&name, "Liberation Sans");
		Construct(&text, "Hello, PDF");
		Construct(&path, args[0]);
		PDFFont font;
		// PDFFont shares OBFontSpec's layout, so the OB constructor builds it. Font, pen and fill
		// are all set before StartPage.
		Module1.OBFontSpecConstruct((OBFontSpec*)&font, &name, 14f, 1);
		Module1.PDFDocumentWinSetFont(&document, &font);
		PDFColor pen, fill;
		Module1.OBColorSet((OBColor*)&pen, 0.8f, 0.1f, 0.1f, 1f);
		Module1.OBColorSet((OBColor*)&fill, 0.1f, 0.6f, 0.2f, 1f);
		Module1.PDFDocumentWinSetColor(&document, &pen);
		Module1.PDFDocumentWinSetFillColor(&document, &fill);
		Module1.PDFDocumentWinStartPage(&document);
		Module1.PDFDocumentWinSetLineWidth(&document, 3.0);
		Module1.PDFDocumentWinSetDash(&document, true);
		PDFRect rect;
		// One PDFRect is reused for every shape, and each OBRectConstruct zeroes and refills it.
		Module1.OBRectConstruct((OBRect*)&rect, 60.0, 60.0, 220.0, 120.0);
		bool stroked = Module1.PDFDocumentWinStrokeRect(&document, &rect, true);
		Module1.OBRectConstruct((OBRect*)&rect, 60.0, 240.0, 220.0, 120.0);
		bool filled = Module1.PDFDocumentWinFillRect(&document, &rect);
		Module1.OBRectConstruct((OBRect*)&rect, 330.0, 60.0, 200.0, 120.0);
		bool oval = Module1.PDFDocumentWinFillOval(&document, &rect);
		Console.WriteLine("drawn: rounded rectangle {0}, filled rectangle {1}, oval {2}", stroked, filled, oval);
		Console.WriteLine("font height: {0:F2}", Module1.PDFDocumentWinGetFontHeight(&document));
		Console.WriteLine("width of \"Hello, PDF\": {0:F2}", Module1.PDFDocumentWinMeasureString(&document, &text));
		Console.WriteLine("pages: {0}", Module1.PDFDocumentWinGetPageCount(&document));
		Module1.PDFDocumentWinSave(&document, &path);
		Console.WriteLine("saved {0}", args[0]);
		// Clean-up runs in the reverse of construction order, with the document destroyed last.
		Module1.PDFFontDelete(&font, 0u);
		Module1.CPStringDestruct(&path);
		Module1.CPStringDestruct(&text);
		Module1.CPStringDestruct(&name);
		Module1.PDFDocumentWinDestruct(&document);
		return 0;
	}
}
