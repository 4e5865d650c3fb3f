// Does the host's part: loads a debuggee assembly, sets the macOS version, and asks the adaptor
// about each method that the assembly's types declare.
using System;
using System.Reflection;
using Mono.Debugger.Soft;
using Mono.Debugging.Evaluation;
using MonoDevelop.Debugger.Soft.MonoMac;

class Program
{
	static int Main (string[] args)
	{
		if (args.Length < 2) {
			Console.WriteLine ("usage: dotnet run --project example -- <debuggee.dll> <macOS version>");
			return 1;
		}

		var assembly = Assembly.LoadFrom (args[0]);
		MonoDevelop.Core.MacSystemInformation.OsVersion = Version.Parse (args[1]);
		var adaptor = new MonoMacDebuggerAdaptor ();
		var flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		foreach (var type in assembly.GetTypes ()) {
			foreach (var method in type.GetMethods (flags)) {
				bool safe = adaptor.IsSafeToInvokeMethod (new EvaluationContext (), new MethodMirror (method), null);
				Console.WriteLine ("{0}.{1}: {2}", type.FullName, method.Name, safe ? "safe" : "refused");
			}
		}
		return 0;
	}
}
