/*
 * Holds loader platform data and supported languages; Clear resets only the platform list and
 * current platform.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLoaderModel
{
	public List<PlatformInfo> platform_list;
	public PlatformInfo platform;
	public string[] supported_langs;
	public PlatformInfo last_platform;
	
	public GameLoaderModel()
	{
		
	}
	
	public void Clear()
	{
		platform_list = null;
		platform = null;
	}
}
