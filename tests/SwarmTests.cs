/*
 * Scene 1, the swarm variant: the swarm following its leader, and its HUD.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class SwarmTests {

	/// <summary>
	/// Loads scene 1, clicks setToBackground and blocks until the game state is Running, so each
	/// test starts from a running leader.
	/// </summary>
	static SwarmController Start() {
		Load(1);
		Do("click setToBackground");
		Until(() => BasePlayerController.gameState == BasePlayerController.GameStateType.Running);
		return Find<SwarmController>();
	}

	[Fact]
	public void MembersFollowTheLeaderDieInWallsOrFarAwayAndTheLeaderDiesWithTheLast() {
		SwarmController leader = Start();
		SwarmMember[] members = leader.swarmContainer.GetComponentsInChildren<SwarmMember>();
		Wait(0.6f);
		leader.setToBackground(true);
		Wait(0.5f);
		// Every member still alive must sit within 0.01 units of the leader.
		Assert.All(members.Where(m => !m.isDead), m => Assert.InRange(Vector3.Distance(m.transform.position, leader.transform.position), 0, 0.01f));
		// Needs at least two living members, since the steps below use the first two.
		SwarmMember[] alive = members.Where(m => !m.isDead).ToArray();
		alive[0].transform.position = leader.transform.position + new Vector3(25, 0, 0);
		// The coin is placed on the second member, so a total currency of 1 shows that member
		// picked it up.
		Object.Instantiate(leader.GetComponentInChildren<MazeHelper>().pickupPieces[(int)PickupType.Coin], alive[1].transform.position, Quaternion.identity);
		Wait(0.1f);
		Assert.True(alive[0].isDead);
		Assert.Equal(1, PlayerPrefsHelper.totalCurrency);
		GameObject wall = (GameObject)Object.Instantiate(leader.GetComponentInChildren<MazeHelper>().wallPiece, leader.transform.position, Quaternion.identity);
		// A 200 by 200 wall over the leader covers the swarm.
		wall.transform.localScale = new Vector3(200, 200, 1);
		Wait(0.5f);
		Assert.True(alive[1].inWall);
		Color colour = alive[1].memberBody.GetComponent<Renderer>().material.color;
		Assert.True(colour.r > 0.5f);
		Until(() => members.All(m => m.isDead));
		// One more frame lets the lives count update after the last member dies.
		Wait(Scenes.frameTime);
		Assert.Equal(2, BasePlayerController.livesLeft);
	}

	[Fact]
	public void TheHudClearsTheMessageOnATurnFollowsProgressAndLivesAndSwitchesScenes() {
		SwarmController leader = Start();
		UIController hud = Find<UIController>();
		Assert.Equal("Turn to start", hud.messageLabel.text);
		Do("key left", "wait 2");
		Assert.Equal("", hud.messageLabel.text);
		Assert.True(MazeHelper.mazeProgress > 0.2f);
		// Compared to one decimal place.
		Assert.Equal(MazeHelper.mazeProgress, hud.progresIndicator.fillAmount, 1);
		leader.Die();
		Wait(Scenes.frameTime);
		Assert.Equal(2, hud.livesUiObjects.Count(i => i.enabled));
		Do("click switchScene");
		Assert.Equal(2, Application.loadedLevel);
		Load(1);
		// With the entry at index 2 removed from Engine.scenes, the same button loads level 0.
		Engine.scenes.RemoveAt(2);
		Do("click switchScene");
		Assert.Equal(0, Application.loadedLevel);
	}
}
