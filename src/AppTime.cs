/*
 * Copies Unity's Time values into static fields when Update is called, so other code reads the
 * values captured at the last call.
 */
using UnityEngine;

public static class AppTime
{
	public static float time = 0f;
	public static float deltaTime = 0f;
	public static float realtimeSinceStartup = 0f;
	public static float unscaledTime = 0f;
	public static float unscaledDeltaTime = 0f;

	public static void Update()
	{
		time = Time.time;
		deltaTime = Time.deltaTime;
		realtimeSinceStartup = Time.realtimeSinceStartup;
		unscaledTime = Time.unscaledTime;
		unscaledDeltaTime = Time.unscaledDeltaTime;
	}
}
