/*
 * Rounded-lock levels: the board hangs on a round lock (the gameplay object's "Rotate" child)
 * and turns a little with every shot that sticks to it. Ball calls Rotate for every bubble that
 * lands; on other levels the Rotate object is off and the board stays still.
 */
using DG.Tweening;
using UnityEngine;

public class LockLevelRounded : Singleton<LockLevelRounded>
{
    /// <summary>How far one hit turns the board.</summary>
    public float degreesPerHit = 12f;

    /// <summary>
    /// Turns the board for a shot arriving at ballPos and hitting the bubble at hitPos: the push
    /// (hitPos - ballPos) around the lock's centre decides the way, for example a bubble hit on
    /// the right side from below turns the board anticlockwise.
    /// </summary>
    public void Rotate(Vector3 hitPos, Vector3 ballPos)
    {
        Transform roundLock = GamePlay.instance.transform.Find("Rotate");
        if (roundLock == null || !roundLock.gameObject.activeInHierarchy)
        {
            return;
        }
        Vector2 arm = hitPos - roundLock.position;
        Vector2 push = hitPos - ballPos;
        float turn = arm.x * push.y - arm.y * push.x;
        if (turn == 0)
        {
            return;
        }
        Transform board = GamePlay.instance.Board.transform;
        Vector3 angles = board.eulerAngles;
        board.DORotate(new Vector3(angles.x, angles.y, angles.z + Mathf.Sign(turn) * degreesPerHit), 0.4f).SetEase(Ease.OutBack);
    }
}
