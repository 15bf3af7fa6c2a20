using UnityEngine;
using UnityEngine.Networking;

public class Fire : NetworkBehaviour 
{
	NetworkInstanceId owner;
	
	//there is a chance of the flame staying alive
	[SyncVar]
	float setAliveTime = 1f;
	float minAliveTime = 1f;
	float maxAliveTime = 5f;
	float stayAliveChance = 0.2f;
	
	float damagePerSecond = 30f;
	
	// Use this for initialization
	void Start () 
	{
		if(!isServer)
		{
			return;
		}
		
		// 20% of flames burn for 1 to 5 s and are destroyed 5 s later. The rest are destroyed
		// after 0.5 s.
		if(Random.value <= stayAliveChance)
		{
			//stay alive for a longer time
			setAliveTime = Random.Range(minAliveTime, maxAliveTime);
			Destroy(gameObject, setAliveTime + 5f);
		}
		else
		{
			//kill the object quickly
			Destroy(gameObject, 0.5f);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Once time runs out, emission stops and the trigger stops dealing damage.
		if(setAliveTime <= 0)
		{
			GetComponent<ParticleSystem>().Stop();
			GetComponent<SphereCollider>().enabled = false;
		}
		
		if(!isServer)
		{
			return;
		}
		
		setAliveTime -= Time.deltaTime;
	}
	
	void OnTriggerStay(Collider c)
	{
		Health hp = c.GetComponent<Health>();
		
		if(hp != null)
		{
			// Scaling by deltaTime gives 30 damage per second of contact.
			hp.TakeDamage(damagePerSecond * Time.deltaTime, owner);
		}
	}
	
	public void SetOwner(NetworkInstanceId id)
	{
		owner = id;
	}
}
