using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// The whole data file: every record under its id.
/// </summary>
[ProtoContract]
public class ProtoDatabase
{
	public ProtoDatabase()
	{
		datas = new Dictionary<string, ProtoData>();
	}

	[ProtoMember(1, IsRequired = false)]
	public Dictionary<string, ProtoData> datas { get; set; }
}
