using System;

/// <summary>
/// An expression that cannot be evaluated: its text, a function or an argument is wrong.
/// </summary>
public class ProtoExpressionException : Exception
{
	public ProtoExpressionException(string message) : base(message)
	{
	}
}
