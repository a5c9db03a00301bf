/*
 * Three menu kinds; none comes last, so it is 2 and the default 0 is appearanceMenu.
 */
using UnityEngine;

public enum MenuType {
	appearanceMenu,
	weaponsMenu,
	none
}
