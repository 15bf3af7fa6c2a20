/*
 * Periodically spawns a random networked pickup on a pad and lets players take it. While the pad
 * is empty, the server counts down spawnTimer seconds, then instantiates an item under itemSlot
 * and spawns it. The synced hasItem flag shows or hides the pad's first child on every machine.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ItemSpawner : NetworkBehaviour{
    [SyncVar]
    bool hasItem;
    public Transform itemSlot;
    float curSpawnTimer;
    float spawnTimer = 5f;

    public GameObject[] spawnableItems;

    float itemRotateSpeed = 50f;

    // Use this for initialization
    void Start () {
        curSpawnTimer = spawnTimer;
        // Naming the slot after this spawner's netId gives each pad a distinct name.
        itemSlot.name = "ItemSpawn_" + GetComponent<NetworkIdentity>().netId.ToString();
    }
	
	// Update is called once per frame
	void Update () {
        itemSlot.transform.Rotate(itemRotateSpeed * Time.deltaTime, 0, 0);
        if (hasItem) {
            transform.GetChild(0).gameObject.SetActive(true);
        } else {
            transform.GetChild(0).gameObject.SetActive(false);
        }
        if (isServer) {
            if (!hasItem) { 
                curSpawnTimer -= Time.deltaTime;
            }

            if (curSpawnTimer <= 0) {
                curSpawnTimer = spawnTimer;
                hasItem = true;
                GameObject weapon = Instantiate(spawnableItems[Random.Range(0, spawnableItems.Length)]);
                weapon.transform.parent = itemSlot;
                weapon.transform.localPosition = Vector3.zero;
                weapon.GetComponent<Weapon>().SetParentNetId(GetComponent<NetworkIdentity>().netId);
                weapon.GetComponent<Weapon>().SetSpawnedItem(true);
                NetworkServer.Spawn(weapon);
            }
        }
	}

    /// <summary>
    /// Any instance that sees a player enter asks that player's Shooting to take the slot's item.
    /// It then clears hasItem and asks the server to destroy the item.
    /// </summary>
    void OnTriggerEnter(Collider c) {
        if (hasItem && c.tag == "Player") {
            c.GetComponent<Shooting>().CmdPickUpWeapon(itemSlot.GetChild(0).gameObject, c.GetComponent<Shooting>().GetCurWpn());
            hasItem = false;
            CmdPickUpItem();

        }
    }
    [Command]
    void CmdPickUpItem() {
        NetworkServer.Destroy(itemSlot.GetChild(0).gameObject);
        hasItem = false;
    }
}
