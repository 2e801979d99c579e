/*
 * Animator state behaviour that resets the Honey_Jar_Up bool whenever its state is left; entering
 * does nothing.
 */
using UnityEngine;
public class Honey_jar : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("Honey_Jar_Up", false);
    }
	
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
