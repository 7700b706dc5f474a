/*
 * Plain stand-in for the yurowm character animation component (not available here): it records the
 * action the character was told to play.
 */
using UnityEngine;

namespace yurowm {

	public class Actions : MonoBehaviour {
		public string action = "Stay";
		public void Stay() { action = "Stay"; }
		public void Run() { action = "Run"; }
	}
}
