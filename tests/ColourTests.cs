/*
 * Checks ARGB packing. Channels are scaled by 255, truncated and kept to the low byte, and colour
 * copies keep every channel.
 */
using ObsoleteBridge;
using Xunit;

public unsafe class ColourTests
{
	[Fact]
	public void ArgbRoundTripsThroughChannelsAndColours()
	{
		// 0x80FF4000 splits into alpha 128, red 255, green 64 and blue 0.
		int argb = unchecked((int)0x80FF4000);
		Assert.Equal(128 / 255f, Module1.AlphaFromARGB(argb), 5);
		Assert.Equal(1f, Module1.RedFromARGB(argb), 5);
		Assert.Equal(64 / 255f, Module1.GreenFromARGB(argb), 5);
		Assert.Equal(0f, Module1.BlueFromARGB(argb), 5);
		OBColor colour, copy;
		Module1.OBColorSet(&colour, Module1.RedFromARGB(argb), Module1.GreenFromARGB(argb), Module1.BlueFromARGB(argb), Module1.AlphaFromARGB(argb));
		Assert.Equal(argb, Module1.OBColorGetARGB(&colour));
		Module1.PDFColorAssign((PDFColor*)&copy, (PDFColor*)&colour);
		Assert.Equal(argb, Module1.OBColorGetARGB(&copy));
	}

	[Fact]
	public void ToArgbTruncatesAndWrapsEachChannel()
	{
		Assert.Equal(unchecked((int)0xFF7F0000), Module1.ToARGB(1f, 0.5f, 0f, 0f));
		// 2 × 255 = 510 = 0x1FE, and only the low byte 0xFE is kept.
		Assert.Equal(0x000000FE, Module1.ToARGB(0f, 0f, 0f, 2f));
		// 0.5 × 255 = 127.5, which truncates to 0x7F.
		Assert.Equal(0x7F000000, Module1.ToARGB(0.5f, 0f, 0f, 0f));
	}
}
