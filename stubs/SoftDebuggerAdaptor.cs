// Stand-in for the IDE's soft debugger: the base adaptor that the add-in overrides, and the
// evaluation context that it passes through unread.
namespace Mono.Debugging.Evaluation
{
	public class EvaluationContext
	{
	}
}

namespace Mono.Debugging.Soft
{
	using Mono.Debugging.Evaluation;

	public class SoftDebuggerAdaptor
	{
		// The host's default: any method may be invoked.
		public virtual bool IsSafeToInvokeMethod (EvaluationContext ctx, object method, object obj)
		{
			return true;
		}
	}
}
