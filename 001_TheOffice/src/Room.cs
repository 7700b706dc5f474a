/*
 * Holds one room of the chain. At wake-up it caches every floor tile's and rigidbody's local pose,
 * sorts tiles into entrance and exit lists and works out their grid indices. The manager then
 * picks its entrance and exit and calls FadeIn or FadeOut, which set state and stateTarget.
 * LateUpdate moves the room's altitude until a fade-out ends in Hide. Crumble hands the floor
 * tiles to physics and ResetObstacles puts everything back from the cached poses.
 */
using UnityEngine;
using System.Collections.Generic;
using TheOffice;

public class Room : MonoBehaviour {

	[HideInInspector] public RoomManager manager;

	public bool isActive;
	public float floorHeight;

	public bool specialRoom; // Room Combo Requirements.
	/// <summary>
	/// Bounds on the manager's room count for this room to be offered; zero leaves a bound open.
	/// </summary>
	[Range(0, 100)] public int fromScore;
	[Range(0, 100)] public int untilScore;

	[Space(10)] // Carpet floor tiles under the furniture.
	public FloorTile[] floorTiles;
	private Vector3[] initialTilePositions;
	private Quaternion[] initialTileRotations;

	public bool autoColor = true;
	/// <summary>
	/// Number of copies of this room in the manager's pick list, so 3 makes it three times as
	/// likely as a room with 1.
	/// </summary>
	public int chanceMultiplier = 1;

	private Rigidbody[]  rigidbodies;
	private Vector3[]    initialPositions;
	private Quaternion[] initialRotations;
	private Renderer[]   renderers;

	public Vector2 size;
	public List<FloorTile> entrances, exits;
	public FloorTile chosenEntrance, chosenExit;

	/// <summary>
	/// The room sits |state| below floorHeight: -1 while fading in, 0 in place, 1 at the end of a
	/// fade-out just before hiding.
	/// </summary>
	[Range(-1, 1)] public float state, stateTarget;

	void Awake() {
		floorTiles = GetComponentsInChildren<FloorTile>();																		// Collects all floor tiles.
		initialTilePositions = new Vector3[floorTiles.Length];
		initialTileRotations = new Quaternion[floorTiles.Length];
		for (int i = 0; i < floorTiles.Length; i++) {
			initialTilePositions[i] = floorTiles[i].transform.localPosition;
			initialTileRotations[i] = floorTiles[i].transform.localRotation;
		}
		rigidbodies = GetComponentsInChildren<Rigidbody>();
		initialPositions = new Vector3[rigidbodies.Length];
		initialRotations = new Quaternion[rigidbodies.Length];
		for (int i = 0; i < rigidbodies.Length; i++) {
			initialPositions[i] 	= rigidbodies[i].transform.localPosition;
			initialRotations[i] 	= rigidbodies[i].transform.localRotation;
		}
		renderers = GetComponentsInChildren<Renderer>();

		entrances = new List<FloorTile>(4);
		exits     = new List<FloorTile>(4);
		foreach (FloorTile floorTile in floorTiles) {
			floorTile.owner = this;
			if (floorTile.isEntrance) entrances.Add(floorTile);
			if (floorTile.isExit)     exits    .Add(floorTile);
		}
		// The choice redraws the exit until it differs from the entrance, so it needs at least one
		// entrance and an exit tile other than the chosen entrance.
		ChooseEntryAndExitPoints();
		CalculateRoomIndices();
		isActive = false;
	}

	public void CalculateRoomIndices() {
		// The bounds are seeded from the first tile through the i == 0 tests, so negative world
		// positions are handled.
		float minX = 0f, maxX = 0f, minZ = 0f, maxZ = 0f;
		for (int i = 0; i < floorTiles.Length; i++) {
			var tile   = floorTiles[i];
			var worldPos = tile.transform.position;
			if (worldPos.x < minX || i == 0) minX = worldPos.x;
			if (worldPos.x > maxX || i == 0) maxX = worldPos.x;
			if (worldPos.z < minZ || i == 0) minZ = worldPos.z;
			if (worldPos.z > maxZ || i == 0) maxZ = worldPos.z;
		}

		// With tiles one unit apart, x from 2 to 5 gives roomI 4 and iPos 0 to 3; the clamp keeps
		// rounded offsets inside that range.
		int roomI = Mathf.FloorToInt(maxX - minX + 1);
		int roomJ = Mathf.FloorToInt(maxZ - minZ + 1);
		for (int i = 0; i < floorTiles.Length; i++) {
			var tile = floorTiles[i];
			tile.iPos = Mathf.Clamp(Mathf.RoundToInt(tile.transform.position.x - minX), 0, roomI-1);
			tile.jPos = Mathf.Clamp(Mathf.RoundToInt(tile.transform.position.z - minZ), 0, roomJ-1);
		}
		size = new Vector2(roomI, roomJ);
	}

