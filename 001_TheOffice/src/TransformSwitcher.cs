/*
 * Activates exactly one randomly chosen object from transforms and deactivates all the others;
 * with an empty array nothing changes.
 */
using UnityEngine;

public class TransformSwitcher : MonoBehaviour {

	public Transform[] transforms;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void switchTransform()
	{
		if (transforms.Length <= 0) return;
		
		foreach (Transform t in transforms) 
		{
			t.gameObject.SetActive(false);
		}

		// The integer Random.Range excludes its maximum, so the index always stays inside the
		// array.
		transforms [Random.Range(0, transforms.Length)].gameObject.SetActive (true);
	}
}
