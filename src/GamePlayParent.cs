/*
 * Spawns the GamePlay screen prefab as a child while enabled and destroys it on disable.
 */
using UnityEngine;

public class GamePlayParent : MonoBehaviour
{

    GameObject thisScreen;
    void OnEnable() {
        GameObject thisScreen = (GameObject)Instantiate(Resources.Load("Prefabs/UIScreens 1/GamePlay"));
        thisScreen.name = "GamePlay";
        thisScreen.transform.SetParent(transform);
    }

    private void OnDisable() {
        // Child 0 is the screen added in OnEnable only when this object has no other children.
        Destroy(transform.GetChild(0).gameObject);
    }

}
