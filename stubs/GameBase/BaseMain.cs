// Stands in for the game's main assembly: the type the loader creates and starts once GameBase is loaded.

public class BaseMain : IGamePlugin
{
	public void Start()
	{
		Log.LogGameState("BaseMain.Start, the game has started");
	}
}
