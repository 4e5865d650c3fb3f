// Stand-in for the IDE's query of the running macOS version. These machines are not macOS, so the
// host's part sets it; it defaults to the running OS's own version.
using System;

namespace MonoDevelop.Core
{
	public static class MacSystemInformation
	{
		public static Version OsVersion { get; set; } = Environment.OSVersion.Version;
	}
}
