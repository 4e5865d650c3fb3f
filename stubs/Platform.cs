// Stand-in for the IDE's platform library: the platform availability sets. Only the Mac entry is
// kept. A ulong of bits holds it in its high 32 bits, from the top byte down: architecture
// (Arch64 = 2), major, minor and a subminor byte that nothing reads; the low 32 bits belong to
// other platforms and leave Mac unspecified. So 0x000A080000000000 is Mac 10.8, and
// 0x020A070000000000 is Mac 10.7 64-bit.
namespace Xamarin.MacDev
{
	public enum PlatformKind
	{
		Mac,
	}

	public enum PlatformArchitecture : byte
	{
		Arch64 = 2,
	}

	public class Platform
	{
		public byte Major { get; set; }
		public byte Minor { get; set; }
		public PlatformArchitecture Architecture { get; set; }

		public bool IsSpecified {
			get { return Major != 0 || Minor != 0 || Architecture != 0; }
		}
	}

	public class PlatformSet
	{
		public PlatformSet ()
		{
		}

		public PlatformSet (ulong bits)
		{
			Mac.Architecture = (PlatformArchitecture) (bits >> 56);
			Mac.Major = (byte) (bits >> 48);
			Mac.Minor = (byte) (bits >> 40);
		}

		public Platform Mac { get; } = new Platform ();

		public static PlatformSet operator | (PlatformSet a, PlatformSet b)
		{
			if (a == null)
				return b;
			if (b == null)
				return a;
			var set = new PlatformSet ();
			set.Mac.Architecture = a.Mac.Architecture | b.Mac.Architecture;
			set.Mac.Major = (byte) (a.Mac.Major | b.Mac.Major);
			set.Mac.Minor = (byte) (a.Mac.Minor | b.Mac.Minor);
			return set;
		}
	}

	public class PlatformAvailability
	{
		public PlatformSet Introduced { get; set; }
		public PlatformSet Deprecated { get; set; }
		public PlatformSet Obsoleted { get; set; }
		public PlatformSet Unavailable { get; set; }

		public Platform GetIntroduced (PlatformKind kind)
		{
			return Introduced?.Mac;
		}

		public Platform GetDeprecated (PlatformKind kind)
		{
			return Deprecated?.Mac;
		}

		public Platform GetUnavailable (PlatformKind kind)
		{
			return Unavailable?.Mac;
		}
	}
}
