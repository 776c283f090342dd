/*
 * Hands its children to its own parent, or makes them roots if it has none, then destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetachChildrenAndDestroy : MonoBehaviour
{
	void Start ()
	{
		if (transform.parent == null) {
			transform.DetachChildren ();
		} else {
			// Reparenting changes the collection being enumerated, so the children are copied to a
			// list first.
			List<Transform> allChildren = new List<Transform> ();
			foreach (Transform child in transform) {
				allChildren.Add (child);
			}
			
			foreach (Transform child in allChildren) {
				child.parent = transform.parent;
			}
		}
		Destroy (gameObject);
	}
}
