/*
 * Declares Init, ReportPhase and a private OnUpdate, each with an empty body.
 */
using UnityEngine;
using Test;

public static class LianYunReport
{
	public static void Init()
	{

	}

	static void OnUpdate()
	{

	}

	public static void ReportPhase(LianYunPhase phase)
	{

	}
}
