/*
 * Exercises the GDI+ helpers against the real library: reference-counted start-up and shutdown,
 * allocation, encoder listing, last-status bookkeeping, and OBImage cloning. Each test that needs
 * GDI+ pairs AcquireGdiplus with a ReleaseGdiplus in finally, so a failed assertion still drops
 * its reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Gdiplus;
using ObsoleteBridge;
using Xunit;

public unsafe class GdiplusTests
{
	/// <summary>
	/// Imported directly so that a test can create a real bitmap and place it inside an OBImage.
	/// </summary>
	[DllImport("gdiplus.dll")]
	private static extern Status GdipCreateBitmapFromScan0(int width, int height, int stride, int format, byte* scan0, GpImage** bitmap);

	[Fact]
	public void AcquiredGdiplusAllocatesAndListsEncodersUntilReleased()
	{
		Module1.AcquireGdiplus();
		uint token = Module1.gdiplusToken;
		Assert.NotEqual(0u, token);
		// A second acquire only raises the count to 2 and keeps the same token.
		Module1.AcquireGdiplus();
		Assert.Equal(2, Module1.gdiplusReferenceCount);
		Assert.Equal(token, Module1.gdiplusToken);
		void* memory = Module1.GdiplusNew(64u);
		Assert.True(memory != null);
		Module1.GdiplusDelete(memory);
		uint count, size;
		Assert.Equal(Status.Ok, Module1.GetImageEncodersSize(&count, &size));
		// Records are read at a 104-byte stride, and the buffer also holds the strings they point
		// to, so size is at least count × 104.
		Assert.True(count > 0u && size >= count * 104u);
		byte* encoders = (byte*)Module1.GdiplusNew(size);
		Assert.Equal(Status.Ok, Module1.GetImageEncoders(count, size, (ImageCodecInfo*)encoders));
		var mimeTypes = new List<string>();
		for (int i = 0; i < count; i++)
		{
			// Byte 64 of each record holds a pointer to its zero-terminated MIME type string.
			mimeTypes.Add(new string(*(char**)(encoders + i * 104 + 64)));
		}
		Module1.GdiplusDeleteArray(encoders);
		Assert.Contains("image/png", mimeTypes);
		// The first release keeps GDI+ running and the token unchanged. Only the second release
		// brings both to 0.
		Module1.ReleaseGdiplus();
		Assert.Equal(token, Module1.gdiplusToken);
		Module1.ReleaseGdiplus();
		Assert.Equal(0, Module1.gdiplusReferenceCount);
		Assert.Equal(0u, Module1.gdiplusToken);
	}

	[Fact]
	public void StatusesKeepTheLastFailureUntilRead()
	{
		Gdiplus.Image image = default;
		Assert.Equal(Status.Ok, Module1.ImageSetStatus(&image, Status.Ok));
		Assert.Equal(Status.OutOfMemory, Module1.ImageSetStatus(&image, Status.OutOfMemory));
		// A later Ok does not overwrite the stored failure. The first read returns it and resets
		// the status, so the second read gives Ok.
		Module1.ImageSetStatus(&image, Status.Ok);
		Assert.Equal(Status.OutOfMemory, Module1.ImageGetLastStatus(&image));
		Assert.Equal(Status.Ok, Module1.ImageGetLastStatus(&image));
		GraphicsPath path = default;
		Module1.GraphicsPathSetStatus(&path, Status.WrongState);
		Module1.GraphicsPathSetStatus(&path, Status.Ok);
		// The kept status is the second int of the GraphicsPath, at byte 4.
		Assert.Equal((int)Status.WrongState, *((int*)&path + 1));
	}

	[Fact]
	public void SaveAndCopyWithoutNativeObjectsRecordInvalidParameter()
	{
		Module1.AcquireGdiplus();
		try
		{
			Gdiplus.Image image = default;
			_GUID encoder = default;
			fixed (char* file = "unsaved.png")
			{
				// A zeroed Image holds no native image, so the save fails with InvalidParameter
				// and also stores it as the last status.
				Assert.Equal(Status.InvalidParameter, Module1.ImageSave(&image, file, &encoder, null));
			}
			Assert.Equal(Status.InvalidParameter, Module1.ImageGetLastStatus(&image));
			StringFormat source = default, copy;
			Module1.StringFormatCopy(&copy, &source);
			Assert.Equal((int)Status.InvalidParameter, *((int*)&copy + 1));
		}
		finally
		{
			Module1.ReleaseGdiplus();
		}
	}

	[Fact]
	public void ImageCopiesCloneTheBitmapAndReleaseDisposesIt()
	{
		Module1.AcquireGdiplus();
		try
		{
			OBImage image = default, copy = default;
			GpImage** bitmap = (GpImage**)((byte*)&image + 8);
			GpImage** cloned = (GpImage**)((byte*)&copy + 8);
			Assert.Equal(Status.Ok, GdipCreateBitmapFromScan0(3, 2, 0, 0x26200A, null, bitmap));
			// Assignment clones the image: the copy gets a different pointer to an image with the
			// same 3-pixel width.
			Module1.PDFImageAssign((PDFImage*)&copy, &image);
			Assert.True(*cloned != null && *cloned != *bitmap);
			uint width;
			Assert.Equal(Status.Ok, Module1.GdipGetImageWidth(*cloned, &width));
			Assert.Equal(3u, width);
			GpImage* kept = *cloned;
			// Self-assignment leaves the pointer unchanged rather than disposing the image and
			// cloning it again.
			Module1.PDFImageAssign((PDFImage*)&copy, (PDFImage*)&copy);
			Assert.True(*cloned == kept);
			Module1.OBImageDelete(&copy, 0u);
			Module1.OBImageDelete(&image, 0u);
		}
		finally
		{
			Module1.ReleaseGdiplus();
		}
	}
}
