/*
 * Launch stages reported through LianYunReport.ReportPhase, in the order they happen.
 */

namespace Test
{
	public enum LianYunPhase
	{
		Start_App,
		Begin_Sdk_Init,
		End_Sdk_Init,
		Begin_Sdk_InitSdk,
		End_Sdk_InitSdk,
		Begin_Base_Start,
		End_Base_Start,
		Done,
	}
}
