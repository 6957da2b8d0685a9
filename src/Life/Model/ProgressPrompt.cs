/*
 * Progress-related prompts, numbered implicitly from ExitGame at 0 to LoginFailedHint at 7.
 */
namespace Life.Model
{
	using System;

	[Serializable]
	public enum ProgressPrompt
	{
		ExitGame,
		ConnectCloud,
		DisconnectCloud,
		ProgressLoadSource,
		ProgressRegisterSource ,
		HintOffline ,
		ProgressReset ,
		LoginFailedHint
	}
}
