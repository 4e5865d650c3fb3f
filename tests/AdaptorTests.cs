/*
 * Declares look-alike Mac availability attributes, marks the methods of App with them, and checks
 * which methods MonoMacDebuggerAdaptor lets the debugger invoke on a given macOS version. Each
 * query first writes the process-wide MacSystemInformation.OsVersion, so every result depends on
 * the version set just before it.
 */
using System;
using System.Collections.Generic;
using Mono.Debugger.Soft;
using Mono.Debugging.Evaluation;
using MonoDevelop.Core;
using MonoDevelop.Debugger.Soft.MonoMac;
using ObjCRuntime;
using Xunit;

// The attributes as a debuggee built for the Mac declares them.
namespace ObjCRuntime
{
	/// <summary>
	/// The values follow the Mac layout of the platform set, so Mac_10_8 carries major 10 and minor
	/// 8 in the second and third bytes from the top, while iOS_7_0 sits wholly in the low 32 bits
	/// and leaves the Mac entry unspecified.
	/// </summary>
	public enum Platform : ulong
	{
		None = 0,
		Mac_10_7 = 0x000A070000000000,
		Mac_10_8 = 0x000A080000000000,
		Mac_10_9 = 0x000A090000000000,
		Mac_11_0 = 0x000B000000000000,
		Mac_Arch64 = 0x0200000000000000,
		iOS_7_0 = 0x0000000000070000,
	}

	public class LionAttribute : Attribute
	{
		public LionAttribute (bool onlyOn64 = false) { }
	}

	public class MountainLionAttribute : Attribute
	{
		public MountainLionAttribute (bool onlyOn64 = false) { }
	}

	[AttributeUsage (AttributeTargets.All, AllowMultiple = true)]
	public class AvailabilityAttribute : Attribute
	{
		public AvailabilityAttribute (Platform introduced = Platform.None, Platform deprecated = Platform.None, Platform obsoleted = Platform.None, Platform unavailable = Platform.None) { }

		public Platform Introduced { get; set; }
		public Platform Deprecated { get; set; }
		public Platform Obsoleted { get; set; }
		public Platform Unavailable { get; set; }
		public string Message { get; set; }
	}
}

namespace MonoMac.ObjCRuntime
{
	public class MavericksAttribute : Attribute
	{
		public MavericksAttribute (bool onlyOn64 = false) { }
	}
}

namespace Other
{
	public class LionAttribute : Attribute
	{
	}
}

public class App
{
	public void Plain () { }
	[Lion (true)] public void Lion () { }
	[MountainLion] public void MountainLion () { }
	[MonoMac.ObjCRuntime.Mavericks] public void Mavericks () { }
	[Availability (Platform.Mac_11_0)] public void Introduced11 () { }
	[Availability (deprecated: Platform.Mac_10_8)] public void Deprecated () { }
	/// <summary>
	/// Only the architecture byte is set here, yet that alone makes the Mac entry specified, so
	/// this method is expected to be refused.
	/// </summary>
	[Availability (unavailable: Platform.Mac_Arch64)] public void UnavailableOnMac () { }
	[Availability (unavailable: Platform.iOS_7_0)] public void UnavailableOnIos () { }
	/// <summary>
	/// The positional Mac_Arch64 and the named Introduced both reach the adaptor; at 10.8 refusal
	/// is expected, as the two or-ed give a 64-bit Mac 10.9.
	/// </summary>
	[Availability (Platform.Mac_Arch64, Introduced = Platform.Mac_10_9, Message = "later")] public void NamedOred () { }
	[Availability] public void NoBits () { }
	/// <summary>
	/// This shares its short name with ObjCRuntime.LionAttribute, but it is expected to be ignored,
	/// even on 10.6.
	/// </summary>
	[Other.Lion] public void OtherLion () { }
}

public class AdaptorTests
{
	/// <summary>
	/// Each call overwrites the global OsVersion before it asks, so the answer reflects only the os
	/// passed in.
	/// </summary>
	static bool IsSafe (string method, string os)
	{
		MacSystemInformation.OsVersion = Version.Parse (os);
		var mirror = new MethodMirror (typeof (App).GetMethod (method));
		return new MonoMacDebuggerAdaptor ().IsSafeToInvokeMethod (new EvaluationContext (), mirror, null);
	}

	[Fact]
	public void JudgesEachMethodOnOneVersion ()
	{
		// On 10.8, Mavericks (10.9) and Introduced11 lie ahead and Deprecated meets its own 10.8,
		// so these are refused, while Lion and MountainLion are at or below it.
		var expected = new Dictionary<string, bool> {
			{ "Plain", true }, { "Lion", true }, { "MountainLion", true }, { "Mavericks", false },
			{ "Introduced11", false }, { "Deprecated", false }, { "UnavailableOnMac", false },
			{ "UnavailableOnIos", true }, { "NamedOred", false }, { "NoBits", true }, { "OtherLion", true },
		};
		// The key is passed as the message, so a failure names its method.
		foreach (var pair in expected)
			Assert.True (pair.Value == IsSafe (pair.Key, "10.8"), pair.Key);
	}

	/// <summary>
	/// Deprecated passes on 10.7, before its 10.8, and is refused on 11.0, after it.
	/// </summary>
	[Theory]
	[InlineData ("Mavericks", "10.9", true)]
	[InlineData ("Deprecated", "10.7", true)]
	[InlineData ("Deprecated", "11.0", false)]
	[InlineData ("OtherLion", "10.6", true)]
	public void FollowsTheRules (string method, string os, bool safe)
	{
		Assert.Equal (safe, IsSafe (method, os));
	}
}
