using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pictures of players on the social network, by address, loaded once. The social network
/// here has no pictures to give, so a picture loads as none.
/// </summary>
public class SVSocialPictureCache
{
	public class Handle
	{
		private static readonly Dictionary<string, Handle> _handles = new Dictionary<string, Handle>();

		public Texture Texture { get; private set; }

		public static Handle GetHandle(string url)
		{
			Handle handle;
			if (!_handles.TryGetValue(url, out handle))
			{
				handle = _handles[url] = new Handle();
			}
			return handle;
		}

		public IEnumerable LoadTexture()
		{
			yield break;
		}
	}
}
