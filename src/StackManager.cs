/*
 * Holds popup screens as a stack. Pushes skip null and screens already present. Pop and peek
 * return null when the stack is empty instead of throwing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StackManager : MonoBehaviour {

    public Stack<GameObject> PopupStack = new Stack<GameObject> ();

    void PushObject( GameObject PushScreen){
        // The Contains check keeps each screen in the stack at most once.
        if (!PopupStack.Contains (PushScreen) && PushScreen != null) {
            PopupStack.Push (PushScreen);
        }
    }

    public GameObject PopObject(){
        if (PopupStack.Count != 0) {
            GameObject lastScreen = PopupStack.Pop();

            return lastScreen;

        } else {
            return null;
        }
    }

    public GameObject PeekObject(){
        if (PopupStack.Count != 0) {
            GameObject currentScreen = PopupStack.Peek ();
            return currentScreen;
        } else {
            return null;
        }        
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
