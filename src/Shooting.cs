/*
 * Arms each player and fires for the local one. Start asks for the pistol, which CmdPickUpWeapon
 * copies, parents at the player's centre and keeps as currentWeapon after removing the weapon held
 * before. While Fire1 is held and the weapon is shown, Update spaces shots by the weapon's
 * fireDelay and CmdFire spawns a bullet aimed where the player faces.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Shooting : NetworkBehaviour {
    public GameObject pistol;
    public Weapon currentWeapon;
    private float curFireDelay;

    void Start() {
        CmdPickUpPistol(null);
    }

    void Update() {
        if (curFireDelay > 0) {
            curFireDelay -= Time.deltaTime;
        }

        //the weapon is hidden while the player is dead
        if (isLocalPlayer && Input.GetButton("Fire1") && curFireDelay <= 0 && currentWeapon.gameObject.activeSelf) {
            // The delay is reloaded before firing, so holding Fire1 fires once per fireDelay
            // seconds.
            curFireDelay = currentWeapon.fireDelay;
            CmdFire(transform.forward);
        }
    }

    [Command]
    void CmdFire(Vector3 direction) {
        //start the bullet clear of our own collider
        Vector3 start = transform.position + direction * (GetComponent<SphereCollider>().radius + 0.5f);
        GameObject bullet = Instantiate(currentWeapon.bullet, start, Quaternion.LookRotation(direction));
        bullet.GetComponent<Bullet>().SetDirection(direction);
        bullet.GetComponent<Bullet>().SetOwner(netId);
        NetworkServer.Spawn(bullet);
    }

    public GameObject GetCurWpn() {
        return currentWeapon.gameObject;
    }

    [Command]
    public void CmdPickUpWeapon(GameObject item, GameObject current) {
        NetworkServer.Destroy(current);
        GameObject weapon = Instantiate(item);
        weapon.transform.parent = transform;
        weapon.transform.localPosition = Vector3.zero;
        currentWeapon = weapon.GetComponent<Weapon>();
        currentWeapon.SetSpawnedItem(false);
        NetworkServer.Spawn(weapon);
    }

    [Command]
    public void CmdPickUpPistol(GameObject current) {
        CmdPickUpWeapon(pistol, current);
    }
}
