using System;

/// <summary>
/// Marks a static method that registers expression functions; ProtoExpression.SetupMethodTable
/// calls each once at the start.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class ProtoExpressionMethodTableSetupAttribute : Attribute
{
}