	void LateUpdate() {
		if (state != stateTarget) {																												// If the room is not the same height as the altitude we want it to:
			// At 5 per second a full fade takes 0.2 s, and MoveTowards lands exactly on the
			// target, so the equality tests end the fade.
			state = Mathf.MoveTowards(state, stateTarget, 5f * Time.deltaTime);
			if (state == 1f) Hide();
			else transform.localPosition = transform.localPosition.SetAltitude(floorHeight - Mathf.Abs(state));	// Catch up to the target altitude.
		}
	}

	/// <summary>
	/// Restores the poses cached in Awake and makes tile bodies kinematic again, undoing Crumble;
	/// other rigidbodies only get their pose back.
	/// </summary>
	public void ResetObstacles() {
		for (int i = 0; i < floorTiles.Length; i++) {
			if (floorTiles[i].GetComponent<Rigidbody>()) floorTiles[i].GetComponent<Rigidbody>().isKinematic = true;
			floorTiles[i].transform.localPosition = initialTilePositions[i];
			floorTiles[i].transform.localRotation = initialTileRotations[i];
		}
		for (int i = 0; i < rigidbodies.Length; i++) {
			rigidbodies[i].transform.localPosition = initialPositions[i];
			rigidbodies[i].transform.localRotation = initialRotations[i];
		}
	}

	public void FadeIn() {
		// Starting at -1 makes the room rise one unit into place rather than appear at floor
		// height.
		state 		= -1f;
		stateTarget = 0f;
		Show();
	}

	public void FadeOut() {
		state 		= 0f;
		stateTarget = 1f;
	}

	public void Show() {
		for (int i = 0; i < renderers.Length; i++) {
			renderers[i].enabled = true;
		}
	}

	public void Hide() {
		// Hidden rooms are parked at altitude 1000 as well as made invisible.
		transform.localPosition = transform.localPosition.SetAltitude(1000);

		for (int i = 0; i < renderers.Length; i++) {
			renderers[i].enabled = false;
		}
	}

	public void Crumble() {
		foreach (FloorTile floorTile in floorTiles) {
			// Non-kinematic tile bodies fall under physics until ResetObstacles runs.
			if (floorTile.GetComponent<Rigidbody>()) floorTile.GetComponent<Rigidbody>().isKinematic = false;
		}
	}

	public void ChooseEntryAndExitPoints() {
		chosenEntrance = entrances[Random.Range(0, entrances.Count)];
		do {
			chosenExit     = exits    [Random.Range(0, exits.Count)];
		} while (chosenExit == chosenEntrance);
	}

	public void SetFloorColor(int paletteIndex, int neighbours = 4, float neighbourChance = 0.2f) {
		if (manager.inhibitColouring) return;
		FloorTile floorTile = null;
		if (autoColor) {
			for (int i = 0; i < floorTiles.Length; i++) {																									// For all the floor tiles:
				floorTile = floorTiles[i];
				if (floorTile.autoColor) {																															// That will be autocolored,
					int materialLength = manager.materialPalette.GetLength(0);

					// Select neighbouring color.
					int neighbour = 0;
					// One draw picks the shift. With 4 neighbours at 0.2, rnd below 0.2 shifts by
					// 4, below 0.4 by 3, below 0.6 by 2, below 0.8 by 1, and otherwise not at all;
					// the side is a coin toss. Zero neighbours always keeps paletteIndex.
					float rnd = Random.value;
					for (int j = 1; j <= neighbours; j++) {																											// For every neighbour:
						if (rnd < j * neighbourChance) {																											// If our random value is lower than this neighbour's probability:
							neighbour    = (neighbours + 1 - j) * (Random.value < 0.5f ? -1 : 1);																// Select this neighbour (shift palette towards this side).
							break;
						}
					}
					// Adding the length wraps small negative shifts: with 5 colours, index 0
					// shifted by -2 gives 3.
					int neighbourIndex = ((paletteIndex + neighbour) + materialLength) % materialLength;												// Modulo to loop properly.
					// The second index picks a shade column of that colour's row in the palette.
					floorTile.carpet.material = manager.materialPalette[neighbourIndex, Random.Range(0, manager.materialPalette.GetLength(1))];		// Set material to palette index.
				}
			}
		}
	}

	public void SetFloorColor(Color newColor, float variation = 0.1f) {
		if (manager.inhibitColouring) return;
		FloorTile floorTile = null;
		if (autoColor) {
			for (int i = 0; i < floorTiles.Length; i++) {
				floorTile = floorTiles[i];
				// Integer Random.Range excludes 2, so the blend towards black or white is either 0
				// or variation/2, e.g. 0 or 0.05 at the default.
				float random = variation * Random.Range(0, 2) / 2f;
				if (floorTile.autoColor) floorTile.carpet.material.color = Color.Lerp(newColor, Random.value < 0.5f ? Color.black : Color.white, random);
			}
		}
	}

} // /Room.cs
