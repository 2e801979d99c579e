/*
 * Empty component: Start and Update do nothing.
 */
using UnityEngine;

public class pop_image_despawn_animation : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
