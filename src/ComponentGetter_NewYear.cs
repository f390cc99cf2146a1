/*
 * Singleton that holds the New Year minigame's objects, canvas and logic.
 */
using UnityEngine;

public class ComponentGetter_NewYear : Singleton<ComponentGetter_NewYear> {

	public GameObject gameObjects, gameCanvas;
	public BunnyGameLogic gameLogic;
}
