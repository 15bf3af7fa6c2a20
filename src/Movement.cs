/*
 * Moves the local player over the ground plane from the Horizontal and Vertical axes, turning it
 * to face its motion, unless it is respawning; every copy shows the synced nickname on its
 * nametag. On start the local player loads its nickname from prefs and points the main camera at
 * itself through RpcChangeCameraTarget.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Movement : NetworkBehaviour {
    public float speed = 5f;
    public Text nametag;

    [SyncVar]
    public string nickname;
    private bool respawning;

    void Start() {
        if (isLocalPlayer) {
            nickname = PlayerPrefs.GetString("nickname");
            RpcChangeCameraTarget(netId);
        }
    }

    void Update() {
        nametag.text = nickname;
        if (!isLocalPlayer || respawning) {
            return;
        }

        Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        if (move.magnitude > 0) {
            // Example: Horizontal 1 at speed 5 moves the player 0.1 units per 0.02-second frame.
            transform.position += move * speed * Time.deltaTime;
            transform.forward = move;
        }
    }

    public void SetRespawning(bool isRespawning) {
        respawning = isRespawning;
    }

    public void ShowNametag(bool show) {
        nametag.gameObject.SetActive(show);
    }

    [ClientRpc]
    public void RpcChangeCameraTarget(NetworkInstanceId id) {
        if (isLocalPlayer) {
            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>().target = ClientScene.FindLocalObject(id).transform;
        }
    }
}
