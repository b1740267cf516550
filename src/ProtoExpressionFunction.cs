/// <summary>
/// A function that expressions can call: it takes the call's arguments and gives its value.
/// </summary>
public delegate object ProtoExpressionFunction(object[] args);
