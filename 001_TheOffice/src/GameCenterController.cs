/*
 * Unity component storing a leaderboard id, settable in the Inspector, and a static field of its
 * own type.
 */
using UnityEngine;

public class GameCenterController : MonoBehaviour
{
	public string leaderboardId;
	static GameCenterController instance;
}
