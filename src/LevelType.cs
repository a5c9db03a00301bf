/*
 * Five level-loading choices, from reloading the current level to loading the end screen.
 */
using UnityEngine;

public enum LevelType {
	reloadCurrent,
	loadNext,
	loadLevelNumber,
	loadMainMenu,
	loadEndScreen
}
