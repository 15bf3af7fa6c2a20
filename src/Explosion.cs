/*
 * Applies an explosion's damage and knockback as soon as it is created. After playing a random
 * clip and scheduling its removal in ten seconds, it gathers colliders within range and casts a
 * ray toward a point one unit above each. A ray hit on any layer other than Bullet or Player
 * blocks the target. Unblocked objects with Health take damage that falls off linearly with
 * distance, credited to the owner set by SetOwner, and unblocked rigidbodies get a fixed force.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Explosion : MonoBehaviour 
{
	public LayerMask ignoreLayers;
	NetworkInstanceId owner;	
	public AudioClip[] explosionSFX;
	
	public float range = 10.0f;
	public float damage = 150.0f;
	
	// Use this for initialization
	void Start () 
	{
		GetComponent<AudioSource>().PlayOneShot(explosionSFX[Random.Range(0, explosionSFX.Length)]);
		
		Destroy(gameObject, 10);
		
		//applies force and damage to nearby objects
		Collider[] col = Physics.OverlapSphere(transform.position, range);
		
		foreach(Collider c in col)
		{
			bool hit = true;
			bool blockChecked = false;
			Vector3 toTarget = (c.transform.position + Vector3.up) - transform.position;
			Health hp = c.GetComponent<Health>();
			
			if(hp != null)
			{				
				//cast a ray to make sure nothing is blocking
				Debug.DrawRay(transform.position, toTarget, Color.green, 10);
				// RaycastAll reports every hit along the line, so bullet and player colliders can
				// be passed over while anything else stops the blast.
				RaycastHit[] hits = Physics.RaycastAll(transform.position, toTarget, toTarget.magnitude);
				
				blockChecked = true;
				
				foreach(RaycastHit r in hits)
				{
					string layerName = LayerMask.LayerToName(r.collider.gameObject.layer);
					
					if(layerName != "Bullet" && layerName != "Player")
					{
						Debug.Log("H: Ray hit blocking: " + r.collider + ", " + layerName);
						hit = false;
						break;
					}
					else
					{
						Debug.Log("H: Ray hit non-blocking: " + r.collider + ", " + layerName);
					}
				}
				
				if(hit)
				{
					float dist = Vector3.Distance(transform.position, c.transform.position);
					
					// Linear falloff: with range 10 and damage 150, a target 4 units away gets a
					// multiplier of 0.6 and takes 90.
					float multiplier = 1 - (dist / range);
					
					Debug.Log("Explosion " + dist + " units away causes " + multiplier + "% (" + (damage * multiplier) + ") damage");
					
					// Distance is measured to the collider's transform, which can lie beyond range
					// even when its bounds overlap the sphere, giving a multiplier of zero or
					// less.
					if(multiplier > 0)
					{
						hp.TakeDamage(damage * multiplier, owner);
					}
				}
			}
			
			Rigidbody r2 = c.GetComponent<Rigidbody>();
			
			if(r2 != null)
			{
				// Reuses the ray result from the Health check, so an object with both components
				// is tested only once.
				if(!blockChecked)
				{
					//cast a ray to make sure nothing is blocking
					RaycastHit[] hits = Physics.RaycastAll(transform.position, toTarget, toTarget.magnitude);
					
					foreach(RaycastHit r in hits)
					{
						string layerName = LayerMask.LayerToName(r.collider.gameObject.layer);
						
						if(layerName != "Bullet" && layerName != "Player")
						{
							Debug.Log("R: Ray hit blocking: " + r.collider + ", " + layerName);
							hit = false;
							break;
						}
						else
						{
							Debug.Log("R: Ray hit non-blocking: " + r.collider + ", " + layerName);
						}
					}
				}
				
				if(hit)
				{
					r2.AddExplosionForce(1000, transform.position, range);
				}
			}
		}
	}
	
	public void SetOwner(NetworkInstanceId id)
	{
		owner = id;
	}
}
