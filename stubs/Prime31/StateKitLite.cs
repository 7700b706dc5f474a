/*
 * Working replacement for Prime31's StateKitLite state machine (not available here): the subclass's
 * private STATE_Enter, STATE_Tick and STATE_Exit methods, found by name, run as the state changes
 * and on every frame.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Prime31.StateKitLite {

	public class StateKitLite<TEnum> : MonoBehaviour where TEnum : struct {
		protected TEnum previousState;
		TEnum state;
		Action tick;

		public TEnum currentState {
			get { return state; }
			set {
				Run("Exit");
				previousState = state;
				Enter(value);
			}
		}

		protected TEnum initialState {
			set { Enter(value); }
		}

		void Enter(TEnum value) {
			state = value;
			MethodInfo m = GetType().GetMethod(state + "_Tick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			tick = m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, m);
			Run("Enter");
		}

		void Run(string phase) {
			MethodInfo m = GetType().GetMethod(state + "_" + phase, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) ((Action)Delegate.CreateDelegate(typeof(Action), this, m))();
		}

		void Update() {
			if (tick != null) tick();
		}
	}
}
