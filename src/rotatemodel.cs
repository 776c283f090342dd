/*
 * Starts the idle clip in Awake, then sets it to loop in Start.
 */
using UnityEngine;

public class rotatemodel : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<Animation>()["idle"].wrapMode = WrapMode.Loop;
		
	}
	void Awake()
	{
		GetComponent<Animation>().CrossFade("idle");

	}
	
}
