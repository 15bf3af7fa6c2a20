/*
 * Moves a networked projectile and resolves its hits. The server sets direction and owner through
 * SetDirection and SetOwner; these and destroyInstantly are SyncVars, so clients start the body
 * with the same velocity. On the server, a grenade waits out its timer and then spawns the
 * explosion prefab. Any other bullet damages what it touches and tells every client through
 * RpcDestroyBullet to spawn the hit effect and remove itself, and flamer bullets also spawn a Fire
 * object.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Bullet : NetworkBehaviour {
	public GameObject bulletHitGeneric;
	public GameObject bulletHitBlood;
	public float bulletSpeed = 20f;
	
	public bool isMissile = false;
	public bool isFlamer = false;
	public bool isGrenade = false;
	
	/// <summary>
	/// Seconds a grenade lives before exploding, counted down only on the server.
	/// </summary>
	private float grenadeTimer = 3f;
	[SyncVar]
	private Vector3 direction;
	[SyncVar]
	private NetworkInstanceId owner;
	
	[SyncVar]
	private bool destroyInstantly;
	
	// Use this for initialization
	void Start () 
	{
		GetComponent<Rigidbody>().velocity = direction * bulletSpeed;
	
		if(!destroyInstantly)
		{
			GetComponent<Rigidbody>().velocity = direction * bulletSpeed;
			
			//kill the bullet after 5s
			Destroy(gameObject, 5);
		}
		
		if(isGrenade)
		{
			// Grenades get a small upward boost and a random spin so they arc and tumble.
			GetComponent<Rigidbody>().velocity += Vector3.up * 2;
			GetComponent<Rigidbody>().AddTorque(Random.Range(0f, 20f), Random.Range(0f, 20f), Random.Range(0f, 20f));
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isServer && isGrenade)
		{
			grenadeTimer -= Time.deltaTime;
			if(grenadeTimer <= 0)
			{
				GameObject obj = Instantiate(bulletHitGeneric, transform.position, Quaternion.identity);
				obj.GetComponent<Explosion>().SetOwner(owner);
				NetworkServer.Spawn(obj);
				Destroy(gameObject);
			}
		}
	}
	
	void OnCollisionEnter(Collision c)
	{		
		// 0 selects the generic hit effect and 1 the blood effect; the value is passed to clients
		// in the RPC.
		int type = 0;
		
		if(c.gameObject.tag == "Player")
		{
			//this is so we can play the blood effect
			type = 1;
		}
		
		// Grenades ignore contact and detonate only on their timer.
		if(isServer && !isGrenade)
		{
			Health hp = c.gameObject.GetComponent<Health>();
			
			if(hp != null)
			{
				hp.TakeDamage(20f, owner);
			}
			
			// The first contact's normal orients the impact effect away from the struck surface.
			RpcDestroyBullet(c.contacts[0].normal, type);
			
			if(isFlamer)
			{
				GameObject obj = Instantiate(bulletHitGeneric, transform.position, Quaternion.identity);
				obj.GetComponent<Fire>().SetOwner(owner);
				NetworkServer.Spawn(obj);
			}
		}
	}
	
	public float GetSpeed()
	{
		return bulletSpeed;
	}
	
	public void SetDirection(Vector3 dir)
	{
		direction = dir;
	}
	
	public void SetOwner(NetworkInstanceId id)
	{
		owner = id;
	}
	
	[ClientRpc]
	private void RpcDestroyBullet(Vector3 normal, int hitType)
	{
		GameObject obj = null;
		
		// Flamer bullets spawn no client effect here; their Fire object is spawned by the server
		// in OnCollisionEnter.
		if(!isMissile && !isFlamer)
		{
			if(hitType == 1)
			{
				//hit a player
				obj = Instantiate(bulletHitBlood, transform.position, Quaternion.LookRotation(normal));
				
				// Child 1 of the blood prefab holds a Projector; its size is randomized between 1
				// and 3 and its rotation by a random angle so splats vary.
				obj.transform.GetChild(1).GetComponent<Projector>().orthographicSize = Random.Range(1.0f, 3.0f);
				
				obj.transform.GetChild(1).Rotate(0, 0, Random.Range(0, 360));
			}
			else
			{
				obj = Instantiate(bulletHitGeneric, transform.position, Quaternion.LookRotation(normal));	
			}
		}
		else if(isMissile)
		{
			obj = Instantiate(bulletHitGeneric, transform.position, Quaternion.LookRotation(normal));
			obj.GetComponent<Explosion>().SetOwner(owner);
		}
		
		Destroy(obj, 10);
		
		Destroy(gameObject);
	}
	
	public void DestroyInstantly()
	{
		destroyInstantly = true;
	}
}
