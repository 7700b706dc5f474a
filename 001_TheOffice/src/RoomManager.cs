/*
 * Keeps a window of three rooms (previous, current and next) and advances it on each PlaceNextRoom
 * call. The new room is chosen by room count and weight, then turned and moved so its entrance
 * meets the current room's exit one step higher. It is coloured and faded in while the oldest room
 * fades out, and rooms leaving the window are hidden. PlaceFirstRoom must run first to reset the
 * window, height and palette.
 */
using UnityEngine;
using System.Collections.Generic;
using TheOffice;

public class RoomManager : MonoBehaviour {
    public Room startingRoom;
	public GameObject startingTile;
	public Vector3 firstRoomPosition;
	[Space(10)]
	public bool testRoomPlacement;

	// Color Palette
	public Color[] colorPalette;
	private int paletteIndex;
	private bool paletteDirection;
	public bool inhibitColouring;

	public Material[,] materialPalette;
	public Material carpetMaterial;
	public Color floorColor;
	[Range(0, 1)] public float sat;
	[Range(0, 1)] public float lig;
	[Range(0, 1)] public float noiseScale;

	private Room[] rooms;
	public Room previousRoom;
	public Room currentRoom, nextRoom;
	public int firstSpecialRoom;
	public int secondSpecialRoom;
	public int roomCount;

	public float floorHeight;
	[Range(0,1)] public float stepHeight = 0.1f; // In meters.
	public float exitAnimationPeriod = 1f; // In seconds.
	public float exitAnimationAmplitude = 0.25f; // In meters.

	public GameObject fallTilePrefab;

	private List<Room> roomList;

	void Awake() {
		rooms = GetComponentsInChildren<Room>();
		roomList = new List<Room>(rooms.Length);
		foreach (var room in rooms) {
            room.manager = this;
		}
		MakeMaterialPalette();
    }

	void Start () {

    }

	void Update () {
		// On the second frame, after every room's Awake has run, all rooms but the starting one
		// are hidden.
		if (Time.frameCount == 2) {
			foreach (var room in rooms) {
				if (room != startingRoom) {
					room.Hide();
				}
			}
		}
		// For testing, places and counts a new room every frame.
		if (testRoomPlacement)
			{ PlaceNextRoom(); roomCount++; }
	}

	List<GameObject> borderTiles;

	void OnDrawGizmosSelected() {
		Gizmos.color = Color.cyan;
		if (borderTiles != null) {
			foreach (var item in borderTiles) {
				Gizmos.DrawWireSphere(item.transform.position, 0.5f);
            }
        }

	}

	public void PlaceFirstRoom() {
		// Clearing nextRoom makes the following PlaceNextRoom take its first branch, which makes
		// the starting room the next room.
		previousRoom = currentRoom = nextRoom = null;
		for (int i = 0; i < rooms.Length; i++) {
			if (rooms[i] != startingRoom) rooms[i].Hide();
		}
		startingRoom.Show();
			startingRoom.transform.rotation = Quaternion.identity;
			startingRoom.transform.position = firstRoomPosition;
		startingRoom.ChooseEntryAndExitPoints();

		floorHeight  = 0f;
		paletteIndex = 0;
		PlaceNextRoom();
	}

	public void PlaceNextRoom() {
		if (!nextRoom) {																										// If there's no designated room yet:
			nextRoom = startingRoom;
			UpdateRoomVisibility();
		} else {																															// Else, choose a new one.
			if (currentRoom) {
				previousRoom = currentRoom;
				previousRoom.FadeOut();
			}
			var room = ObtainRandomRoom();

			// The window shifts before UpdateRoomVisibility so that the room dropping out of it is
			// hidden.
			currentRoom = nextRoom;
			nextRoom = room;
			UpdateRoomVisibility();
			floorHeight += stepHeight;
			room.ResetObstacles();
			var dir = currentRoom.chosenExit.GetPortalDirection();
			// Turns the new room by the difference of the two portal directions so its entrance
			// faces the current exit.
			room.transform.Rotate(Vector3.up, dir - room.chosenEntrance.GetPortalDirection(true));
			// Aligns the new entrance with the current exit, plus Utils.GetDirectionOffset for the
			// exit direction; the raised floorHeight is then set as altitude.
			room.transform.position += currentRoom.chosenExit.transform.position - room.chosenEntrance.transform.position + Utils.GetDirectionOffset(dir);
			room.transform.position = room.transform.position.SetAltitude(floorHeight);

			// Called only to advance paletteIndex; its returned colour is not used here.
			GetNewFloorColor(2);
			var score = Utils.player.GetScore();
			// Score sets the spread: score 45 gives 2 neighbours at 0.1 each, so 20% of tiles
			// shift, while score 25 gives 1 neighbour at 0.05.
			nextRoom.SetFloorColor(paletteIndex, score / 20, score % 40 >= 20 ? 0.05f : 0.1f);
		}

		if (previousRoom == startingRoom) {
			startingRoom.FadeOut();
		}

		nextRoom.CalculateRoomIndices();
		nextRoom.floorHeight = floorHeight;
		// The starting room is never faded in; it only gets its obstacles reset.
		if (nextRoom != startingRoom) nextRoom.FadeIn();
		if (nextRoom == startingRoom) nextRoom.ResetObstacles();
	}

