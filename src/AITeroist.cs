/*
 * Drives a ranged enemy through wandering between random child points of WaypointPathfinder,
 * following a route to the player's last seen position, and attacking. Update runs the travelling
 * modes through checkAttackPlayer, FindPath and MoveMethod, while the Patrol coroutine started in
 * Start runs attack mode, chasing or turning and then waiting on Shoot. Shoot sends a Fire message
 * down the object's hierarchy and deals no damage itself. MoveTowards and MoveMethod share
 * timeCount and lastPos: about two seconds of barely moving triggers a jump, and on a route it
 * also drops the route and returns to wandering.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AITeroist : Pathfinding
{
		
	
	/// <summary>
	/// The Linecast in CanSeeTarget uses this; sight only counts when the first hit is the player's
	/// own transform.
	/// </summary>
	public LayerMask layerMask = new LayerMask();	////the layer that the player is on.	
	private Vector3 targetRandom;
	public Transform nodeArrayPoints;
	
	
	
	/// <summary>
	/// Object holding the Animation component; every clip call goes through it rather than this
	/// object.
	/// </summary>
	public GameObject anim;
	
	private Transform target; //the enemy's target
	
	private LineRenderer lineRenderer;
	
	
	private bool grounded = false;
	
	private bool jumping = false;
	
	public AudioClip fireSound;
    private State state = State.GORANDOM;


    public float shootRange = 15f; //if you get this close to the player, fire!
	public float shootAngle = 4f; //if player within this angle, fire
	public float dontComeCloserRange = 5f; //once we reach this distance, stop moving towards player
	public float attackRange = 30f;
	public float delayShootTime = 0.35f;
    public float speed = 5.0f;
    public float rotationSpeed = 1.0f;
    /// <summary>
    /// Set whenever targetRandom changes and cleared by FindPath after one request.
    /// </summary>
    private bool findNext = true;
	private bool newMovement = false;

	/// <summary>
	/// Shared by MoveTowards and MoveMethod, each adding to it or resetting it against lastPos.
	/// </summary>
	private float timeCount;
	private Vector3 lastPos;
	
	private float gravity = 10.0f;
	
	// Use this for initialization
	void Start ()
	{
		lineRenderer =gameObject.GetComponent<LineRenderer>();
	
		nodeArrayPoints = GameObject.Find("WaypointPathfinder").transform;
		
		target = GameObject.FindGameObjectWithTag("Player").transform;
		
		// Clips share one layer so each CrossFade fades out the others; shoot plays at 0.4 speed
		// and run at 1.2.
		anim.GetComponent<Animation>()["idle"].layer = -1;
		anim.GetComponent<Animation>()["shoot"].layer = -1;
		anim.GetComponent<Animation>()["shoot"].speed = 0.4f;
		anim.GetComponent<Animation>()["run"].layer = -1;
		anim.GetComponent<Animation>()["run"].speed = 1.2f;

		anim.GetComponent<Animation>().Stop();
		
		GetComponent<Rigidbody>().freezeRotation = true;
		
		
		anim.GetComponent<Animation>().Play("idle");
		
		
		
		// Any child index from 0 to childCount-1 can be drawn; the waypoint object needs at least
		// one child.
		targetRandom = nodeArrayPoints.GetChild(Random.Range(0,nodeArrayPoints.transform.childCount)).position;
		lastPos = new Vector3(transform.position.x,transform.position.y,transform.position.z);
		
		state = State.GORANDOM;
		
		
		
		
		StartCoroutine (Patrol ());	
	}
	
	
	/// <summary>
	/// Acts only in ATTACK, otherwise waits a frame; yielding on Shoot keeps the enemy still until
	/// the shot sequence ends.
	/// </summary>
	IEnumerator Patrol ()
	{
		while (true) {
			
		if (state == State.ATTACK)
			
			{
	
			if (CanSeeTarget ())
			{
				Vector3 lastVisiblePlayerPosition = target.position;
				
				float distance = Vector3.Distance (transform.position, target.position);
				
				// By default it stops closing in at 5 units and only turns to face the player.
				if (distance > dontComeCloserRange) {
					lastVisiblePlayerPosition = target.position;
					MoveTowards (lastVisiblePlayerPosition);
				} else {
					RotateTowards (lastVisiblePlayerPosition);
				}
				
				//attack the player if you're looking at player
				Vector3 forward = transform.TransformDirection (Vector3.forward);
				Vector3 targetDirection = lastVisiblePlayerPosition - transform.position;
				targetDirection.y = 0f;
				float angle = Vector3.Angle (targetDirection, forward);
				// Needs both the 15-unit range and the 4° horizontal cone by default.
				if (distance < shootRange && angle < shootAngle) {
					yield return StartCoroutine ("Shoot");
				}
				
				
			}
			else
			{
				// Update takes over and routes to the player's position from this frame.
				state = State.GOTOLASTPOSTARGET;
				findNext = true;
				targetRandom.Set(target.position.x,target.position.y,target.position.z);
			}
				
				
		}
		
		yield return null;
		}
	}
	
	bool CanSeeTarget ()
	{
		RaycastHit hit;
		// A hit on any other collider first, or no hit, means the player is hidden.
		bool mLinecast = Physics.Linecast(transform.position, target.position,out hit,layerMask );
		
		if(mLinecast)
		{
			return (hit.transform == target);
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Blocked until OnCollisionStay clears jumping; the push is 280 times mass, the same for any
	/// mass.
	/// </summary>
	public void jump()
	{
		if(jumping)
			return;
		
		anim.GetComponent<Animation>().CrossFade("jump");
		GetComponent<Rigidbody>().AddForce(new Vector3(0,280*GetComponent<Rigidbody>().mass,0));
		
		jumping = true;
		
	}
	
	/// <summary>
	/// Fades into shoot over 0.8 s, fires after a fixed 0.35 s, then waits the shoot clip length
	/// plus delayShootTime, so Patrol stays paused for 0.35 + length + 0.35 s by default.
	/// </summary>
	IEnumerator Shoot () 
		
	{
	
		if (fireSound)
		{AudioSource.PlayClipAtPoint(fireSound, transform.position);}
			
		anim.GetComponent<Animation>().CrossFade("shoot", 0.8f);
		yield return new WaitForSeconds (0.35f);
		//broadcast the Fire message to all child objects
		
		BroadcastMessage ("Fire");
		yield return new WaitForSeconds (anim.GetComponent<Animation>()["shoot"].length + delayShootTime);
	}
	
	/// <summary>
	/// ATTACK needs the player within attackRange, visible and under 2 units of height difference;
	/// a visible player at another height is chased by route, planned once thanks to the state
	/// guard.
	/// </summary>
	private void checkAttackPlayer()
	{
		if(target ==null)
			return;
		
		float distance = Vector3.Distance (transform.position, target.position);
		if(distance > attackRange)
			return;
		
		if(CanSeeTarget ())
		{
			float heightDistance = Mathf.Abs(transform.position.y-target.position.y);
			if(heightDistance<2f)
			{
				state = State.ATTACK;
			}
			else
			{
				if(state != State.GOTOLASTPOSTARGET)
				{
					state = State.GOTOLASTPOSTARGET;
					findNext = true;
					targetRandom.Set(target.position.x,target.position.y,target.position.z);
				}
			}
		}
	}
	
	/// <summary>
	/// Turns a fraction rotationSpeed*deltaTime of the remaining angle per frame and keeps the body
	/// upright; under 0.1 units there is no direction to face.
	/// </summary>
	private void RotateTowards (Vector3 position)
	{
		anim.GetComponent<Animation>().CrossFade("idle",0.3f);

		
		Vector3 dir = position - transform.position;
		dir.y =0;
		if(dir.magnitude<0.1f)
			return;
		
		transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (dir), rotationSpeed * Time.deltaTime);
		transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);
	}
	
	/// <summary>
	/// Patrol calls this only beyond dontComeCloserRange, which keeps dir long enough for
	/// LookRotation. Speed is scaled by the clamped dot of facing and target direction: full when
	/// aligned, about 0.71 at 45°, zero beside or behind.
	/// </summary>
	private void MoveTowards(Vector3 position)
	{
		Vector3 dir = position - transform.position;
		dir.y =0;

					

		
		transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (dir), rotationSpeed * Time.deltaTime);
		transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);
		
		//get speed factor
		Vector3 forward = transform.TransformDirection (Vector3.forward);
		float speedFactor = Vector3.Dot(forward, dir.normalized);
		speedFactor = Mathf.Clamp01(speedFactor);
		
		Vector3 finalDir = forward * speed * speedFactor;
		finalDir.y = 0;
		
		transform.position += finalDir * Time.deltaTime;
		anim.GetComponent<Animation>().CrossFade("run");

		
		Vector3 offset = transform.position - lastPos;
		offset.y = 0;
		// Under 0.04 units per frame for over 2 s in a row while chasing triggers a jump. lastPos is
		// shared with MoveMethod.
		if(offset.magnitude <0.04f )
		{
			timeCount += Time.deltaTime;
			if(timeCount > 2f)
			{
				timeCount = 0;
				jump();
			}
		}
		else
			timeCount = 0;
		// At 60 fps the 0.04-per-frame threshold is about 2.4 units/s, so slow pushing against a
		// wall still counts as stuck.
		lastPos.Set(transform.position.x,transform.position.y,transform.position.z);
	}
	
	
	/// <summary>
	/// Any contact clears the jump lock, so a jump can fire again once it lands or touches a wall.
	/// </summary>
	void OnCollisionStay ()
	{
		jumping = false;
	}
	
	/// <summary>
	/// Unlike the other enemy types, stuck handling lives in MoveTowards and MoveMethod, not here.
	/// </summary>
	void Update()
	{
		
		
		
	
		if(state == State.GORANDOM || state == State.GOTOLASTPOSTARGET)
		{
			checkAttackPlayer();
			
				FindPath();
				
			if(Path.Count >0){
				
				MoveMethod();
			}
			else{
				state = State.GORANDOM;
				findNext = true;
				targetRandom = nodeArrayPoints.GetChild(Random.Range(0,nodeArrayPoints.transform.childCount)).position;
			}
		}
	}
	
	
	private void FindPath()
	{
		if(findNext)
		{
			FindPath(transform.position, targetRandom);
			findNext = false;
		}
	}
	
	/// <summary>
	/// Update calls this only when Path has points, so Path[0] exists.
	/// </summary>
	private void MoveMethod()
	{
		Vector3 dir = (Path[0] - transform.position).normalized;
		
		transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (dir), rotationSpeed*Time.deltaTime);

		transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);
		
		// Rotation uses the full direction but movement the flattened one: a point 3 up and 4
		// ahead gives unit dir (0,0.6,0.8), moved as (0,0,0.8) × speed, or 4 units/s at the
		// default 5.
		dir.y = 0;
		
		transform.position += dir * Time.deltaTime * speed;
		anim.GetComponent<Animation>().CrossFade("run");
		
		
		// A point is reached within 1 unit of a spot 1.2 units below the pivot; removing it makes
		// the next one the target.
		float distance = Vector3.Distance(transform.position - Vector3.up * 1.2f,Path[0]);
		
		if(distance < 1)
			Path.RemoveAt(0);



		Vector3 offset = transform.position - lastPos;
		offset.y = 0;
		// Stuck on a route for over 2 s: jump, empty the route and go back to wandering. findNext
		// is left as is, so the next Update sees an empty Path and picks a new random waypoint
		// there.
		if(offset.magnitude <0.04f )
		{
			timeCount += Time.deltaTime;
			if(timeCount > 2f)
			{
				timeCount = 0;
				jump();
				state = State.GORANDOM;
				Path.RemoveRange(0,Path.Count);
			}
		}
		else
			timeCount = 0;
		lastPos.Set(transform.position.x,transform.position.y,transform.position.z);
	}
	/// <summary>
	/// Shows the remaining route on the LineRenderer, lifted 1 unit above each point.
	/// </summary>
	private void DrawPath()
	{
		if(Path.Count >0)
		{
			lineRenderer.SetVertexCount(Path.Count);
		
			for(int i =0;i < Path.Count;i++)
				lineRenderer.SetPosition(i, Path[i] + Vector3.up);
			
		}
		else
		{
			lineRenderer.SetVertexCount(0);
		}
	}
	
	/// <summary>
	/// Update handles GORANDOM and GOTOLASTPOSTARGET; Patrol handles ATTACK.
	/// </summary>
	private enum State
	{
		GORANDOM,
		GOTOTARGET,
		ATTACK,
		GOTOLASTPOSTARGET
	}
}
