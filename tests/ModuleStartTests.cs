/*
 * Checks the module start-up and shutdown state held in static fields of Module1. First use must
 * run every stage once. Unloading must run the app-domain exit callbacks in reverse and free both
 * exit lists. Cleanup must combine a start-up exception with a callback's exception, and the lock
 * must count its references. The tests share this static state and run one at a time under the
 * assembly attribute, so each test that changes a field puts it back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ObsoleteBridge;
using Xunit;

public unsafe class ModuleStartTests
{
	/// <summary>
	/// Holds the order in which exit callbacks ran; it is static because the callbacks are plain
	/// function pointers with no instance.
	/// </summary>
	private static readonly List<string> ran = new List<string>();

	private static void First() => ran.Add("first");

	private static void Second() => ran.Add("second");

	private static void Throws() => throw new InvalidOperationException("exit callback");

	/// <summary>
	/// Appends a callback by decoding the current end pointer, writing the callback into that slot,
	/// and storing the encoded address of the next slot as the new end.
	/// </summary>
	private static void AddAppDomainExit(delegate*<void> callback)
	{
		void** end = (void**)Module1._decode_pointer(Module1.__onexitend_app_domain);
		*end = callback;
		Module1.__onexitend_app_domain = Module1._encode_pointer(end + 1);
	}

	[Fact]
	public void FirstUseStartsTheModuleOnceWithItsExitLists()
	{
		Assert.Equal(1, Module1.initialized);
		Assert.Equal(new[] { Progress.State.Completed, Progress.State.Completed, Progress.State.Completed }, new[] { Module1.nativeState, Module1.perProcessState, Module1.perAppDomainState });
		Assert.True(Module1.isDefaultDomain && Module1.enteredDefaultDomain && Module1.initializedNative && Module1.initializedNativeFromModule && Module1.initializedPerProcess);
		Assert.Equal(__enative_startup_state.initialized, Module1.__native_startup_state);
		Assert.Equal(1, Module1.moduleReferenceCount);
		// The per-module list starts with no entries, so begin equals end, and it has room for 32.
		Assert.True(Module1.__onexitbegin_m != null && Module1.__onexitbegin_m == Module1.__onexitend_m && Module1.__exit_list_size_m == 32u);
		Assert.True(Module1.__onexitbegin_app_domain != null && Module1.__onexitbegin_app_domain == Module1.__onexitend_app_domain);
		Assert.True(Module1.IsLockCreated());
		Assert.Equal(2, Module1.lockReferenceCount);
		Assert.False(Module1.NeedsInitialization());
	}

	[Fact]
	public void UnloadRunsTheExitListsOnceLastFirstAndFreesThem()
	{
		ran.Clear();
		// Registered first then second; the expected result below is second then first, so
		// unloading runs the list from its end back to its begin.
		AddAppDomainExit(&First);
		AddAppDomainExit(&Second);
		Module1.DomainUnload(null, EventArgs.Empty);
		// A second unload must not run the callbacks again, which the two-entry result confirms.
		Module1.DomainUnload(null, EventArgs.Empty);
		Assert.Equal(new[] { "second", "first" }, ran);
		Assert.True(Module1.__onexitbegin_app_domain == null && Module1.__onexitbegin_m == null && Module1.__exit_list_size_m == 0u);
		Assert.False(Module1.initializedPerProcess || Module1.initializedNative || Module1.initializedNativeFromModule);
		Assert.Equal(__enative_startup_state.uninitialized, Module1.__native_startup_state);
		Assert.False(Module1.IsLockCreated());
		Assert.True(Module1.NeedsInitialization());

		// Brings the module back to the started state that later tests and the first test's counts
		// assume.
		Module1.ResetUninitialized();
		LanguageSupport languageSupport;
		Module1.LanguageSupportConstruct(&languageSupport);
		Module1.Initialize(&languageSupport);
		// The message root is expected to hold this registration message even though the checks
		// below show that start-up completed.
		Assert.Equal("The C++ module failed to load during registration for the unload events.\n", Module1.MessageRootGet((b.dl*)&languageSupport));
		Module1.LanguageSupportDestruct(&languageSupport);
		Assert.Equal(1, Module1.moduleReferenceCount);
		Assert.True(Module1.initializedPerProcess && Module1.__onexitbegin_m != null && Module1.__onexitbegin_app_domain != null);
		Assert.Equal(2, Module1.lockReferenceCount);
	}

	[Fact]
	public void CleanupKeepsBothExceptionsWhenAnExitCallbackThrows()
	{
		// The end is saved so the throwing callback can be dropped from the list afterwards.
		void* end = Module1.__onexitend_app_domain;
		AddAppDomainExit(&Throws);
		Exception cause = new Exception("start-up");
		// Given a cause, Cleanup is expected to throw one AggregateException with the cause first
		// and the callback's exception second.
		AggregateException e = Assert.Throws<AggregateException>(() => Module1.Cleanup(null, cause));
		Assert.Same(cause, e.InnerExceptions[0]);
		Assert.Equal("exit callback", e.InnerExceptions[1].Message);
		Module1.__onexitend_app_domain = end;
		// Restores the start-up count of 1 that the first test checks.
		Module1.moduleReferenceCount = 1;
	}

	[Fact]
	public void SafeToInitializeOutsideDllMainOrUnderVcclrit()
	{
		try
		{
			Assert.True(Module1.IsSafeToInitialize());
			// Reasons 1 and 0 make initialization unsafe, while 2 and the reset value
			// uint.MaxValue do not; setting the vcclrit reason to 1 makes reason 1 safe again.
			Module1.__native_dllmain_reason = 1;
			Assert.False(Module1.IsSafeToInitialize());
			Module1.__native_dllmain_reason = 0;
			Assert.False(Module1.IsSafeToInitialize());
			Module1.__native_dllmain_reason = 2;
			Assert.True(Module1.IsSafeToInitialize());
			Module1.__native_dllmain_reason = 1;
			Module1.__native_vcclrit_reason = 1;
			Assert.True(Module1.IsSafeToInitialize());
		}
		finally
		{
			// Both fields are put back to uint.MaxValue, the state the first assert treats as safe
			// to initialize.
			Module1.__native_dllmain_reason = uint.MaxValue;
			Module1.__native_vcclrit_reason = uint.MaxValue;
		}
	}

	[Fact]
	public void LockCountsItsReferencesAndTryVariantsNeedALock()
	{
		int count = Module1.lockReferenceCount;
		// AddLockReference and EnsureLock each add one reference, and ReleaseLock and
		// RemoveLockReference each take one away, which returns the count to where it started.
		Module1.AddLockReference();
		Assert.True(Module1.EnsureLock());
		Assert.Equal(count + 2, Module1.lockReferenceCount);
		Module1.ReleaseLock();
		Module1.RemoveLockReference();
		Assert.Equal(count, Module1.lockReferenceCount);
		Assert.True(Module1.TryEnterLock());
		Assert.True(Module1.TryExitLock());

		void* handle = Module1.lockHandle;
		// With the handle cleared, both try variants report false. AddLockReference then creates a
		// lock with a count of exactly 1 rather than adding to the old count, and removing that
		// reference leaves no lock.
		Module1.lockHandle = null;
		try
		{
			Assert.False(Module1.TryEnterLock());
			Assert.False(Module1.TryExitLock());
			Module1.AddLockReference();
			Assert.Equal(1, Module1.lockReferenceCount);
			Assert.True(Module1.IsLockCreated());
			Module1.RemoveLockReference();
			Assert.False(Module1.IsLockCreated());
		}
		finally
		{
			Module1.lockHandle = handle;
			// The original handle and count are restored for the tests that run after this one.
			Module1.lockReferenceCount = count;
		}
	}

	[Fact]
	public void ResolveFunctionPointerRunsTheMethodOfAToken()
	{
		// The method's metadata token is passed in the place of a function pointer, and
		// ResolveFunctionPointer must return a callable pointer to that method, which returns true
		// in the started module.
		int token = typeof(Module1).GetMethod("HasPerProcess", BindingFlags.NonPublic | BindingFlags.Static).MetadataToken;
		delegate*<void*> pointer = Module1.ResolveFunctionPointer((delegate*<void*>)(void*)token);
		Assert.True(((delegate*<bool>)pointer)());
	}
}
