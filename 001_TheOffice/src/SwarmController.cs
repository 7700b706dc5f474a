/*
 * A player made of SwarmMember objects: it dies once no member is alive, and re-inits every member
 * on each game reset.
 */
using UnityEngine;

public class SwarmController : BasePlayerController {
	public Transform swarmContainer;
	SwarmMember[] swarm;

	protected override void Start () {
		swarm = swarmContainer.GetComponentsInChildren <SwarmMember>();
		base.Start ();
	}

	protected override void Update () {
		base.Update ();

		int c = 0;
		foreach(SwarmMember s in swarm){
			if(!s.isDead) 
				c ++;
		}
		if (c == 0) Die ();
	}

	protected override void ResetGame () {
		base.ResetGame ();

		foreach(SwarmMember s in swarm){
			s.Init(this);
		}
	}
}
