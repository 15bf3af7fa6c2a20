/*
 * A weapon carries its bullet template and fire delay, plus two synced values that let every
 * client re-parent a spawner-created weapon.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Weapon : NetworkBehaviour {
    public GameObject bullet;
    public float fireDelay = 0.5f;

    [SyncVar]
    private NetworkInstanceId parentNetId;
    [SyncVar]
    private bool spawnedItem;

    void Start() {
        //a weapon spawned by an ItemSpawner puts itself into that spawner's slot
        if (spawnedItem) {
            // Needs a scene object named "ItemSpawn_" followed by the synced id.
            transform.parent = GameObject.Find("ItemSpawn_" + parentNetId).transform;
            transform.localPosition = Vector3.zero;
        }
    }

    public void SetParentNetId(NetworkInstanceId id) {
        parentNetId = id;
    }

    public void SetSpawnedItem(bool spawned) {
        spawnedItem = spawned;
    }
}
