/*
 * Tests the rectangle, point, size and PointF helpers. Each value is built through raw pointers,
 * then the test reads its derived edges and centres or checks that the assign or copy call carries
 * every field across.
 */
using ObsoleteBridge;
using Xunit;

public unsafe class GeometryTests
{
	[Fact]
	public void RectEdgesCentresAndCopies()
	{
		OBRect rect, copy;
		Module1.OBRectConstruct(&rect, 10.0, 20.0, 5.0, 8.0);
		// Right is x plus width and bottom is y plus height: 10 + 5 = 15 and 20 + 8 = 28.
		Assert.Equal(15.0, Module1.OBRectGetRight(&rect));
		Assert.Equal(28.0, Module1.OBRectGetBottom(&rect));
		// Centres add half the extent to the origin: 10 + 5 / 2 = 12.5 and 20 + 8 / 2 = 24.
		Assert.Equal(12.5, Module1.OBRectGetCenterX(&rect));
		Assert.Equal(24.0, Module1.OBRectGetCenterY(&rect));
		Module1.OBRectConstruct(&copy, 0.0, 0.0, 0.0, 0.0);
		// Both OBRect values are reinterpreted as PDFRect, so the PDF assign is expected to carry
		// all four doubles across unchanged.
		Module1.PDFRectAssign((PDFRect*)&copy, (PDFRect*)&rect);
		Assert.Equal(new[] { 10.0, 20.0, 5.0, 8.0 }, new[] { Module1.OBRectGetX(&copy), Module1.OBRectGetY(&copy), Module1.OBRectGetWidth(&copy), Module1.OBRectGetHeight(&copy) });
	}

	[Fact]
	public void PointsAndSizesCopyBothHalves()
	{
		OBPoint point, pointCopy;
		*(double*)((byte*)&point + 8) = 1.5;
		*(double*)((byte*)&point + 16) = -2.5;
		Module1.PDFPointAssign((PDFPoint*)&pointCopy, (PDFPoint*)&point);
		Assert.Equal(1.5, *(double*)((byte*)&pointCopy + 8));
		Assert.Equal(-2.5, *(double*)((byte*)&pointCopy + 16));
		Gdiplus.Size size, sizeCopy;
		*(int*)&size = 3;
		*((int*)&size + 1) = 4;
		Module1.SizeCopy(&sizeCopy, &size);
		Assert.Equal(new[] { 3, 4 }, new[] { *(int*)&sizeCopy, *((int*)&sizeCopy + 1) });
		Gdiplus.PointF pointF, pointFCopy;
		*(float*)&pointF = 0.25f;
		*((float*)&pointF + 1) = 0.75f;
		Module1.PointFCopy(&pointFCopy, &pointF);
		Assert.Equal(new[] { 0.25f, 0.75f }, new[] { *(float*)&pointFCopy, *((float*)&pointFCopy + 1) });
	}
}
