using UnityEngine;

public class AnimationEventHandler : MonoBehaviour 
{
	public AudioClip[] footsteps;
	private float curFootStepDelay;
	private float footStepDelay = 0.2f;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(curFootStepDelay > 0)
		{
			curFootStepDelay -= Time.deltaTime;
		}
	}
	
	/// <summary>
	/// At most one footstep plays every 0.2 s; calls during the cooldown are dropped, not queued.
	/// </summary>
	public void PlayFootStep()
	{
		if(curFootStepDelay > 0)
		{
			//still cooling down
			return;
		}
		
		GetComponent<AudioSource>().PlayOneShot(footsteps[Random.Range(0, footsteps.Length)]);
		curFootStepDelay = footStepDelay;
	}
}
