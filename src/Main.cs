/*
 * Scene entry component: it logs, runs EmptyMain's engine setup, then calls
 * MM.game_loader.StartGame.
 */
using UnityEngine;
using UnityEngine.UI;
using Test;
using mygui2;

class Main : EmptyMain
{
	protected override void Start()
	{
		Log.LogGameState("Main.Start");
        base.Start();
        MM.game_loader.StartGame();
	}
}
