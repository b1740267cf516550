using System;
using UnityEngine;

/// <summary>
/// What the game asks of an expression that the data may leave out (null).
/// </summary>
public static class ProtoExpressionExtensions
{
	public static bool IsNullOrEmpty(this ProtoExpression expression)
	{
		return expression == null || string.IsNullOrEmpty(expression.expression);
	}

	/// <summary>
	/// The expression's value, or defaultValue where there is no expression or it fails; a failure
	/// is logged with what failed.
	/// </summary>
	public static T EvaluateOrDefault<T>(this ProtoExpression expression, T defaultValue)
	{
		if (expression.IsNullOrEmpty())
		{
			return defaultValue;
		}
		try
		{
			return expression.Evaluate<T>();
		}
		catch (Exception e)
		{
			Debug.LogWarning("Expression \"" + expression.expression + "\" failed: " + e.Message);
			return defaultValue;
		}
	}
}
