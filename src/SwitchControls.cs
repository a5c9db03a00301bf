/*
 * Runs a one-off camera sequence from a coroutine Start. It shows the circling camera with shake
 * layered on and waits for any input other than the left mouse button alone. It then starts the
 * player, swaps the enable and disable object sets, blends to the restricted third-person camera,
 * and blends back once the player's status reports dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwitchControls : MonoBehaviour {
    public CameraCircle cameraCircle;

    public Camera3rdPersonRestricted camera3rdRestricted;

    public List<GameObject> disable;
    public List<GameObject> enable;

    public float blendTime = 0.5f;
    public float blendTime2 = 2f;

    private GameObject player;
    private CameraControl control;

    private void Awake() {
        player = GameObject.FindWithTag("Player");
        control = GetComponent<CameraControl>();
    }

    private IEnumerator Start() {
        control.HardSwitchTo(cameraCircle);
        control.AddAdditiveCamera(
            GetComponent<CameraShaker>()
        );

        while (!Input.anyKey || Input.GetMouseButton(0)) {
            yield return null;
        }

        player.SendMessage("StartMoving");

        foreach (GameObject go in disable)
            go.active = false;
        foreach (GameObject go in enable)
            go.active = true;

        yield return control.CrossFadeTo(camera3rdRestricted, blendTime);

        CharacterStatus status = player.GetComponent<CharacterStatus>();

        while (status.statusMode != StatusMode.dead) {
            yield return null;
        }

        yield return control.CrossFadeTo(cameraCircle, blendTime);
    }
}
