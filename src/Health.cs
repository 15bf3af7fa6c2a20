/*
 * Handles networked health and respawning on the server. TakeDamage lowers the synced curHealth.
 * When a respawnable object reaches zero, it is hidden on all clients, the damaging owner gains a
 * score and the victim a death, and a timer starts. Update runs that timer down to move, heal and
 * re-show the object. The local player's HP label is refreshed every frame.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Health : NetworkBehaviour {

    [SyncVar]
    public float curHealth;
    public float health = 100f;

    public GameObject deathFX;
    public GameObject[] setActiveOnDeath;
    public GameObject[] setInctiveOnDeath;
    public bool enableRigidbodyOnDeath;

    public bool canRespawn;
    private float respawnTime = 5f;
    private float curRespawnTime;
    /// <summary>
    /// False marks a pending teleport. It is set back to true once the move is sent, so the move
    /// happens once per death.
    /// </summary>
    private bool positionSet = true;
    private bool respawning;

    private Text uiHealth;

    // Use this for initialization
    void Start () {
        curHealth = health;
        if (isLocalPlayer) {
            uiHealth = GameObject.Find("PlayerStatus").transform.GetChild(2).GetComponent<Text>();
        }
	}
	
	// Update is called once per frame
	void Update () {
        if (isLocalPlayer) {
            uiHealth.text = "HP: " + Mathf.Ceil(curHealth) + " / " + health;
        }
        
        if (!isServer) {
            return;
        }

        if (curRespawnTime > 0) {
			curRespawnTime -= Time.deltaTime;
            // With respawnTime at 5, the object stays hidden where it died for 4.5 s. It then
            // moves to a random "Respawn"-tagged point with full health and reappears 0.5 s later.
            if (curRespawnTime <= 0.5f && !positionSet) {
                GameObject[] spawnPointGOs = GameObject.FindGameObjectsWithTag("Respawn");
                RpcMovePosition(spawnPointGOs[Random.Range(0, spawnPointGOs.Length)].transform.position);
                positionSet = true;
                curHealth = health;
            }
			if (curRespawnTime <= 0) {
                respawning = false;
                RpcSetVisible(true);
                GetComponent<Movement>().SetRespawning(false);
                GetComponent<Movement>().RpcChangeCameraTarget(GetComponent<NetworkIdentity>().netId);
                GetComponent<Shooting>().CmdPickUpPistol(GetComponent<Shooting>().currentWeapon.gameObject);
            }
        }
	}

    public void TakeDamage(float amt, NetworkInstanceId owner) {
        if (!isServer) {
            return;
        }
        curHealth -= amt;

        if (canRespawn) {
            // The respawning flag blocks a second death while already dead, so hits during the
            // timer add no score or deaths. Any damage they do is undone when health resets at the
            // teleport.
            if (curHealth <= 0 && !respawning) {
                respawning = true;
                curRespawnTime = respawnTime;
                positionSet = false;
                RpcSetVisible(false);
                GetComponent<Movement>().SetRespawning(true);
                GetComponent<Movement>().RpcChangeCameraTarget(owner);
                // A self-inflicted death gives no score but still counts as a death.
                if (owner != GetComponent<NetworkIdentity>().netId) {
                    GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().RpcIncrementScore(owner);
                }
                GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().RpcIncrementDeaths(GetComponent<NetworkIdentity>().netId);


            }
        }
    }
    void OnDamage(float newHealth) {
    }

    [ClientRpc]
    void RpcStartRespawn() {
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    [ClientRpc]
    void RpcMovePosition(Vector3 position) {
		transform.position = position;
	}

    [ClientRpc]
    void RpcSetVisible(bool vis) {
        GetComponent<Collider>().enabled = vis;
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(vis);
        }
        GetComponent<Movement>().ShowNametag(vis);
    }
}
