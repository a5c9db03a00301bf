/*
 * Serializable data for one mission: pointer, city, info, number and scene.
 */
using UnityEngine;
[System.Serializable]
public class Mission{
	public string pointerName="MAP POINTER 1";
	public string cityName="";
	public string missionInfo="";
	public string number="#1";
	public string sceneName="_Mission 1";
}
