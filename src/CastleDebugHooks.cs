/*
 * Holds a static file path and HUD flag map; constructor, Awake and Start do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CastleDebugHooks : MonoBehaviour
{
	private static string filePath;

	private Dictionary<string, bool> hudElements;

	public CastleDebugHooks()
	{
	}

	private void Awake()
	{
	}

	private void Start()
	{
	}

}
