/*
 * Exercises the native string, id and user-defaults values through pointers. It covers
 * construction from UTF-16 text, copies that outlive their source, comparisons against values and
 * null, and deleting destructors that release values but free memory only when asked. The
 * attribute turns off parallel test runs for the whole assembly, so tests touching shared static
 * module state run one at a time.
 */
using ObsoleteBridge;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class NativeValueTests
{
	internal static void Construct(CPString* r, string text)
	{
		// The text is pinned so its chars pointer stays valid during the native construct call.
		fixed (char* chars = text)
		{
			Module1.CPStringConstruct(r, chars);
		}
	}

	private static string Read(CPString* r)
	{
		// Reads through a temporary CPData, which is destructed only after its chars have been
		// copied into a managed string.
		CPData data;
		Module1.CPStringGetData(r, &data);
		string text = new string(Module1.CPDataWideChars(&data));
		CPData.op_Destruct(&data);
		return text;
	}

	[Fact]
	public void StringCopiesShareTheTextUntilBothAreReleased()
	{
		CPString source, copy = default;
		Construct(&source, "Grüße, PDF");
		CPString.op_Assign(&copy, &source);
		// The copy still reads the text after the source is destroyed.
		CPString.op_Destruct(&source);
		Assert.Equal("Grüße, PDF", Read(&copy));
		// Self-assignment must leave the text intact.
		CPString.op_Assign(&copy, &copy);
		Assert.Equal("Grüße, PDF", Read(&copy));
		CPString.op_Destruct(&copy);
		// A destructed string reads back as empty.
		Assert.Equal("", Read(&copy));
	}

	[Fact]
	public void IdsCompareByValueOrByStorage()
	{
		CPId a, b, c;
		Module1.CPIdConstruct(&a);
		*(int*)&b = 7;
		Module1.CPIdConstruct(&c, &b);
		Assert.True(Module1.CPIdEquals(&b, &c));
		Assert.False(Module1.CPIdNotEquals(&b, &c));
		Assert.True(Module1.CPIdNotEquals(&a, &b));
		// A default-constructed id compares equal to null and an id holding 7 does not.
		Assert.True(Module1.CPIdEquals(&a, (void*)null));
		Assert.True(Module1.CPIdNotEquals(&b, (void*)null));
		Module1.CPIdAssign(&a, &c);
		Assert.True(Module1.CPIdEquals(&a, &b));
		Assert.Equal(7L, (long)Module1.CPIdGetPointer(&a));
	}

	[Fact]
	public void UserDefaultsAssignCopiesObjectStringAndFlag()
	{
		CPUserDefaults source, target = default;
		Construct((CPString*)&source, "object");
		// CPUserDefaults holds one CPString at offset 0, another at offset 8 and a flag byte at
		// offset 16.
		Construct((CPString*)((byte*)&source + 8), "domain");
		*((byte*)&source + 16) = 1;
		Module1.CPUserDefaultsAssign(&target, &source);
		Module1.CPUserDefaultsDestruct(&source);
		Assert.Equal("object", Read((CPString*)&target));
		Assert.Equal("domain", Read((CPString*)((byte*)&target + 8)));
		Assert.Equal(1, *((byte*)&target + 16));
		Module1.CPUserDefaultsDestruct(&target);
	}

	[Fact]
	public void DeletingDestructorsReleaseTheirValuesAndFreeOnlyWithBitZero()
	{
		CPString name;
		Construct(&name, "Liberation Sans");
		OBFontSpec* font = (OBFontSpec*)Module1.@new((uint)sizeof(OBFontSpec));
		Module1.OBFontSpecConstruct(font, &name, 12f, 1);
		// With bit 0 set the same pointer comes back, and name still reads its text afterwards.
		Assert.Equal((nint)font, (nint)Module1.OBFontSpecDelete(font, 1u));
		Assert.Equal("Liberation Sans", Read(&name));
		CPUserDefaults* defaults = (CPUserDefaults*)Module1.@new((uint)sizeof(CPUserDefaults));
		// The block is zeroed so that destruction finds empty strings instead of heap garbage.
		for (int i = 0; i < sizeof(CPUserDefaults); i += 8)
		{
			*(long*)((byte*)defaults + i) = 0;
		}
		CPString.op_Assign((CPString*)((byte*)defaults + 8), &name);
		// With 0 the values are released, leaving offset 8 zeroed, but the block stays allocated,
		// so the call with 1 can still destroy it again and free it.
		Module1.CPUserDefaultsDelete(defaults, 0u);
		Assert.Equal(0L, *(long*)((byte*)defaults + 8));
		Module1.CPUserDefaultsDelete(defaults, 1u);
		Assert.Equal("Liberation Sans", Read(&name));
		CPString.op_Destruct(&name);
	}
}
