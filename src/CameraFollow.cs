using UnityEngine;

public class CameraFollow : MonoBehaviour 
{
	public Transform target;
	
	private float normalSpeed = 5;
	private float maxSpeed = 50;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(target != null)
		{
			Vector2 posA = new Vector2(transform.position.x, transform.position.z);
			Vector2 posB = new Vector2(target.position.x, target.position.z);
			Vector2 interpolated;
			
			//dont go above a certain distance
			if(Vector2.Distance(posA, posB) > 5f)
			{
				interpolated = Vector2.MoveTowards(posA, posB, maxSpeed * Time.deltaTime);
			}
			else
			{
				//lerp
				interpolated = Vector2.Lerp(posA, posB, normalSpeed * Time.deltaTime);
			}
			
			
			transform.position = new Vector3(interpolated.x, transform.position.y, interpolated.y);
		}	
	}
}
