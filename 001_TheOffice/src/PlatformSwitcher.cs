/*
 * Switches off every object in both lists on Awake, then turns the androidObjects back on, so only
 * those end up active.
 */
using UnityEngine;

public class PlatformSwitcher : MonoBehaviour {
	
	public GameObject[] androidObjects;
	public GameObject[] iosObjects;
	
	private void Awake(){
		
		foreach( GameObject go in androidObjects ){ go.SetActive( false ); }
		foreach( GameObject go in iosObjects ){ go.SetActive( false ); }
		foreach( GameObject go in androidObjects ){ go.SetActive( true ); }
		
	}
	
}
