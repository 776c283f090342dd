/*
 * Drives an enemy that wanders between random child points of the WaypointPathfinder object,
 * follows a route to where it last saw the player, and attacks. Update handles the two travelling
 * modes: checkAttackPlayer may switch mode, FindPath asks for a route only when findNext is set,
 * and MoveMethod walks the inherited Path list point by point. The Patrol coroutine, started once
 * in Start, runs attack mode each frame, chasing or turning and then waiting on Shoot when the
 * player is close and in front. The state, targetRandom and findNext fields carry every change of
 * destination between these two loops.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AIMonster : Pathfinding
{
		
	
	/// <summary>
	/// Used by the Linecast in CanSeeTarget; the player's own layer must be in it, because sight
	/// only counts when the first hit is the player's transform.
	/// </summary>
	public LayerMask layerMask = new LayerMask();	////the layer that the player is on.	
	/// <summary>
	/// Destination for the next route request: a random waypoint while wandering, or a copy of the
	/// player's position when the player went out of sight or out of height range.
	/// </summary>
	private Vector3 targetRandom;
	public Transform nodeArrayPoints;
	
	
	
	private Animation anim;
	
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
	public float delayShootTime = 0.35f; //when to check if hit, after the firing animation started
    public float speed = 5.0f;
    public float rotationSpeed = 1.0f;
    /// <summary>
    /// Set whenever targetRandom changes; FindPath clears it after one request, so a route is
    /// planned once per destination and not every frame.
    /// </summary>
    private bool findNext = true;
	private bool newMovement = false;

	/// <summary>
	/// Seconds of near-zero horizontal movement in a row, compared against lastPos by the check at
	/// the end of Update.
	/// </summary>
	private float timeCount;
	private Vector3 lastPos;
	
	/// <summary>
	/// Applied by FixedUpdate as a force times mass, which makes it a fixed downward acceleration
	/// of 10 units/s² whatever the body's mass.
	/// </summary>
	private float gravity = 10.0f;
	
	
	public int damage = 50;
	/// <summary>
	/// Damage lands only if the player is nearer than this when Shoot's delayed check runs, so it
	/// is much shorter than shootRange (2.5 against 15 by default).
	/// </summary>
	public float damageDistance = 2.5f;
	
	
	// Use this for initialization
	void Start ()
	{
		lineRenderer =gameObject.GetComponent<LineRenderer>();
	
		nodeArrayPoints = GameObject.Find("WaypointPathfinder").transform;
		
		target = GameObject.FindGameObjectWithTag("Player").transform;
		
		anim = GetComponent<Animation>();
		
		// All three clips share one layer, so each CrossFade fades out whichever of the others is
		// playing.
		anim.GetComponent<Animation>()["idle"].layer = -1;
		anim.GetComponent<Animation>()["attack"].layer = -1;
		anim.GetComponent<Animation>()["run"].layer = -1;
		

		anim.GetComponent<Animation>().Stop();
		
		// Movement code sets rotation straight on the transform; freezing it keeps collisions from
		// tipping the body over.
		GetComponent<Rigidbody>().freezeRotation = true;
		
		
		anim.GetComponent<Animation>().Play("idle");
		
		
		
		// The integer Random.Range excludes its upper bound, so any index from 0 to childCount-1
		// can come up; the waypoint object needs at least one child.
		targetRandom = nodeArrayPoints.GetChild(Random.Range(0,nodeArrayPoints.transform.childCount)).position;
		// Seeds the stuck check so the first Update measures movement from the spawn point.
		lastPos = new Vector3(transform.position.x,transform.position.y,transform.position.z);
		
		state = State.GORANDOM;
		
		
		
		
		StartCoroutine (Patrol ());	
	}
	
	
	/// <summary>
	/// Acts only in ATTACK; in other modes it just waits a frame. Yielding on Shoot pauses this
	/// loop, so the enemy stands still for the whole attack before it moves or checks sight again.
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
				
				// Beyond dontComeCloserRange it closes in; inside it, it only turns, so by default
				// it stops about 5 units from the player.
				if (distance > dontComeCloserRange) {
					lastVisiblePlayerPosition = target.position;
					MoveTowards (lastVisiblePlayerPosition);
				} else {
					RotateTowards (lastVisiblePlayerPosition);
				}
				
				//attack the player if you're looking at player
				Vector3 forward = transform.TransformDirection (Vector3.forward);
				Vector3 targetDirection = lastVisiblePlayerPosition - transform.position;
				// Height is dropped so a player above or below doesn't widen the angle: facing a
				// player 10 ahead and 3 higher still gives 0°.
				targetDirection.y = 0f;
				float angle = Vector3.Angle (targetDirection, forward);
				if (distance < shootRange && angle < shootAngle) {
					yield return StartCoroutine ("Shoot");
				}
				
				
			}
			else
			{
				// Losing sight hands control back to Update, which plans a route to where the
				// player stands this frame.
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
		// Linecast reports the first collider between the two pivots; a hit on anything else, or
		// no hit, means the player is hidden.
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
	/// The jumping flag blocks another jump until OnCollisionStay clears it on contact; the force
	/// is scaled by mass so every body gets the same push.
	/// </summary>
	public void jump()
	{
		if(jumping)
			return;
		
		anim.GetComponent<Animation>().CrossFade("attack");
		GetComponent<Rigidbody>().AddForce(new Vector3(0,300*GetComponent<Rigidbody>().mass,0));
		
		jumping = true;
		
	}
	
	/// <summary>
	/// Waits delayShootTime, checks the distance once, then waits the rest of the attack clip, so
	/// with the default 0.35 s the whole coroutine lasts one clip length.
	/// </summary>
	IEnumerator Shoot () 
		
	{
	
		if (fireSound)
		{AudioSource.PlayClipAtPoint(fireSound, transform.position);}
			
		anim.GetComponent<Animation>().CrossFade("attack");
		
		yield return new WaitForSeconds (delayShootTime);
		
		if((target.position - transform.position).magnitude < damageDistance)
		{
			// Calls PlayerDamage on the player's components with the damage amount.
			target.SendMessage("PlayerDamage",damage);
		}
		
		yield return new WaitForSeconds (anim.GetComponent<Animation>()["attack"].length - delayShootTime);
	}
	
	/// <summary>
	/// Switches to ATTACK when the player is within attackRange, visible and less than 2 units
	/// higher or lower. A visible player at a different height is chased by route instead; the
	/// state guard stops that from re-planning every frame.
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
	/// Slerp by rotationSpeed*deltaTime turns a fraction of the remaining angle per frame, about
	/// 1.6% at 60 fps with the default 1. Pitch and roll are zeroed to keep the body upright;
	/// directions under 0.1 units are skipped because LookRotation needs a nonzero vector.
	/// </summary>
	private void RotateTowards (Vector3 position)
	{
		anim.GetComponent<Animation>().CrossFade("idle");

		
		Vector3 dir = position - transform.position;
		dir.y =0;
		if(dir.magnitude<0.1f)
			return;
		
		transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (dir), rotationSpeed * Time.deltaTime);
		transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);
	}
	
	/// <summary>
	/// Speed follows how well the facing matches the target direction: the dot of the two unit
	/// vectors, clamped to 0..1, gives full speed when aligned, about 0.71 at 45°, and none when
	/// the target is beside or behind, so it turns before it runs.
	/// </summary>
	private void MoveTowards(Vector3 position)
	{
		Vector3 dir = position - transform.position;
		dir.y =0;
		// Within 0.5 units it stays put but keeps the run clip playing.
		if (dir.magnitude <0.5f)
				{
					anim.GetComponent<Animation>().CrossFade("run");
					
					return;
				}
					
		
		transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (dir), rotationSpeed * Time.deltaTime);
		transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);
		
		//get speed factor
		Vector3 forward = transform.TransformDirection (Vector3.forward);
		float speedFactor = Vector3.Dot(forward, dir.normalized);
		speedFactor = Mathf.Clamp01(speedFactor);
		
		Vector3 finalDir = forward * speed * speedFactor;
		
		transform.position += finalDir * Time.deltaTime;
		anim.GetComponent<Animation>().CrossFade("run");
	}
	
	void FixedUpdate()
	{
		// grounded is cleared every physics step and set again by OnCollisionStay while the body
		// touches something.
		GetComponent<Rigidbody>().AddForce(new Vector3(0,-gravity*GetComponent<Rigidbody>().mass,0));

		grounded = false;
	}
	
	void OnCollisionStay ()
	{
		grounded = true;
		jumping = false;
	}
	
	void Update()
	{
		
		
		
	
		// Only the two travelling modes run here; ATTACK is left to Patrol.
		if(state == State.GORANDOM || state == State.GOTOLASTPOSTARGET)
		{
			checkAttackPlayer();
			
				FindPath();
				
			if(Path.Count >0){
				
				MoveMethod();
			}
			else{
				// An empty path (a destination reached) returns to wandering toward a new random
				// waypoint. findNext makes the next FindPath plan toward it.
				state = State.GORANDOM;
				findNext = true;
				targetRandom = nodeArrayPoints.GetChild(Random.Range(0,nodeArrayPoints.transform.childCount)).position;
			}
		}
		
		Vector3 offset = transform.position - lastPos;
		offset.y = 0;
		// Outside ATTACK, horizontal movement under 0.004 units per frame for over 2 s in a row
		// sends it back to wandering. Any movement starts the count again.
		if(state != State.ATTACK && offset.magnitude < 0.004f){
			timeCount += Time.deltaTime;
			if(timeCount > 2f)
			{
				timeCount = 0f;
				state = State.GORANDOM;
				findNext = true;
				targetRandom = nodeArrayPoints.GetChild(Random.Range(0,nodeArrayPoints.transform.childCount)).position;
				
			}
			
		}
		else
			timeCount = 0f;
		// Stored every frame, so the 0.004 threshold is per frame: about 0.24 units/s at 60 fps.
		lastPos.Set(transform.position.x,transform.position.y,transform.position.z);
	}
	
	
	private void FindPath()
	{
		if(findNext)
		{
			// Calls the inherited overload with the current position; MoveMethod then follows
			// whatever Path holds.
			FindPath(transform.position, targetRandom);
			findNext = false;
		}
	}
	
	/// <summary>
	/// Moves at full speed along the full 3D direction to Path[0] while the body only turns
	/// gradually. A point counts as reached within 1 unit of a spot 1.2 units below the pivot, and
	/// removing it makes the next point the target.
	/// </summary>
	private void MoveMethod()
	{
		if(Path.Count >0){
		Vector3 dir = (Path[0] - transform.position).normalized;
		
		transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (dir), rotationSpeed*Time.deltaTime);

		transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);
		
		transform.position += dir * Time.deltaTime * speed;
		anim.GetComponent<Animation>().CrossFade("run");
		
		
		float distance = Vector3.Distance(transform.position - Vector3.up * 1.2f,Path[0]);
		
		if(distance < 1)
			Path.RemoveAt(0);
		}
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
	/// Behaviour mode: Update handles GORANDOM and GOTOLASTPOSTARGET, Patrol handles ATTACK.
	/// </summary>
	private enum State
	{
		GORANDOM,
		GOTOTARGET,
		ATTACK,
		GOTOLASTPOSTARGET
	}
}
