using ProtoBuf;

/// <summary>
/// A condition or an amount in the game's data, kept as the text of an expression.
/// </summary>
[ProtoContract]
public class ProtoExpression
{
	[ProtoMember(1, IsRequired = false)]
	public string expression { get; set; }
}
