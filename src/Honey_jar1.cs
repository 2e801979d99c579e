/*
 * Animator state behaviour that plays the Honeycomb_lid clip through GamePlay's PlayClip coroutine
 * on entering its state; exiting does nothing.
 */
using UnityEngine;
public class Honey_jar1 : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
	
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GamePlay.instance.StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.Honeycomb_lid, 0));
    }
}
