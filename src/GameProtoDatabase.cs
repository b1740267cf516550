/*
 * Loads the game's protocol-buffer database, preferring a downloaded file and falling back to the
 * bundled ProtoDB/ProtoDB asset, then deserializes it as a ProtoDatabase. On success the loaded
 * entries are exposed through _datas. On failure the log parameters gathered along the way go to a
 * delayed remote log, for example "database=ProtoDB/ProtoDB&exception=<message>&fileLength=1024".
 * Either way the type-search cache is then reset, and experiment overrides and the entity
 * load-balance setting are initialized.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

public class GameProtoDatabase : SVProtoDatabase
{
	protected override void Load()
	{
		string logParameters = string.Empty;
		byte[] protoDBBytes = null;

		try
		{
			if (!string.IsNullOrEmpty(SVAssetManager.DownloadedProtoDBPath))
			{
				logParameters += "database=" + SVAssetManager.DownloadedProtoDBPath;
				protoDBBytes = File.ReadAllBytes(SVAssetManager.DownloadedProtoDBPath);
				Debug.Log(string.Format("Protocol buffer file {0} loaded, size {1} bytes.", SVAssetManager.DownloadedProtoDBPath, protoDBBytes.Length));
			}
			else
			{
				string protoDBFileName = "ProtoDB/ProtoDB";
				logParameters += "database=" + protoDBFileName;
				TextAsset protoDBFile = SVAssetManager.Load<TextAsset>(protoDBFileName);
				if (protoDBFile == null)
				{
					Debug.LogError("Proto database file not found: " + protoDBFileName);
				}
				else
				{
					Debug.Log(string.Format("Protocol buffer file {0} loaded, size {1} bytes.", protoDBFileName, protoDBFile.bytes.Length));
					protoDBBytes = protoDBFile.bytes;
				}
			}

			// If the bundled asset was missing, protoDBBytes is still null here, so the
			// MemoryStream constructor throws and the catch below records it.
			MemoryStream ms = new MemoryStream(protoDBBytes);
			SVProtoSerializer2 serializer = new SVProtoSerializer2();
			_protoDB = serializer.Deserialize(ms, null, typeof(ProtoDatabase)) as ProtoDatabase;
		}
		catch (System.Exception e)
		{
			logParameters += "&exception=" + e.Message;
			if (protoDBBytes != null)
			{
				// Added only when bytes were read, so a logged length shows the failure came after
				// reading.
				logParameters += "&fileLength=" + protoDBBytes.Length;
			}
			Debug.LogError("SVProtoDatabase Load got exception " + e.Message);
		}
		
		if(_protoDB != null)
		{	
			_datas = _protoDB.datas;
		}
		else
		{
			SVDebugLog.DelayedSplunkLog(null, "ProtoDB", logParameters);
		}
		_cachedSOSearches = new Dictionary<System.Type, System.Collections.IDictionary>();
		GameExperimentOverrideManager.Initialize();
		SVEntityChunkManager.EntityLoadBalance = (int)SVProtoDatabase.GetSetting("EntityLoadBalance");
	}
}
