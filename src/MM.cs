/*
 * Holds the loader's one GameLoaderControl, which Main starts and the game reaches later (e.g.
 * UpdatePlatform from its settings).
 */

public static class MM
{
	public static readonly GameLoaderControl game_loader = new GameLoaderControl();
}