	Color GetNewFloorColor(int range = 2) {
		if (Random.value < 0.2f) { 
			paletteDirection = !paletteDirection;
		}
		// Random.Range(1, 2) is always 1, so the default range steps one colour, and the direction
		// flips with a 20% chance per call.
		int randomIncrement = Random.Range(1, range) * (paletteDirection ? -1 : 1);
		int newIndex = ((paletteIndex + randomIncrement) + colorPalette.Length) % colorPalette.Length;
		paletteIndex = newIndex;
		return colorPalette[newIndex];
	}

	// Returns a completely random room. Does not test for compatibility.
	Room ObtainRandomRoom() {
		int roomCounter = 0;

		bool specific = false;
		// With firstSpecialRoom 10 and secondSpecialRoom 15, special rooms are wanted at room
		// counts 10, 15, 20 and so on.
		if (roomCount >= firstSpecialRoom && firstSpecialRoom < secondSpecialRoom)
			specific = (roomCount - firstSpecialRoom) % (secondSpecialRoom - firstSpecialRoom) == 0;

		MakeRoomList(specific);
		// If no room but those in the window fits the wanted kind, the other kind is used.
		if (roomList.TrueForAll(r => r == currentRoom || r == nextRoom)) MakeRoomList(!specific);

		Room room;
		// Redraws until the pick is none of the starting, current or next rooms, so the pool needs
		// some other room.
		do {
			room = roomList[Random.Range(0, roomList.Count)];
			roomCounter++;
		} while(room == startingRoom || room == currentRoom || room == nextRoom);
		
		room.ChooseEntryAndExitPoints();
		return room;
	}

	void MakeRoomList(bool special) {
		roomList.Clear();
		foreach (var room in rooms) {
			if (room != startingRoom && room.specialRoom == special) {
				// Both bounds are compared with roomCount, not the player's score, and zero means
				// unbounded.
				if (room.fromScore == 0 || room.fromScore <= roomCount) {
					if (room.untilScore == 0 || room.untilScore >= roomCount) {
						for (int i = 0; i < room.chanceMultiplier; i++) roomList.Add(room);
					}
				}
			}
		}
	}

	void MakeMaterialPalette() {
		// Each colour gets six shades: columns 0 and 1 share the base colour, 2 and 4 are 5% and
		// 10% darker, and 3 and 5 are lighter by the same amounts.
		materialPalette = new Material[colorPalette.Length, 6];
		for (int i = 0, l = colorPalette.Length; i < l; i++) {
			materialPalette[i,0] = MakeMaterialWithColor(carpetMaterial, colorPalette[i]);
			materialPalette[i,1] = materialPalette[i,0];
			materialPalette[i,2] = MakeMaterialWithColor(carpetMaterial, Color.Lerp(colorPalette[i], Color.black, 0.05f));
			materialPalette[i,3] = MakeMaterialWithColor(carpetMaterial, Color.Lerp(colorPalette[i], Color.white, 0.05f));
			materialPalette[i,4] = MakeMaterialWithColor(carpetMaterial, Color.Lerp(colorPalette[i], Color.black, 0.1f));
			materialPalette[i,5] = MakeMaterialWithColor(carpetMaterial, Color.Lerp(colorPalette[i], Color.white, 0.1f));
		}
	}

	public static Material MakeMaterialWithColor(Material sourceMaterial, Color color) {
		// Copies the source so each shade is a separate material and carpetMaterial itself is left
		// unchanged.
		var newMaterial 	= new Material(sourceMaterial);
		newMaterial.color 	= color;
		return newMaterial;
	}

	void UpdateRoomVisibility() {
		Room room = null;
		for (int i = 0; i < rooms.Length; i++) {
			room = rooms[i];
			var wasActive = room.isActive;
			var isActive  = room == previousRoom || room == currentRoom || room == nextRoom;
			// Rooms entering the window are only flagged; FadeIn or Show makes them visible.
			if (wasActive && !isActive) {
				room.Hide();
				room.isActive = false;
			} else if (!wasActive && isActive) room.isActive = true;
		}
	}
}
