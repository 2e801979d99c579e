/*
 * Handles the bubble effects that play out through animation: a cloned colour is moved onto the
 * shooter ball, moves are added from plus-moves bubbles, the queue of shooter balls is refilled,
 * and leaf and fire-ball hits are applied to board bubbles. The animated effects fly a pooled
 * particle trail from a source to a target with SlerpTestBoostButter. After a one-second wait they
 * change game state, such as a ball type or the move count, and then play a splash and a sound.
 * PlusMovesBubbleAnim and isFireBallPowerAffect raise processcounter when they start and lower it
 * when they end. PlusMovesBubbles recreates any missing Ball1..BallN children under Walls after
 * the number of moves changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.Unity;

public partial class GamePlay : MonoBehaviour {

    //For Color Ball
    IEnumerator ConvertColorCloneToNextColor(int currentCloneID)
    {
        // The only work here is a zero-second wait, so the coroutine ends after one frame and
        // changes no state.
        yield return new WaitForSeconds(0);
    }
    
    /// <summary>
    /// Recolours the shooter ball Ball1 to the clone's type. A trail flies from the clone position
    /// to Ball1, and after one second Ball1's typeID and sprites are swapped. When Walls/Ball1 does
    /// not exist, the coroutine only yields.
    /// </summary>
    IEnumerator ConvertNormalToColorClone(Vector3 currentClone,int currentCloneID) {

        if (transform.Find("Walls/Ball1") != null) {
            ///// Ball paricle show ////////
            Transform Ball1 = transform.Find("Walls/Ball1");
            Transform trail = null;
            // Only IDs 1, 2, 4, 5 and 6 have a trail. The switch below maps the same IDs to
            // sprites, so the trail colour matches the colour Ball1 takes on.
            switch (currentCloneID)
            {
                case 1:
                    trail = ParticleSpawner.ParticlePool.Spawn("rainbow_blue_dots_trail");
                    break;
                case 2:
                    trail = ParticleSpawner.ParticlePool.Spawn("rainbow_green_dots_trail");
                    break;
                case 4:
                    trail = ParticleSpawner.ParticlePool.Spawn("rainbow_red_dots_trail");
                    break;
                case 5:
                    trail = ParticleSpawner.ParticlePool.Spawn("rainbow_purple_dots_trail");
                    break;
                case 6:
                    trail = ParticleSpawner.ParticlePool.Spawn("rainbow_yellow_dots_trail");
                    break;
            }
            trail.transform.position = currentClone;
            // Pooled trails are reused, and clearing the TrailRenderer removes the points left
            // from the previous use, so no streak is drawn from the old position.
            trail.Find("trail").GetComponent<TrailRenderer>().Clear();
            trail.gameObject.AddComponent<SlerpTestBoostButter>().startAnimation(currentClone, Ball1.position, Ball1.gameObject, 0f);
            // The one-second wait gives the trail time to reach Ball1 before the ball changes.
            yield return new WaitForSeconds(1f);
            // typeID is set before the sprite switch, so for an ID with no case below the type
            // changes but the sprite stays as it was.
            Ball1.GetComponent<Block>().typeID = currentCloneID;
            switch (currentCloneID)
            {
                case 1:
                    Ball1.GetComponent<SpriteRenderer>().sprite = bubble_blue;
                    Ball1.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = bubble_blue_shine;
                    break;
                case 2:
                    Ball1.GetComponent<SpriteRenderer>().sprite = bubble_green;
                    Ball1.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = bubble_green_shine;
                    break;
                case 4:
                    Ball1.GetComponent<SpriteRenderer>().sprite = bubble_red;
                    Ball1.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = bubble_red_shine;
                    break;
                case 5:
                    Ball1.GetComponent<SpriteRenderer>().sprite = bubble_violet;
                    Ball1.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = bubble_violet_shine;
                    break;
                case 6:
                    Ball1.GetComponent<SpriteRenderer>().sprite = bubble_yellow;
                    Ball1.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = bubble_yellow_shine;
                    break;
            }

            Transform bubble_bag_splash = ParticleSpawner.ParticlePool.Spawn("bubble_bag_count");
            bubble_bag_splash.transform.position = Ball1.position;
            StartCoroutine(PlayClip(plus_bubble_add_sound, 0));

        }
        yield return new WaitForSeconds(0);
    }
    /// <summary>
    /// Adds plus_moves to the move count once the trail from the bubble reaches the moves label.
    /// For example, with 3 moves and plus_moves 5, the count becomes 8 after one second and the
    /// label shows "8". processcounter stays raised for the whole animation.
    /// </summary>
    IEnumerator PlusMovesBubblesAnim(int plus_moves ,GameObject bubble) {
        processcounter++;
        Transform trail = ParticleSpawner.ParticlePool.Spawn("+2&+5_trail");
        trail.transform.position = bubble.transform.position;
        trail.Find("trail").GetComponent<TrailRenderer>().Clear();
        trail.gameObject.AddComponent<SlerpTestBoostButter>().startAnimation(bubble.transform.position, txtMoves.transform.position, txtMoves.gameObject, 0f);
        yield return new WaitForSeconds(1f);
        LevelInfo.instance.MovesCount = LevelInfo.instance.MovesCount + plus_moves;
        txtMoves.text = LevelInfo.instance.MovesCount.ToString();
        StartCoroutine(PlayClip(plus_bubble_add_sound, 0));
        // GamePlay_UI receives the amount added and the position of the moves label.
        GamePlay_UI.instance.UpdateMoves(plus_moves, txtMoves.transform.position);
        Transform bubble_bag_splash = ParticleSpawner.ParticlePool.Spawn("bubble_bag_count");
        bubble_bag_splash.transform.position = txtMoves.transform.position;
        // Called after the count changes so that the queue of shooter balls can grow to match the
        // new moves.
        PlusMovesBubbles();
        processcounter--;
    }
    // Plus Moves Bubbles
    public void PlusMovesBubbles()
    {
        // The swap collider is turned back on each time the queue is rebuilt.
        if (transform.Find("Walls/swap") != null) {
            transform.Find("Walls/swap").GetComponent<BoxCollider2D>().enabled = true;
        }
        // With multi-swap, the queue size is the move count capped at 4: for example, 6 moves give
        // 4 balls and 3 moves give 3.
        if(GamePlay_UI.instance.isMultiSwapUsed) {
            if(LevelInfo.instance.MovesCount >= 4)
            {
                instance.swapableBubble = 4;
            }
            else { 
                instance.swapableBubble = LevelInfo.instance.MovesCount;
            }
        }
        else
        {
            // Without multi-swap and with at least 2 moves, the queue is 3 when any of
            // Ball1..Ball3 has typeID 75. Otherwise it is raised to 2 if it is below 2 and never
            // lowered here. With fewer than 2 moves it equals the move count.
            if (LevelInfo.instance.MovesCount >= 2)
            {
                bool val = false;
                for (int i = 1; i <= 3; i++)
                {
                    // This search uses DrawLine3's walls object rather than this object's Walls
                    // child.
                    if (DrawLine3.instance.walls.transform.Find("Ball" + i) != null)
                    {
                        if (DrawLine3.instance.walls.transform.Find("Ball" + i).GetComponent<Block>().typeID == 75)
                        {
                            val = true;
                            break;
                        }
                    }
                }
                if (val)
                {
                    instance.swapableBubble = 3;
                }
                else
                {
                    if (instance.swapableBubble < 2) {
                        instance.swapableBubble = 2;
                    }
                }
            }
            else
            {
                instance.swapableBubble = LevelInfo.instance.MovesCount;
            }
        }
        GameObject balls = null; // create reference for next moves
        // Only slots with no existing ball are filled, so balls already in the queue keep their
        // type and place.
        for (int i = 1; i <= swapableBubble; i++) {
            if (transform.Find("Walls/Ball" + i) == null) {
                balls = (GameObject)Instantiate(Resources.Load("ball"));
                balls.name = "Ball" + i;
                // Slot 1 is full size at the front, and each later slot sits lower and smaller:
                // slot 2 is at scale 0.85, and slot 3 is at 0.7, or 0.75 with multi-swap. Only
                // slots 1 to 5 have a position.
                switch (i)
                {
                    case 1:
                        balls.transform.localPosition = new Vector2(0, -1.85f);
                        balls.transform.localScale = new Vector3(1f, 1f, 1);
                        break;
                    case 2:
                        if(GamePlay_UI.instance.isMultiSwapUsed) {
                            balls.transform.localPosition = new Vector2(0.42f, -2.22f);
                        }
                        else { 
                            balls.transform.localPosition = new Vector2(0.4f, -2.45f);
                        }
                        balls.transform.localScale = new Vector3(0.85f, .85f, 1);
                        break;
                    case 3:
                        if (GamePlay_UI.instance.isMultiSwapUsed)
                        {
                            balls.transform.localPosition = new Vector2(0.27f, -2.64f);
                            balls.transform.localScale = new Vector3(0.75f, .75f, 1);
                        }
                        else
                        {
                            balls.transform.localPosition = new Vector2(0.03f, -2.7f);
                            balls.transform.localScale = new Vector3(0.7f, 0.7f, 1);
                        }
                        break;
                    case 4:
                        balls.transform.localPosition = new Vector2(-0.075f, -2.707f);
                        balls.transform.localScale = new Vector3(0.55f, .55f, 1);
                        break;
                    case 5:
                        balls.transform.localPosition = new Vector2(-0.324f, -2.573f);
                        balls.transform.localScale = new Vector3(0.5f, .5f, 1);
                        break;
                }
                // localPosition is set before SetParent, and SetParent keeps the world position by
                // default, so the coordinates above act as world coordinates.
                balls.transform.SetParent(transform.Find("Walls"));
                // A dynamic body with zero gravity lets physics move the ball without it falling.
                balls.transform.GetComponent<Rigidbody2D>().isKinematic = false;
                balls.transform.GetComponent<Rigidbody2D>().gravityScale = 0;
                // Adding a new ball means the level is not treated as complete.
                IsLevelComplete = false;
            }
        }
    }

    // Leaf Effect Affect on other Bubble
    public void DestroyLeafBubbleFun(BubbleManager bubble)
    {
        // Lets non-coroutine callers start the leaf effect.
        StartCoroutine(DestroyLeafBubble(bubble));
    }
    public IEnumerator DestroyLeafBubble(BubbleManager bubble)
    {
        // Only a bubble that still exists and has type 203 is handled. LeafAffectCounter counts
        // each one, and yield return waits until DestroyThisBubble finishes.
        if (bubble._Bubble != null && bubble._BubbleType == 203)
        {
            LeafAffectCounter+=1;
            yield return StartCoroutine(DestroyThisBubble(bubble, 0, 4, 0));
            yield return new WaitForSeconds(0);
            
    
         }
    }

    // Fire BAll Power affect Coroutine Function
    public IEnumerator isFireBallPowerAffect(BubbleManager bubble) {
        // Every handled type adds one to isFireBallPowerAffectCounter, while unlisted types change
        // nothing and are not counted. The destroy coroutines are started but not awaited, so
        // processcounter falls after one frame while they may still be running.
        processcounter++;
        if (bubble != null && bubble._Bubble != null) {
            switch (bubble._BubbleType)
            {

                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    // Colour bubbles with a honey_comb sprite are counted but not destroyed.
                    if (bubble._Bubble.GetComponent<SpriteRenderer>().sprite.name.Contains("honey_comb"))
                    {
                    }
                    else
                    {
                        StartCoroutine(DestroyThisBubble(bubble, 0, 1, 1));
                    }
                    isFireBallPowerAffectCounter++;
                    break;

                // For  ColorBall
                case 14:
                case 15:
                case 16:
                case 208:
                    StartCoroutine(DestroyThisPower(bubble, null, 0, 0));
                    isFireBallPowerAffectCounter++;
                    break;
                // SpaceBubble
                case 191:
                    StartCoroutine(DestroyThisBubble(bubble, 0, 1, 1));
                    isFireBallPowerAffectCounter++;
                    break;

                // Bomb
                case 150:
                    StartCoroutine(DestroyThisBubble(bubble, 0, 1, 1));
                    isFireBallPowerAffectCounter++;
                    break;
                
                case 203:
                case 204:
                case 231:
                case 232:
                    StartCoroutine(DestroyThisBubble(bubble, 0, 1, 1));
                    isFireBallPowerAffectCounter++;
                    break;
                case 206:
                    // A type 206 bubble keeps a hit count in its counter TextMesh. Each hit lowers
                    // it by one: "3" becomes "2" and plays the bag animation and sound and adds
                    // 150 points, while "1" becomes "0" and destroys the bubble.
                    int textMeshTExt = int.Parse(bubble._Bubble.transform.Find("counter").GetComponent<TextMesh>().text);
                    textMeshTExt--;
                    bubble._Bubble.transform.Find("counter").GetComponent<TextMesh>().text = "" + textMeshTExt;
                    if (textMeshTExt <= 0)
                    {
                        StartCoroutine(DestroyThisPower(bubble, null, 0, 0));
                    }
                    else
                    {
                        Transform bubble_bag_splash1 = ParticleSpawner.ParticlePool.Spawn("bubble_bag_count");
                        bubble_bag_splash1.transform.position = bubble._Bubble.transform.position;
                        bubble._Bubble.transform.Find("counter/bag").GetComponent<Animator>().SetTrigger("Ball_Enter");
                        StartCoroutine(PlayClip(Bubble_Bag_in_sound, 0));
                        GamePlay_UI.instance.UpdateScore(150, bubble._Bubble.transform.position, 0);
                        
                    }
                    isFireBallPowerAffectCounter++;
                    break;
                case 207:
                    // A type 207 bubble counts down in the same way but gives no feedback or score
                    // until it reaches zero.
                    int textMeshTExt1 = int.Parse(bubble._Bubble.transform.Find("counter").GetComponent<TextMesh>().text);
                    textMeshTExt1--;
                    bubble._Bubble.transform.Find("counter").GetComponent<TextMesh>().text = "" + textMeshTExt1;
                    if (textMeshTExt1 <= 0)
                    {
                        StartCoroutine(DestroyThisPower(bubble, null, 0, 0));
                    }
                    isFireBallPowerAffectCounter++;

                    break;
                case 32:
                    StartCoroutine(DestroyThisPower(bubble, null, 0, 0));
                    isFireBallPowerAffectCounter++;
                    break;
            }
        }
        yield return new WaitForSeconds(0);
        processcounter--;
    }

    /// <summary>
    /// Clears isFire before starting the generator check. Because it starts the coroutine by name,
    /// StopCoroutine with the same string can stop it.
    /// </summary>
    public void callCheckForBubbleGenerator() {
        isFire = false;
        StartCoroutine("checkForBubbleGenerator");
    }
}
