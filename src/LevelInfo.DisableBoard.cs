/*
 * Takes the level's board out of play by hiding its Walls child and making both gameplay boards
 * kinematic.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;

public partial class LevelInfo : MonoBehaviour
{
    #region Implementation

    #region public fields


    #endregion

    #region private methods

    void disableBoard()
    {
        transform.Find("Walls").gameObject.SetActive(false);
        // A kinematic Rigidbody2D is not moved by forces or collisions, only by code that moves
        // it.
        GamePlay.instance.Board.GetComponent<Rigidbody2D>().isKinematic = true;
        GamePlay.instance.Board2.GetComponent<Rigidbody2D>().isKinematic = true;
    }

    #endregion

    #endregion
}
