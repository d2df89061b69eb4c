/*
 * Internal error categories; None is zero and so the default value.
 */
namespace HutongGames.PlayMaker.Actions
{
	internal enum ErrorType
	{
		None = 0,
		Patch = 1,
		Apk = 2,
		Net = 3,
		Size = 4,
		Bind = 5,
		Sys = 6,
	}
}
