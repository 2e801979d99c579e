/*
 * Spins the object without end around its local z axis with a looping, linear iTween rotation.
 */
using UnityEngine;

public class SpikeRotate : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		iTween.RotateTo(gameObject, iTween.Hash("z", 720, "looptype", iTween.LoopType.loop , "speed", 125,"local",true,"easetype",iTween.EaseType.linear));
	}
	
}
