/*
 * While its owner room is active, shows or hides this tile's exit step, door panel and bobbing
 * exit arrow, based on the chosen exits of its room and of the manager's current room. Gizmos mark
 * entrances and exits, and GetPortalDirection maps an edge tile to a facing angle.
 */
using UnityEngine;

[SelectionBase] //This will cause the pivot object to be manipulated when this object is dragged in the editor
public class FloorTile : MonoBehaviour {

	[HideInInspector]
	public Room owner;

	public Renderer carpet;

	public bool isEntrance;
	public bool isExit;
	public int iPos, jPos;

	public Transform exitStep;
	public Transform exitIndicator;
	public Transform doorPanel;

	public bool autoColor = true;

	void Update(){
		if( !owner.isActive ) return;
		if( exitStep && isExit ) exitStep.gameObject.SetActive( owner.chosenExit == this );
		if( doorPanel && isExit ) doorPanel.gameObject.SetActive( owner.manager.currentRoom.chosenExit == this );
		if( exitIndicator && isExit ) exitIndicator.gameObject.SetActive( owner.chosenExit == this && !TheOffice.Utils.player.isKnockedOut && !TheOffice.Utils.player.isFalling);
		if( exitIndicator && exitIndicator.gameObject.activeSelf && isExit && owner.chosenExit == this ){
			RoomManager rm = owner.manager;
			Vector3 pos = exitIndicator.localPosition;
			// |sin(t·π/period)| goes 0→1→0 once per period, so x swings from +amplitude to
			// −amplitude and back; with period 2, t=1 gives x=−amplitude.
			pos.x = Mathf.Lerp( rm.exitAnimationAmplitude, -rm.exitAnimationAmplitude, Mathf.Abs( Mathf.Sin( Time.fixedTime * Mathf.PI / rm.exitAnimationPeriod ) ) );
			exitIndicator.localPosition = pos;
		}
	}

	void OnDrawGizmos(){
		if(isEntrance && isExit) Gizmos.color = Color.yellow;
		else if(isExit) Gizmos.color = Color.red;
		else Gizmos.color = Color.green;
		float s = 0.25f;
		if( owner ){ 
			if( this == owner.chosenEntrance || this == owner.chosenExit ) s = 0.5f;
		}
		// Cubes mark only entrances and exits, drawn at double size (0.5) for the chosen pair.
		if( isEntrance || isExit ) Gizmos.DrawWireCube(transform.position, Vector3.one * s);
		if( !autoColor ){
			Gizmos.color = Color.magenta;
			Gizmos.DrawLine( transform.position + new Vector3( 0.5f, 0, 0.5f ),transform.position + new Vector3( -0.5f, 0, -0.5f ) );
			Gizmos.DrawLine( transform.position + new Vector3( 0.5f, 0, -0.5f ),transform.position + new Vector3( -0.5f, 0, 0.5f ) ); //a cross to indicate it's fixed
		}
	}

	/// <summary>
	/// The first matching edge wins, checked in the order i=0, j=0, last i, last j, so corner tiles
	/// take the i rule; the leaving angle faces 180° from the entering one. Example: with size 5×4,
	/// tile (4,2) gives 270 entering and 90 leaving.
	/// </summary>
	public int GetPortalDirection( bool onEntering = false ){
		int lastI = (int)owner.size.x - 1; //Max I value
		int lastJ = (int)owner.size.y - 1; //Max J value
		if( onEntering ){
			if( iPos == 0 ) return 90;
			else if( jPos == 0 ) return 0;
			else if( iPos == lastI ) return 270;
			else if( jPos == lastJ ) return 180;
		} else {
			if( iPos == 0 ) return 270;
			else if( jPos == 0 ) return 180;
			else if( iPos == lastI ) return 90;
			else if( jPos == lastJ ) return 0;
		}
		//This should not happen
		return 0;
	}


}
