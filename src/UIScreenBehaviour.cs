/*
 * When a screen's animator leaves a state, GameController is told that the screen's despawn has
 * finished.
 */
using UnityEngine;

public class UIScreenBehaviour : StateMachineBehaviour {

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
			GameController.instance.OnUIScreenScreenDespawnDone (animator.gameObject);
	}
}
