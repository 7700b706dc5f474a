/*
 * Marks a maze tile as visited the first time a Player-tagged collider enters its trigger. It
 * reports the visit once to MazeHelper and switches the tile's material to activeMat.
 */
using UnityEngine;

public class TileProgressChecker : MonoBehaviour 
{
	public MazeHelper mazeHelper;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	private bool isChecked = false;
	public Transform mazeTile;
	public Material activeMat;


	void OnTriggerEnter(Collider other)
	{
		if (isChecked) return;

		if (other.tag == "Player")
		{
			if (mazeHelper != null)
			{
				mazeHelper.tileWasChecked();
				// The tile is latched only when mazeHelper is set; without it, later entries
				// repeat the material swap.
				isChecked = true;
			}
			
			if (mazeTile != null)
			{
				mazeTile.GetComponent<Renderer>().material = activeMat;
			}
		}
	}	
}
