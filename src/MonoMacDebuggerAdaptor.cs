/*
 * Decides whether the debugger may call a method during evaluation by reading the method's macOS
 * availability attributes. IsSafeToInvokeMethod walks the method's custom attributes and looks up
 * each type name in a static table that is built on first use. Matching attributes are folded into
 * one PlatformAvailability by the two Merge helpers, which use the Convert helpers to unwrap
 * mirrored argument values. The merged Mac entries are then compared against the running OS
 * version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Soft;
using Mono.Debugging.Evaluation;
using Mono.Debugger.Soft;
using Xamarin.MacDev;

namespace MonoDevelop.Debugger.Soft.MonoMac
{
	class MonoMacDebuggerAdaptor : SoftDebuggerAdaptor
	{
		public MonoMacDebuggerAdaptor ()
		{
		}

		/// <summary>
		/// Accepts either a mirrored debuggee primitive or an already boxed local value; any other
		/// type makes the cast throw.
		/// </summary>
		static bool ConvertToBoolean (object value)
		{
			var prim = value as PrimitiveValue;
			if (prim != null)
				return (bool)prim.Value;
			return (bool) value;
		}

		/// <summary>
		/// Also accepts an enum mirror and reads its underlying value, so enum-typed attribute
		/// arguments work.
		/// </summary>
		static byte ConvertToByte (object value)
		{
			var prim = value as PrimitiveValue;
			if (prim != null)
				return (byte)prim.Value;
			var mirror = value as EnumMirror;
			if (mirror != null)
				return (byte)mirror.Value;
			return (byte) value;
		}

		static ulong ConvertToULong (object value)
		{
			var prim = value as PrimitiveValue;
			if (prim != null)
				return (ulong)prim.Value;
			var mirror = value as EnumMirror;
			if (mirror != null)
				return (ulong)mirror.Value;
			return (ulong)value;
		}

		/// <summary>
		/// Writes only the Mac introduced version. The named legacy attributes pass a minor version
		/// with the major fixed at 10, so a Lion attribute gives 10.7; otherwise the first two
		/// constructor arguments are the major and minor. A version set by an earlier shorthand
		/// attribute is overwritten, not combined.
		/// </summary>
		static PlatformAvailability MergeShorthandAttribute (PlatformAvailability availability, CustomAttributeDataMirror attr, byte legacyNamedMacAttrMinorVersion = 0)
		{
			if (availability == null)
				availability = new PlatformAvailability ();

			if (availability.Introduced == null)
				availability.Introduced = new PlatformSet ();

			var mac = availability.Introduced.Mac;
			// Index of the optional 64-bit flag: after the two version arguments, or first when
			// the attribute carries no version arguments. The flag counts only when it is exactly
			// the last argument.
			int idx = 2;

			if (legacyNamedMacAttrMinorVersion > 0) {
				idx = 0;
				mac.Major = 10;
				mac.Minor = legacyNamedMacAttrMinorVersion;
			} else {
				mac.Major = ConvertToByte (attr.ConstructorArguments[0].Value);
				mac.Minor = ConvertToByte (attr.ConstructorArguments[1].Value);
			}

			if (attr.ConstructorArguments.Count == idx + 1 && ConvertToBoolean (attr.ConstructorArguments[idx].Value))
				mac.Architecture = PlatformArchitecture.Arch64;

			return availability;
		}

		/// <summary>
		/// Positional arguments 0 to 3 map to introduced, deprecated, obsoleted and unavailable.
		/// Named arguments with those names are ORed in too, so several attributes accumulate
		/// rather than replace one another.
		/// </summary>
		static PlatformAvailability MergeAvailabilityAttribute (PlatformAvailability availability, CustomAttributeDataMirror attr)
		{
			if (availability == null)
				availability = new PlatformAvailability ();

			for (int ctor = 0; ctor < System.Math.Min (attr.ConstructorArguments.Count, 4); ctor++) {
				ulong bits = ConvertToULong (attr.ConstructorArguments[ctor].Value);
				if (bits == 0)
					continue;

				var mask = new PlatformSet (bits);

				switch (ctor) {
				case 0: // introduced
					availability.Introduced |= mask;
					break;
				case 1: // deprecated
					availability.Deprecated |= mask;
					break;
				case 2: // obsoleted
					availability.Obsoleted |= mask;
					break;
				case 3: // unavailable
					availability.Unavailable |= mask;
					break;
				}
			}

			foreach (var named in attr.NamedArguments) {
				switch (named.Property.Name) {
				case "Introduced":
					availability.Introduced |= new PlatformSet (ConvertToULong (named.TypedValue.Value));
					break;
				case "Deprecated":
					availability.Deprecated |= new PlatformSet (ConvertToULong (named.TypedValue.Value));
					break;
				case "Obsoleted":
					availability.Obsoleted |= new PlatformSet (ConvertToULong (named.TypedValue.Value));
					break;
				case "Unavailable":
					availability.Unavailable |= new PlatformSet (ConvertToULong (named.TypedValue.Value));
					break;
				case "Message":
					break;
				}
			}

			return availability;
		}

		/// <summary>
		/// Maps both namespace spellings of each attribute to a kind; it is built on first use and
		/// shared by all instances.
		/// </summary>
		static Dictionary<string, int> availabilityAttributes;

		public override bool IsSafeToInvokeMethod (EvaluationContext ctx, object method, object obj)
		{
			PlatformAvailability availability = null;
			var target = (MethodMirror) method;

			// Passing true includes inherited attributes.
			foreach (var attr in target.GetCustomAttributes (true)) {
				var name = attr.Constructor.DeclaringType.FullName;

				if (name == null)
					continue;

				if (availabilityAttributes == null) {
					availabilityAttributes = new Dictionary<string, int> (8) {
						{ "MonoMac.ObjCRuntime.LionAttribute", 0 },
						{ "ObjCRuntime.LionAttribute",         0 },
						{ "MonoMac.ObjCRuntime.MountainLionAttribute", 1 },
						{ "ObjCRuntime.MountainLionAttribute", 1 },
						{ "MonoMac.ObjCRuntime.MavericksAttribute", 2 },
						{ "ObjCRuntime.MavericksAttribute", 2 },
						{ "MonoMac.ObjCRuntime.AvailabilityAttribute", 3 },
						{ "ObjCRuntime.AvailabilityAttribute", 3 },
					};
				}

				int kind;
				if (availabilityAttributes.TryGetValue (name, out kind)) {
					switch (kind) {
					case 0: // Lion
						availability = MergeShorthandAttribute (availability, attr, 7);
						continue; // Note: continuing not breaking
					case 1: // MountainLion
						availability = MergeShorthandAttribute (availability, attr, 8);
						continue; // Note: continuing not breaking
					case 2: // Mavericks
						availability = MergeShorthandAttribute (availability, attr, 9);
						continue; // Note: continuing not breaking
					case 3: // Availability
						availability = MergeAvailabilityAttribute (availability, attr);
						break;
					}
				}
			}

			if (availability == null)
				return true; // no [Availability] attribute

			// The checks run in order: any Mac unavailability refuses at once, then the introduced
			// and deprecated versions are compared to the OS version.
			var unavailable = availability.GetUnavailable (PlatformKind.Mac);
			if (unavailable != null && unavailable.IsSpecified)
				return false; // [Availability] unavailable
			
			var deprecated = availability.GetDeprecated (PlatformKind.Mac);
			var introduced = availability.GetIntroduced (PlatformKind.Mac);
			var osVersion = MonoDevelop.Core.MacSystemInformation.OsVersion;

			if (introduced != null && introduced.IsSpecified) {
				// Example: introduced 10.9 on OS 10.8 gives equal majors and 8 < 9, so the call is
				// refused.
				if (osVersion.Major < introduced.Major || (osVersion.Major == introduced.Major && osVersion.Minor < introduced.Minor))
					return false; // [Availability] too recent
			}

			if (deprecated != null && deprecated.IsSpecified) {
				// Deprecation takes effect at its own version: deprecated 10.8 on OS 10.8
				// satisfies 8 >= 8, so the call is refused.
				if (osVersion.Major > deprecated.Major || (osVersion.Major == deprecated.Major && osVersion.Minor >= deprecated.Minor))
					return false; // [Availability] deprecated
			}
			
			return true;
		}
	}
}
