/*
 * Controls the carried paper stack. While it is held, FixedUpdate scales each sheet body's height
 * by the stretcher's y, and Pinch pushes that value up. Drop hands the bodies to physics, Redo
 * restores the poses recorded in Awake, and trigger hits on obstacles during live play kill the
 * owning ZombieController.
 */
using UnityEngine;

[SelectionBase] //This will cause the pivot object to be manipulated when this object is dragged in the editor
public class PaperStackDropper : MonoBehaviour {

	public bool dropped;
	public float lastHitTime;
	public int lastDropRoomCount;

    public GameObject firstHitObject, lastHitObject;

    Vector3 initialPosition;
	Quaternion initialRotation;
	Vector3 initialScale;
	public Rigidbody[] rigidbodies;
	Vector3[] positions;
	Quaternion[] rotations;
	Quaternion previousRotation;
	Vector3[] scales;
	public AudioClip[] paperSounds;
	public Transform leftHand, rightHand;
	public Resort stretcher;
	public bool pinch;

	private ZombieController owner;

	void Awake(){
		initialPosition = transform.localPosition;
		initialRotation = transform.localRotation;
		positions = new Vector3[rigidbodies.Length];
		rotations = new Quaternion[rigidbodies.Length];
		scales = new Vector3[rigidbodies.Length];
		previousRotation = transform.localRotation;
		stretcher.destination = Vector3.up;
		stretcher.position = stretcher.destination;
		// Redo puts back these saved local poses, so they must be recorded before any Drop.
		for (int i = 0; i < rigidbodies.Length; i++) {
			positions [i] = rigidbodies [i].transform.localPosition;
			rotations [i] = rigidbodies [i].transform.localRotation;
			scales [i] = rigidbodies [i].transform.localScale;
		}

		owner = FindObjectOfType<ZombieController>();
		// Only the stack that the owner references stays active.
		gameObject.SetActive( this == owner.paperStack );
	}

	void Update(){

	}

	void FixedUpdate(){
		if( pinch ){
			pinch = false;
			Pinch( 1 );
		}
		if( !dropped ){
			stretcher.Update(Time.fixedDeltaTime);
			for (int i = 0; i < rigidbodies.Length; i++) {
				// Each body's resting height is multiplied by the stretcher's y: with y at 1.125,
				// a sheet resting at 0.4 sits at 0.45.
				rigidbodies [i].transform.localPosition = TheOffice.Utils.SetAltitude (positions [i], positions [i].y * stretcher.position.y);
			}
			//For the pinch movement
			Vector3 v = stretcher.position;
			// Clamping comes after placement, so a value pushed out of range by Pinch can reach
			// one step's placement before it is limited to [0.75, 1.125].
			v.y = Mathf.Clamp (v.y, 0.75f, 1.125f);
			stretcher.position = v;
		}
	}

	public void Drop(){
		// Repeat calls are ignored until Redo clears dropped.
		if( dropped ) return;
		dropped = true;
		lastDropRoomCount = TheOffice.Utils.player.roomManager.roomCount;
		lastHitTime = Time.fixedTime;
		Rigidbody rgdb = null; //temp variable
		for (int i = 0; i < rigidbodies.Length; i++) {
			rgdb = rigidbodies [i];
			rgdb.transform.SetParent( null );
			rgdb.isKinematic = false;
			rgdb.WakeUp();
			// Adds a random tilt of up to 15 degrees per axis before physics takes over.
			rgdb.transform.eulerAngles += 15 * Random.onUnitSphere; //airborne spin added
		}
	}

	public void Redo(){
		dropped = false;
		transform.localPosition = initialPosition;
		transform.localRotation = initialRotation;
		for (int i = 0; i < rigidbodies.Length; i++) {
            // Bodies return under this transform and become kinematic again before their local
            // poses are restored.
            rigidbodies[i].transform.SetParent( transform );
            rigidbodies [i].isKinematic = true;
			rigidbodies [i].transform.localPosition = positions [i];
			rigidbodies [i].transform.localRotation = rotations [i];
			rigidbodies [i].transform.localScale = scales [i];
			rigidbodies[i].Sleep();
		}
		lastDropRoomCount = 0;
        firstHitObject = null;
        lastHitObject = null;
    }

	/**
	 * amount  goes from 0 to 1
	 */
	public void Pinch( float amount ){
		// With destination y at 1, an amount of 1 sets y to 2 and an amount of 0 leaves it at 1.
		stretcher.position.y = stretcher.destination.y * (1 + amount);
	}

	void OnTriggerEnter( Collider other ){
		if( !dropped && gameObject.activeSelf && other.gameObject.tag == "obstacle" && owner.isPlaying && !owner.isDead && !owner.isKnockedOut ){
            owner.knockoutEffect.position = transform.position - Camera.main.transform.forward * 1;
            lastHitObject = other.gameObject;
            owner.Die( false );
		}
	}
}
