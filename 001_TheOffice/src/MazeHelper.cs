/*
 * Builds the maze of the current level in the XY plane from the piece templates set in the inspector,
 * and keeps the level and the share of floor tiles visited. The same level always gives the same maze,
 * one cell wider and higher every two levels. Start at the lower left cell, exit beyond the upper
 * right one. The player gets its start and exit poses on the next fixed step, once resetLabyrinth,
 * which hides the vehicle right after GenerateMaze, has returned.
 */
using UnityEngine;
using System.Collections.Generic;

public class MazeHelper : MonoBehaviour {

	public static int currentLevel = 1;
	public static int currentGeneratedLevel;
	public static float mazeProgress;
	public static float animateMazeInTime = 2f;

	public GameObject wallPiece;
	public GameObject floorPiece;
	public GameObject exitPiece;
	public GameObject[] pickupPieces;
	public float cellSize = 4f;

	const float wallThickness = 0.5f;
	GameObject maze;
	int checkedTiles, totalTiles;
	bool posesReady;
	Vector3 startPosition, exitPosition;
	Quaternion startRotation, exitRotation;

	void Awake() {
		currentLevel = PlayerPrefsHelper.lastUnlockedLevel;
	}

	void FixedUpdate() {
		if (!posesReady) {
			return;
		}
		posesReady = false;
		BasePlayerController player = GetComponentInParent<BasePlayerController>();
		player.SetStartPose(startPosition, startRotation);
		player.SetExitPose(exitPosition, exitRotation);
	}

	public void changeCurrentLevel(int change, bool unlock) {
		currentLevel = Mathf.Max(1, currentLevel + change);
		if (unlock && currentLevel > PlayerPrefsHelper.lastUnlockedLevel) {
			PlayerPrefsHelper.lastUnlockedLevel = currentLevel;
			PlayerPrefsHelper.saveLastUnlockedLevel();
		}
	}

	public void tileWasChecked() {
		checkedTiles++;
		mazeProgress = (float)checkedTiles / totalTiles;
	}

	public void GenerateMaze() {
		if (maze) {
			Destroy(maze);
		}
		maze = new GameObject("Maze");
		System.Random random = new System.Random(currentLevel);
		int size = Mathf.Min(3 + (currentLevel - 1) / 2, 12);

		// Carve a perfect maze depth first: up[x, y] opens the way to (x, y + 1), right[x, y] to (x + 1, y).
		bool[,] up = new bool[size, size], right = new bool[size, size], visited = new bool[size, size];
		Stack<int> path = new Stack<int>();
		path.Push(0);
		visited[0, 0] = true;
		while (path.Count > 0) {
			int x = path.Peek() % size, y = path.Peek() / size;
			List<int> next = new List<int>();
			if (x > 0 && !visited[x - 1, y]) next.Add(path.Peek() - 1);
			if (x < size - 1 && !visited[x + 1, y]) next.Add(path.Peek() + 1);
			if (y > 0 && !visited[x, y - 1]) next.Add(path.Peek() - size);
			if (y < size - 1 && !visited[x, y + 1]) next.Add(path.Peek() + size);
			if (next.Count == 0) {
				path.Pop();
				continue;
			}
			int cell = next[random.Next(next.Count)];
			int nx = cell % size, ny = cell / size;
			if (ny != y) up[x, Mathf.Min(y, ny)] = true;
			else right[Mathf.Min(x, nx), y] = true;
			visited[nx, ny] = true;
			path.Push(cell);
		}

		float half = cellSize / 2, length = cellSize + wallThickness;
		for (int x = 0; x < size; x++) {
			for (int y = 0; y < size; y++) {
				Vector3 centre = new Vector3(x * cellSize, y * cellSize, 0);
				GameObject tile = Place(floorPiece, centre, new Vector3(cellSize, cellSize, 1));
				tile.GetComponent<TileProgressChecker>().mazeHelper = this;
				if (y == 0) Place(wallPiece, centre + new Vector3(0, -half, 0), new Vector3(length, wallThickness, 2));
				if (x == 0) Place(wallPiece, centre + new Vector3(-half, 0, 0), new Vector3(wallThickness, length, 2));
				if (!up[x, y] && (x, y) != (size - 1, size - 1)) Place(wallPiece, centre + new Vector3(0, half, 0), new Vector3(length, wallThickness, 2));
				if (!right[x, y]) Place(wallPiece, centre + new Vector3(half, 0, 0), new Vector3(wallThickness, length, 2));
			}
		}
		exitPosition = new Vector3((size - 1) * cellSize, (size - 1) * cellSize + half, 0);
		exitRotation = Quaternion.identity;
		Place(exitPiece, exitPosition, new Vector3(cellSize - wallThickness, wallThickness, 2)).name = "FinishLevelCollider";

		// Some pickups, in cells other than the start.
		int pickups = Mathf.Min(1 + currentLevel, size * size - 1);
		List<int> cells = new List<int>();
		for (int i = 1; i < size * size; i++) cells.Add(i);
		for (int i = 0; i < pickups && pickupPieces.Length > 0; i++) {
			int cell = cells[random.Next(cells.Count)];
			cells.Remove(cell);
			GameObject piece = (GameObject)Instantiate(pickupPieces[random.Next(pickupPieces.Length)], new Vector3(cell % size * cellSize, cell / size * cellSize, 0), Quaternion.identity);
			piece.transform.SetParent(maze.transform, true);
		}

		checkedTiles = 0;
		totalTiles = size * size;
		mazeProgress = 0;
		currentGeneratedLevel = currentLevel;
		startPosition = Vector3.zero;
		// Facing the open side of the first cell: up, or else right.
		startRotation = Quaternion.Euler(0, 0, up[0, 0] ? 0 : 270);
		posesReady = true;
	}

	GameObject Place(GameObject piece, Vector3 position, Vector3 scale) {
		GameObject placed = (GameObject)Instantiate(piece, position, Quaternion.identity);
		placed.transform.localScale = scale;
		placed.transform.SetParent(maze.transform, true);
		return placed;
	}
}
