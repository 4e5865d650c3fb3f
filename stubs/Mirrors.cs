// Stand-in for the soft debugger's mirrors of the debuggee, backed by System.Reflection over the
// debuggee's loaded assembly instead of a debugger connection. Argument values stay boxed just as
// reflection gives them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Mono.Debugger.Soft
{
	public class TypeMirror
	{
		public TypeMirror (Type type)
		{
			FullName = type.FullName;
		}

		public string FullName { get; }
	}

	public class MethodMirror
	{
		readonly MethodBase method;

		public MethodMirror (MethodBase method)
		{
			this.method = method;
			DeclaringType = new TypeMirror (method.DeclaringType);
		}

		public TypeMirror DeclaringType { get; }

		// With inherit, the attributes of the base method that this one overrides come too.
		public CustomAttributeDataMirror[] GetCustomAttributes (bool inherit)
		{
			var attrs = method.GetCustomAttributesData ().AsEnumerable ();
			var baseMethod = (method as MethodInfo)?.GetBaseDefinition ();
			if (inherit && baseMethod != null && baseMethod != method)
				attrs = attrs.Concat (baseMethod.GetCustomAttributesData ());
			return attrs.Select (a => new CustomAttributeDataMirror (a)).ToArray ();
		}
	}

	public class CustomAttributeDataMirror
	{
		public CustomAttributeDataMirror (CustomAttributeData data)
		{
			Constructor = new MethodMirror (data.Constructor);
			ConstructorArguments = data.ConstructorArguments.Select (a => new CustomAttributeTypedArgumentMirror (a)).ToList ();
			NamedArguments = data.NamedArguments.Select (a => new CustomAttributeNamedArgumentMirror (a)).ToList ();
		}

		public MethodMirror Constructor { get; }
		public IList<CustomAttributeTypedArgumentMirror> ConstructorArguments { get; }
		public IList<CustomAttributeNamedArgumentMirror> NamedArguments { get; }
	}

	public class CustomAttributeTypedArgumentMirror
	{
		public CustomAttributeTypedArgumentMirror (CustomAttributeTypedArgument arg)
		{
			if (arg.ArgumentType.IsEnum)
				Value = new EnumMirror (arg.Value);
			else
				Value = new PrimitiveValue (arg.Value);
		}

		public object Value { get; }
	}

	public class CustomAttributeNamedArgumentMirror
	{
		public CustomAttributeNamedArgumentMirror (CustomAttributeNamedArgument arg)
		{
			// The named argument's member goes into Property whether it is a property or a field,
			// whereas the soft debugger's mirror splits these into Property and Field and leaves
			// Property null for a field.
			Property = arg.MemberInfo;
			TypedValue = new CustomAttributeTypedArgumentMirror (arg.TypedValue);
		}

		public MemberInfo Property { get; }
		public CustomAttributeTypedArgumentMirror TypedValue { get; }
	}

	public class PrimitiveValue
	{
		public PrimitiveValue (object value)
		{
			Value = value;
		}

		public object Value { get; }
	}

	public class EnumMirror
	{
		public EnumMirror (object value)
		{
			Value = value;
		}

		public object Value { get; }
	}
}
