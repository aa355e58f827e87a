/*
 * Top-level states: SplashScreen at 0 and inGame at 1.
 */
namespace LoF
{
	public enum globalState
	{
		SplashScreen,
		inGame
	}
}
