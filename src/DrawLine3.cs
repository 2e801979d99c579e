/*
 * Traces a bouncing aim line for a 2D shooter and shows it with a LineRenderer and particles.
 * Update sends each touch to StartTrajectory as a press, drag or release. A press or drag inside
 * the play area starts the GenereteWayPoints coroutine, which casts rays from the shooter,
 * reflects them off walls and stores each hit in the static waypoints array. It also fills
 * leafwaypoints, a copy that stops at a Leaf-layer collider. The coroutine records the last hit
 * object, normal and point, turns the cannon and restarts itself every frame while the finger is
 * down. SetParticleStartPoints draws at most the first two segments from those arrays,
 * ResetParticleStartPoints hides everything on release, and EnableDisableBanner dims or restores
 * the UI on each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LannoLin;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton component that owns the aim state. Other classes read the shared static fields below
/// after each trace.
/// </summary>
public class DrawLine3 : MonoBehaviour
{
    /// <summary>
    /// Either "up" or "down". It is fixed once per drag by the first side of the y dead band (-2.2
    /// to -1.5) that the touch reaches. It then decides which side of y -1.85 counts as aiming.
    /// </summary>
    private string currentTouch = "up";
    /// <summary>
    /// Index 0 is the shooter position set in Start, and each later index is a ray hit. After a
    /// trace ends, every slot past the last hit is padded with that hit, so unused neighbours
    /// compare equal.
    /// </summary>
    public static Vector2[] waypoints = new Vector2[12];
    /// <summary>
    /// The object hit by the latest traced segment. It falls back to the sibling named "Board" when
    /// the ray hits nothing.
    /// </summary>
    public static GameObject lastTrajectBall = null;

    /// <summary>
    /// The ray loop stops once loopCount exceeds this value. With the default of 10, loopCount
    /// peaks at 11, so every index written here and read by Update's debug rays stays inside the
    /// 12-slot arrays.
    /// </summary>
    public int pointCount = 10;
    public static DrawLine3 instance;
    /// <summary>
    /// draw enables tracing. trajectoryStarted spans a touch from Began to release.
    /// isDirectionDefined means currentTouch is fixed. clickForTrajectory is true while the line is
    /// shown, and it makes the banner fade run only once per show and once per hide.
    /// </summary>
    private bool draw, isDirectionDefined, startAnim, trajectoryStarted, clickForTrajectory;

    /// <summary>
    /// Holds -1 when no finger owns aiming. The first finger to press claims it, and later presses
    /// from other fingers are ignored until release.
    /// </summary>
    private int fingerID = -1;

    /// <summary>
    /// Last screen position of a drag. GenereteWayPoints prefers it over the position captured when
    /// it started, so each restart follows the finger.
    /// </summary>
    public Vector3 previousMousePos = Vector3.zero;

    /// <summary>
    /// Line colour picked by FindBallColor, with channels in Unity's 0 to 1 range.
    /// </summary>
    public Color col = new Color();

    /// <summary>
    /// loopCount and leafLoopCount count the filled array slots after a trace, index 0 included.
    /// materialCount (0 to 5) picks the material and the particle child for the current ball type.
    /// </summary>
    private int loopCount, leafLoopCount, materialCount;

    /// <summary>
    /// When true, the cannon does not turn toward the aim and the visuals stay hidden.
    /// </summary>
    public bool belowLimit, isFullTrejectory;

    /// <summary>
    /// Surface normal of the latest recorded hit, in the Board's local space.
    /// </summary>
    public static Vector2 lastTrajectNormal;
    /// <summary>
    /// World point of the latest recorded hit.
    /// </summary>
    public static Vector2 lastpointbomb;
    /// <summary>
    /// Set only by CheckForHitCollider to the object hit by the first segment.
    /// SetParticleStartPoints uses it to decide whether to cut the line short.
    /// </summary>
    private GameObject springObject;
    public GameObject[] trajectoryPoints = new GameObject[2];
    /// <summary>
    /// trajectoryLine children 2 and 3 mark the first hit. walls holds the ball objects Ball1,
    /// FirePower and Power, and while it is inactive no line visuals are set or cleared. cannon_bg
    /// is turned toward the first hit.
    /// </summary>
    public GameObject trajectoryLine, walls, cannon_bg;
    /// <summary>
    /// Children 0 to 5 of each are per-colour particles picked by materialCount. sideParticle
    /// children 6 to 11 are end markers, addressed as materialCount + 6.
    /// </summary>
    public Transform startParticle, sideParticle;
    /// <summary>
    /// Drawn with two vertices (shooter to first hit) or three (adding the second hit).
    /// </summary>
    public LineRenderer linerenderer;
    public Texture2D[] trajetoryTexture = new Texture2D[5];
    /// <summary>
    /// tempHit is the point query made at press time. hit is the current segment's ray result,
    /// shared by the trace loop and CheckForHitCollider.
    /// </summary>
    private RaycastHit2D tempHit, hit;
    private Vector3 current_touch;
    /// <summary>
    /// Origin of the next ray segment. It moves to each bounce point.
    /// </summary>
    private Vector3 lastWayPoint;

    /// <summary>
    /// Current ray direction. It is not normalised, since it starts as an offset built from the
    /// touch point.
    /// </summary>
    private Vector3 direction;
    private bool loopActive, leafloopActive;
    /// <summary>
    /// True when the last trace met a Leaf-layer collider. SetParticleStartPoints then draws from
    /// leafwaypoints instead of waypoints.
    /// </summary>
    public bool isLeaf;

    /// <summary>
    /// Same layout as waypoints, but the path ends at the first Leaf-layer hit.
    /// </summary>
    private Vector2[] leafwaypoints = new Vector2[12];

    private Vector3 tempPos;
    private Vector2 tempReflectPoint;

    /// <summary>
    /// Indexed by materialCount in SetParticleMaterial.
    /// </summary>
    public Material[] lineMaterial = new Material[5];

    /// <summary>
    /// Shared buffer for both RaycastNonAlloc calls, so each call overwrites the other's results.
    /// It only keeps the nearest two hits.
    /// </summary>
    private RaycastHit2D[] hitCollider = new RaycastHit2D[2];
    /// <summary>
    /// Handle of the latest started GenereteWayPoints run, kept so a release can stop it.
    /// </summary>
    IEnumerator coroutine;

    /// <summary>
    /// Keeps a single instance. A later copy destroys its whole GameObject before it can take the
    /// static slot.
    /// </summary>
    private void Awake()
    {
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
    }

    /// <summary>
    /// Seeds both paths with a vertical line, shooter to five units up, so they hold something
    /// valid before the first trace.
    /// </summary>
    private void Start()
    {
        waypoints[0] = transform.position;
        waypoints[1] = transform.position + (Vector3.up * 5f);

        leafwaypoints[0] = transform.position;
        leafwaypoints[1] = transform.position + (Vector3.up * 5f);
    }

    /// <summary>
    /// Takes the first active object among Ball1, FirePower and Power under walls and reads its
    /// Block typeID. Types 1 to 6 set col, and all but 3 set materialCount. Type 3 leaves
    /// materialCount as it was. Any other id, or no active ball, gives translucent white with
    /// materialCount 5. Example: typeID 4 gives about (0.867, 0.255, 0.255, 0.6) and material 2.
    /// </summary>
    private void FindBallColor()
    {
        var ball = null as Transform;

        if (walls.transform.Find("Ball1") != null && walls.transform.Find("Ball1").gameObject.activeSelf)
        {
            ball = walls.transform.Find("Ball1").transform;
        }
        else if (walls.transform.Find("FirePower") != null && walls.transform.Find("FirePower").gameObject.activeSelf)
        {
            ball = walls.transform.Find("FirePower").transform;
        }
        else if (walls.transform.Find("Power") != null && walls.transform.Find("Power").gameObject.activeSelf)
        {
            ball = walls.transform.Find("Power").transform;
        }

        // Stays 0 when no ball is active, which falls through to materialCount 5 below.
        var bubbleID = 0;
        if (ball != null)
        {
            bubbleID = ball.GetComponent<Block>().typeID;
        }

        col = new Color(1, 1, 1, 0.8f);
        if (bubbleID == 1)
        {
            col = new Color(fValue(53), fValue(47), fValue(227), 0.7f);
            materialCount = 0;
        }
        else if (bubbleID == 2)
        {
            col = new Color(fValue(20), fValue(173), fValue(53), 0.6f);
            materialCount = 1;
        }
        else if (bubbleID == 3)
        {
            col = new Color(fValue(101), fValue(109), fValue(102), 0.6f);
        }
        else if (bubbleID == 4)
        {
            col = new Color(fValue(221), fValue(65), fValue(65), 0.6f);
            materialCount = 2;
        }
        else if (bubbleID == 5)
        {
            col = new Color(fValue(248), fValue(101), fValue(253), 0.6f);
            materialCount = 3;
        }
        else if (bubbleID == 6)
        {
            col = new Color(fValue(212), fValue(95), fValue(21), 0.6f);
            materialCount = 4;
        }
        else
            materialCount = 5;
    }

    /// <summary>
    /// Converts a 0 to 255 channel to Unity's 0 to 1 range. For example, 53 becomes about 0.208 and
    /// 255 becomes 1.
    /// </summary>
    private float fValue(float f)
    {
        return f / 255;
    }

    /// <summary>
    /// Each frame, draws red scene-view rays between the traced waypoints, then maps touches to
    /// press, drag or release events.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < loopCount; ++i)
        {
            Debug.DrawRay(waypoints[i], waypoints[i + 1] - waypoints[i], Color.red);
        }

        // Only touches are read here. The mouse position is used just for the forced release
        // below.
        Touch[] allTouches = Input.touches;

        // Began starts a trace only if none is running, so a second finger cannot restart it.
        // Ended or Canceled releases. Moved and Stationary count as drag only after a start.
        if (GamePlay.instance.is3DTouchExecuted == false)
        {
            foreach (var touch in allTouches)
            {
                if (touch.phase == TouchPhase.Began && !trajectoryStarted)
                {
                    trajectoryStarted = true;
                    StartTrajectory(touch.position, touch.fingerId, "down");
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    StartTrajectory(touch.position, touch.fingerId, "up");
                }
                else if (trajectoryStarted)
                {
                    StartTrajectory(touch.position, touch.fingerId, "drag");
                }
            }
        }
        else
        {
            // Once the 3D touch has run, aiming is forced off every frame through a release with
            // ID 0, which StartTrajectory accepts whoever owns the aim.
            belowLimit = true;
            StartTrajectory(Input.mousePosition, 0, "up");
        }
    }

    //en: function for find line trajectory
    //tr: çizgi yolculuğunu bulmak için fonksiyon
    void StartTrajectory(Vector3 mousepos, int touchID, string mouseEvent)
    {
        // Press and drag begin tracing only while input is allowed and a shot is ready.
        if ((mouseEvent == "down" || mouseEvent == "drag") && InputController.canInput &&
            GamePlay.isFire == true)
        {
            // Aiming is blocked while the board runs any iTween other than the one named with
            // "addrow".
            if ((GamePlay.instance.Board.GetComponent<iTween>() &&
                 GamePlay.instance.Board.GetComponent<iTween>()._name.Contains("addrow")) ||
                !GamePlay.instance.Board.GetComponent<iTween>())
            {
                if (fingerID == -1 || fingerID == touchID)
                {
                    // Only while the gameplay screen is on top of the screen stack and the game is
                    // not paused.
                    if (GameController.instance.PeekScreen().name == "GamePlayParent" && Pause.isPauseScreenOpen == false)
                    {
                        belowLimit = true;
                        fingerID = touchID;

                        // Run first so materialCount matches the current ball before any visuals
                        // use it.
                        FindBallColor();
                        // Screen to world, with z cleared so the 2D raycast and the y limits work
                        // on the play plane.
                        current_touch = Camera.main.ScreenToWorldPoint(mousepos);
                        current_touch.z = 0;

                        // A zero direction turns the raycast into a point query that returns the
                        // collider under the touch.
                        tempHit = Physics2D.Raycast(current_touch, Vector2.zero, 10);
                        if (tempHit.collider != null)
                        {
                            // Touching "swap" while no line is shown is left to that control.
                            // Returning here also skips the drag handling below for this call.
                            if (tempHit.collider.name == "swap" && !clickForTrajectory)
                            {
                                return;
                            }

                            // Touching the ball itself always starts a trace. Other spots must lie
                            // within world y -4 to 5, and "swap2" never starts one.
                            if (tempHit.collider.name == "Ball1")
                            {
                                draw = true;
                                coroutine = GenereteWayPoints(fingerID, touchID, mousepos);
                                StartCoroutine(coroutine);
                            }
                            else if (tempHit.collider.name != "swap2" &&
                                     current_touch.y <= 5 && current_touch.y >= -4)
                            {
                                draw = true;
                                coroutine = GenereteWayPoints(fingerID, touchID, mousepos);
                                StartCoroutine(coroutine);
                            }
                        }
                        else if (current_touch.y <= 5 && current_touch.y >= -4)
                        {
                            draw = true;
                            coroutine = GenereteWayPoints(fingerID, touchID, mousepos);
                            StartCoroutine(coroutine);
                        }
                    }
                }
            }
        }

        // A release by the owning finger frees ownership, hides the visuals and stops the tracing
        // chain.
        if (mouseEvent == "up" && fingerID == touchID)
        {
            fingerID = -1;
            trajectoryStarted = false;
            isDirectionDefined = false;
            ResetParticleStartPoints();
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            draw = false;
        }
        else if (mouseEvent == "up" && touchID == 0)
        {
            fingerID = -1;
            trajectoryStarted = false;
            isDirectionDefined = false;
            ResetParticleStartPoints();
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            draw = false;
        }

        // The owner's drag stores the screen position for the coroutine. It fixes currentTouch the
        // first time the touch leaves the dead band between y -2.2 and -1.5.
        if (mouseEvent == "drag" && fingerID == touchID)
        {
            current_touch = Camera.main.ScreenToWorldPoint(mousepos);
            current_touch.z = 0;
            previousMousePos = mousepos;
            if (!isDirectionDefined)
            {
                if (current_touch.y >= -1.5f)
                {
                    isDirectionDefined = true;
                    currentTouch = "up";
                }
                else if (current_touch.y <= -2.2f)
                {
                    isDirectionDefined = true;
                    currentTouch = "down";
                }
            }
        }

        // Hide if the first hit lies at y -1.2 or below. Otherwise show only while the touch is on
        // the currentTouch side of y -1.85. Example: with "up", y -1.0 shows the line and y -2.0
        // hides it.
        if (mouseEvent == "drag" && draw == true && fingerID == touchID)
        {
            current_touch = Camera.main.ScreenToWorldPoint(mousepos);
            current_touch.z = 0;

            if (waypoints[1].y <= -1.2f)
            {
                ResetParticleStartPoints();

                belowLimit = true;
            }
            else
            {
                draw = true;

                if ((currentTouch == "down" && current_touch.y > -1.85f) ||
                    (currentTouch == "up" && current_touch.y < -1.85f))
                {
                    ResetParticleStartPoints();
                    belowLimit = true;
                }
                else if ((currentTouch == "down" && current_touch.y < -1.85f) ||
                         (currentTouch == "up" && current_touch.y > -1.85f))
                {
                    belowLimit = false;
                    if (!clickForTrajectory)
                    {
                        // The first show is delayed by 0.05 s through Invoke, which finds the
                        // method by its name string. Once shown, updates are applied at once.
                        Invoke("SetParticleStartPoints", 0.05f);
                    }
                    else
                    {
                        SetParticleStartPoints();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs one full trace at once, then, while a finger is held, waits for the end of the frame
    /// and starts a fresh copy of itself.
    /// </summary>
    IEnumerator GenereteWayPoints(int fingerID, int touchID, Vector3 mousepos)
    {
        if (draw)
        {
            // Uses the latest drag position if one has been recorded, so restarted runs follow the
            // finger.
            if (previousMousePos != Vector3.zero && mousepos != previousMousePos)
            {
                mousepos = previousMousePos;
            }

            // Only the counts reset. Slot 0 keeps the shooter position from Start, so each trace
            // overwrites slots from 1 up.
            loopCount = 1;
            leafLoopCount = 1;
            loopActive = true;
            leafloopActive = true;
            isLeaf = false;
            direction = Camera.main.ScreenToWorldPoint(mousepos);

            // A touch below y -1.85 acts like a slingshot. With the +1.8 below, the direction
            // becomes (0,-1.8) minus the touch, for example touch (1,-3) gives (-1,1.2). A touch
            // above gives touch minus (0,-1.8), for example (1,2) gives (1,3.8).
            if (direction.y <= -1.85f)
            {
                direction.x = -(direction.x);
                direction.y = -(direction.y) - 3.6f;
            }

            direction.y += 1.8f;
            direction.z = 0;

            lastWayPoint = transform.localPosition;
            lastWayPoint.z = 0;

            // Each pass casts one segment. The loop stops on a Ball-layer hit, "bottom_dead_line",
            // "Board", no hit at all, or once the count cap is passed.
            while (loopActive)
            {
                // Both casts follow the same segment with different inverted layer masks. The
                // second one is used for the leaf path.
                hit = CheckForHitCollider1(lastWayPoint, direction, 1000);
                RaycastHit2D leafCollider = CheckForHitCollider2(lastWayPoint, direction, 1000);

                if (hit)
                {
                    // Static hit data is only updated under the same input, tween and screen
                    // checks as StartTrajectory, so otherwise it keeps older values.
                    if (InputController.canInput && GamePlay.isFire == true)
                    {
                        if ((GamePlay.instance.Board.GetComponent<iTween>() &&
                             GamePlay.instance.Board.GetComponent<iTween>()._name.Contains("addrow")) ||
                            !GamePlay.instance.Board.GetComponent<iTween>())
                        {
                            if (GameController.instance.PeekScreen().name == "GamePlayParent")
                            {
                                lastTrajectBall = hit.collider.gameObject;
                                // Stored in Board space so the normal stays meaningful when the
                                // board moves or rotates.
                                lastTrajectNormal = GamePlay.instance.Board.transform.InverseTransformDirection(hit.normal);
                                lastpointbomb = hit.point;
                            }
                        }
                    }

                    // On the first segment, the cannon is turned to face the hit. Atan2 of cannon
                    // minus hit, plus 90, gives 0 for a hit straight above, since atan2(-d, 0) is
                    // -90.
                    if (loopCount == 1)
                    {
                        float angleRotation = (Mathf.Atan2(cannon_bg.transform.position.y - hit.point.y,
                                                   cannon_bg.transform.position.x - hit.point.x) * Mathf.Rad2Deg);

                        if (hit.point.y >= -1f && belowLimit == false)
                        {
                            cannon_bg.transform.rotation =
                                Quaternion.Euler(new Vector3(0f, 0f, angleRotation + 90));


                            // The fire effect on the ball, if present, copies the cannon's
                            // rotation.
                            if (walls.transform.Find("Ball1/ball_shine/fire1(Clone)"))
                            {
                                walls.transform.Find("Ball1/ball_shine/fire1(Clone)").rotation =
                                    cannon_bg.transform.rotation;
                            }
                        }
                    }
                    else
                    {
                        lastTrajectBall = hit.collider.gameObject;
                    }

                    // Terminal hits end the path. The final point is stored and the rest of the
                    // array is padded with it.
                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ball") ||
                        hit.collider.gameObject.name == "bottom_dead_line" ||
                        hit.collider.gameObject.name == "Board")
                    {
                        tempPos = new Vector3(hit.point.x, hit.point.y, 0);
                        waypoints[loopCount] = hit.point;
                        loopCount += 1;
                        loopActive = false;


                        // The padding lets SetParticleStartPoints detect the end because
                        // waypoints[i] then equals waypoints[i+1].
                        for (int i = loopCount; i < waypoints.Length; i++)
                        {
                            waypoints[i] = waypoints[loopCount - 1];
                        }
                    }
                    else
                    {
                        // A bounce: the hit becomes the next origin and the direction is reflected
                        // about the normal. For example, (1,1) against normal (-1,0) becomes
                        // (-1,1).
                        waypoints[loopCount] = hit.point;
                        loopCount += 1;
                        tempPos = new Vector3(hit.point.x, hit.point.y, 0);
                        lastWayPoint = tempPos;
                        lastWayPoint.z = 0;
                        tempReflectPoint = Vector3.Reflect(direction, hit.normal);
                        // A spring block's "SpringObject" collider sends the ray straight up or
                        // down, depending on whether the hit lies above the block's centre.
                        if (hit.collider.name.Equals("SpringObject") && hit.collider.transform.parent.name.Equals(
                            "block-225(Clone)"))
                        {
                            if (hit.collider.transform.parent.position.y < hit.point.y)
                            {
                                direction = new Vector3(0, 1, 0);
                            }
                            else
                            {
                                direction = new Vector3(0, -1, 0);
                            }
                        }
                        else
                        {
                            direction = new Vector3(tempReflectPoint.x, tempReflectPoint.y, 0);
                        }
                    }

                    //leaf Triggers
                    if (leafloopActive)
                    {
                        // While the leaf path is open, a Leaf-layer hit on this segment ends it
                        // there and marks isLeaf. Otherwise it copies the main hit point.
                        if (leafCollider.collider != null && leafCollider.collider.gameObject.layer == LayerMask.NameToLayer("Leaf"))
                        {
                            isLeaf = true;
                            leafwaypoints[leafLoopCount] = leafCollider.point;
                            leafLoopCount += 1;
                            leafloopActive = false;
                            for (int i = leafLoopCount; i < leafwaypoints.Length; i++)
                            {
                                leafwaypoints[i] = leafwaypoints[leafLoopCount - 1];
                            }
                        }
                        else
                        {
                            leafwaypoints[leafLoopCount] = hit.point;
                            leafLoopCount += 1;
                        }
                    }
                }
                else
                {
                    // With no hit, hit.point is the default zero vector, so that is what gets
                    // stored as the final point.
                    tempPos = new Vector3(hit.point.x, hit.point.y, 0);
                    lastTrajectBall = transform.parent.Find("Board").gameObject;

                    waypoints[loopCount] = hit.point;
                    loopCount += 1;
                    loopActive = false;

                    for (int i = loopCount; i < waypoints.Length; i++)
                    {
                        waypoints[i] = waypoints[loopCount - 1];
                    }
                }

                // Caps bounces even when walls keep reflecting the ray.
                if (loopCount > pointCount)
                {
                    loopActive = false;
                }
            }

            // This fingerID is the parameter captured at start, not the field. The chain ends when
            // a release stops the handle or clears draw, so the next run does nothing.
            if (fingerID != -1 && fingerID == touchID)
            {
                yield return new WaitForEndOfFrame();

                if (coroutine != null)
                    StopCoroutine(coroutine);
                coroutine = GenereteWayPoints(fingerID, touchID, mousepos);
                StartCoroutine(coroutine);
            }
        }
    }


    /// <summary>
    /// Angle in degrees from point1 to point2, from -180 to 180. For example, (0,0) to (1,1) gives
    /// 45.
    /// </summary>
    float GetAngleOfRotation(Vector2 point1, Vector2 point2)
    {
        float angleRotation = (Mathf.Atan2(point2.y - point1.y,
                                   point2.x - point1.x) * Mathf.Rad2Deg);
        return angleRotation;
    }

    /// <summary>
    /// The constant is a layer bitmask. Inverting it makes the ray hit every layer not in the mask.
    /// The first segment records springObject. Later segments move the origin 0.01 units toward the
    /// world origin. Returns true for any hit other than "Board".
    /// </summary>
    bool CheckForHitCollider(Vector2 lastLaserPosition, Vector2 laserDirection, int laserDistance)
    {
        var HitThings = 18292737;


        HitThings = ~HitThings;
        if (loopCount == 1)
        {
            hit = Physics2D.Raycast(lastLaserPosition, laserDirection, laserDistance, HitThings);

            springObject = hit.transform.gameObject;
        }
        else
        {
            hit = Physics2D.Raycast(lastLaserPosition - (lastLaserPosition.normalized * 0.01f), laserDirection,
                laserDistance, HitThings);
        }


        if (hit.collider != null && hit.collider.name != "Board")
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the nearest hit unless it sits within 0.001 of the origin. That happens for the wall
    /// a bounce starts on, so the second hit is used instead. Returns a default hit, whose collider
    /// is null, when nothing qualifies.
    /// </summary>
    RaycastHit2D CheckForHitCollider1(Vector2 lastLaserPosition, Vector2 laserDirection, int laserDistance)
    {
        var HitThings = 18292737;
        HitThings = ~HitThings;
        int count = Physics2D.RaycastNonAlloc(lastLaserPosition, laserDirection, hitCollider, laserDistance, HitThings);
        if (hitCollider != null && count > 0)
        {
            if (Vector2.Distance(lastLaserPosition, hitCollider[0].point) > 0.001f)
            {
                return hitCollider[0];
            }
            else if (count > 1)
            {
                return hitCollider[1];
            }
        }

        return new RaycastHit2D();
    }

    /// <summary>
    /// Same filtering as CheckForHitCollider1, with a different inverted mask for the leaf path.
    /// </summary>
    RaycastHit2D CheckForHitCollider2(Vector2 lastLaserPosition, Vector2 laserDirection, int laserDistance)
    {
        var HitThings = 1515521;

        HitThings = ~HitThings;
        int count = Physics2D.RaycastNonAlloc(lastLaserPosition, laserDirection, hitCollider, laserDistance, HitThings);
        if (hitCollider != null && count > 0)
        {
            if (Vector2.Distance(lastLaserPosition, hitCollider[0].point) > 0.001f)
            {
                return hitCollider[0];
            }
            else if (count > 1)
            {
                return hitCollider[1];
            }
        }

        return new RaycastHit2D();
    }


    /// <summary>
    /// Reads waypoints, or leafwaypoints when isLeaf is set, and draws at most shooter to first hit
    /// to second hit. Both branches run the same steps. They act only while walls is active and a
    /// touch is in progress.
    /// </summary>
    void SetParticleStartPoints()
    {
        if (isLeaf == false)
        {
            if (walls.activeSelf == true && trajectoryStarted == true)
            {
                // Dims the UI once per show. clickForTrajectory then marks the line as shown until
                // ResetParticleStartPoints.
                if (clickForTrajectory == false)
                {
                    StartCoroutine(EnableDisableBanner(0));
                }

                clickForTrajectory = true;

                // Bounded by the filled slots and broken at i == 2, so only the first two segments
                // are drawn.
                for (int i = 0; i < loopCount - 1; i++)
                {
                    if (i < 2)
                    {
                        // Angle of the first segment. The -90 offset below turns the start
                        // particle to point along it.
                        float angleRotation = GetAngleOfRotation(waypoints[0], waypoints[1]);

                        if (i == 0)
                        {
                            trajectoryLine.transform.GetChild(2).position = waypoints[1];
                            trajectoryLine.transform.GetChild(3).position = waypoints[1];

                            linerenderer.SetVertexCount(2);
                            linerenderer.SetPosition(0, waypoints[0]);
                            linerenderer.SetPosition(1, waypoints[1]);
                            linerenderer.SetWidth(0.3f, 0.3f);

                            sideParticle.GetChild(materialCount + 6).transform.position = waypoints[1];
                            sideParticle.GetChild(materialCount + 6).transform.position = waypoints[1];
                            // On the first show: clears the power help, applies the colour
                            // material and switches on the line and the end marker.
                            if (linerenderer.gameObject.activeSelf == false)
                            {
                                GamePlay_UI.instance.DespawnPowerHelp();
                                SetParticleMaterial();
                                linerenderer.gameObject.SetActive(true);
                                sideParticle.GetChild(materialCount + 6).gameObject.SetActive(true);
                            }

                            startParticle.GetChild(materialCount).gameObject.SetActive(true);
                            startParticle.rotation =
                                Quaternion.Euler(new Vector3(0f, 0f, angleRotation - 90));
                        }
                        else
                        {
                            // Padding makes slots 1 and 2 equal when the trace ended at the first
                            // hit, so the second segment is skipped.
                            if (waypoints[i] != waypoints[i + 1])
                            {
                                // && binds tighter than ||, so this reads: Ball1 exists, or
                                // FirePower exists with a type other than 80.
                                if (walls.transform.Find("Ball1") != null ||
                                    walls.transform.Find("FirePower") != null &&
                                    walls.transform.Find("FirePower").gameObject.GetComponent<Block>().typeID !=
                                    80)
                                {
                                    sideParticle.GetChild(materialCount).gameObject.SetActive(true);
                                    sideParticle.GetChild(materialCount).position =
                                        new Vector3(waypoints[i].x, waypoints[i].y, 0.0f);
                                    // Exact float checks: the right wall at x 2.5 turns the bounce
                                    // particle to 90, the left wall to 270, and any point between
                                    // them to 180.
                                    if (waypoints[i].x == 2.5f)
                                    {
                                        sideParticle.GetChild(materialCount).rotation =
                                            Quaternion.Euler(new Vector3(0f, 0f, 90));
                                    }
                                    else if (waypoints[i].x == -2.5f)
                                    {
                                        sideParticle.GetChild(materialCount).rotation =
                                            Quaternion.Euler(new Vector3(0f, 0f, 270));
                                    }
                                    else if (waypoints[i].x < 2.5f && waypoints[i].x > -2.5f)
                                    {
                                        sideParticle.GetChild(materialCount).rotation =
                                            Quaternion.Euler(new Vector3(0f, 0f, 180));
                                    }

                                    // A second segment of 0.31 or less, about the 0.3 line width,
                                    // is dropped back to two vertices, and the marker returns to
                                    // the first hit.
                                    float dist = Vector2.Distance(waypoints[i], waypoints[i + 1]);

                                    sideParticle.GetChild(materialCount + 6).transform.position = waypoints[2];
                                    if (linerenderer.gameObject.activeSelf && dist > 0.31f)
                                    {
                                        linerenderer.SetVertexCount(3);
                                        linerenderer.SetPosition(2, waypoints[2]);
                                    }
                                    else if (dist <= 0.31f)
                                    {
                                        linerenderer.SetVertexCount(2);
                                        sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                                        sideParticle.GetChild(materialCount + 6)
                                            .transform.position = waypoints[1];
                                    }

                                    // FirePower type 80 always shows only the first segment, even
                                    // when Ball1 let the check above pass.
                                    if (walls.transform.Find("FirePower") != null &&
                                        walls.transform.Find("FirePower").gameObject.GetComponent<Block>()
                                            .typeID == 80)
                                    {
                                        linerenderer.SetVertexCount(2);
                                        sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                                        sideParticle.GetChild(materialCount + 6)
                                            .transform.position = waypoints[1];
                                    }
                                }
                                else
                                {
                                    sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                                    linerenderer.SetVertexCount(2);
                                    sideParticle.GetChild(materialCount + 6).transform.position = waypoints[1];
                                }
                            }
                            else
                            {
                                sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                                linerenderer.SetVertexCount(2);
                                sideParticle.GetChild(materialCount + 6).transform.position = waypoints[1];
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // If the first segment did not start on a spring, and the first hit lies inside x
                // (-2.5, 2.5) below y 4.2 after rounding to two places, the line is cut to one
                // segment. Example: (1.2, 3.0) is cut, while (2.5, 1.0) is kept.
                if (springObject != null)
                {
                    if (springObject.name != "SpringObject")
                    {
                        if (Math.Round(waypoints[1].x, 2) > -2.5 && Math.Round(waypoints[1].x, 2) < 2.5 &&
                            Math.Round(waypoints[1].y, 2) < 4.2f)
                        {
                            sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                            linerenderer.SetVertexCount(2);
                            sideParticle.GetChild(materialCount + 6).transform.position = waypoints[1];
                        }
                    }
                }

                // Also covers traces that stopped at the first hit, where padding makes this
                // distance 0.
                float distance = Vector2.Distance(waypoints[1], waypoints[2]);
                if (distance <= 0.31f)
                {
                    linerenderer.SetVertexCount(2);
                    sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                    sideParticle.GetChild(materialCount + 6).transform.position = waypoints[1];
                }
            }
        }
        else
        {
            // Leaf path: the same steps as above, applied to leafwaypoints.
            if (walls.activeSelf == true && trajectoryStarted == true)
            {
                if (clickForTrajectory == false)
                {
                    StartCoroutine(EnableDisableBanner(0));
                }

                clickForTrajectory = true;

                for (int i = 0; i < leafLoopCount - 1; i++)
                {
                    if (i < 2)
                    {
                        float angleRotation = GetAngleOfRotation(leafwaypoints[0], leafwaypoints[1]);

                        if (i == 0)
                        {
                            trajectoryLine.transform.GetChild(2).position = leafwaypoints[1];
                            trajectoryLine.transform.GetChild(3).position = leafwaypoints[1];

                            linerenderer.SetVertexCount(2);
                            linerenderer.SetPosition(0, leafwaypoints[0]);
                            linerenderer.SetPosition(1, leafwaypoints[1]);
                            linerenderer.SetWidth(0.3f, 0.3f);

                            sideParticle.GetChild(materialCount + 6).transform.position = leafwaypoints[1];
                            sideParticle.GetChild(materialCount + 6).transform.position = leafwaypoints[1];
                            if (linerenderer.gameObject.activeSelf == false)
                            {
                                GamePlay_UI.instance.DespawnPowerHelp();
                                SetParticleMaterial();
                                linerenderer.gameObject.SetActive(true);
                                sideParticle.GetChild(materialCount + 6).gameObject.SetActive(true);
                            }

                            startParticle.GetChild(materialCount).gameObject.SetActive(true);
                            startParticle.rotation =
                                Quaternion.Euler(new Vector3(0f, 0f, angleRotation - 90));
                        }
                        else
                        {
                            if (leafwaypoints[i] != leafwaypoints[i + 1])
                            {
                                if (walls.transform.Find("Ball1") != null ||
                                    walls.transform.Find("FirePower") != null &&
                                    walls.transform.Find("FirePower").gameObject.GetComponent<Block>().typeID !=
                                    80)
                                {
                                    sideParticle.GetChild(materialCount).gameObject.SetActive(true);
                                    sideParticle.GetChild(materialCount).position =
                                        new Vector3(leafwaypoints[i].x, leafwaypoints[i].y, 0.0f);
                                    if (leafwaypoints[i].x == 2.5f)
                                    {
                                        sideParticle.GetChild(materialCount).rotation =
                                            Quaternion.Euler(new Vector3(0f, 0f, 90));
                                    }
                                    else if (leafwaypoints[i].x == -2.5f)
                                    {
                                        sideParticle.GetChild(materialCount).rotation =
                                            Quaternion.Euler(new Vector3(0f, 0f, 270));
                                    }
                                    else if (leafwaypoints[i].x < 2.5f && leafwaypoints[i].x > -2.5f)
                                    {
                                        sideParticle.GetChild(materialCount).rotation =
                                            Quaternion.Euler(new Vector3(0f, 0f, 180));
                                    }

                                    float dist = Vector2.Distance(leafwaypoints[i], leafwaypoints[i + 1]);

                                    sideParticle.GetChild(materialCount + 6).transform.position = leafwaypoints[2];
                                    if (linerenderer.gameObject.activeSelf && dist > 0.31f)
                                    {
                                        linerenderer.SetVertexCount(3);
                                        linerenderer.SetPosition(2, leafwaypoints[2]);
                                    }
                                    else if (dist <= 0.31f)
                                    {
                                        linerenderer.SetVertexCount(2);
                                        sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                                        sideParticle.GetChild(materialCount + 6)
                                            .transform.position = leafwaypoints[1];
                                    }

                                    if (walls.transform.Find("FirePower") != null &&
                                        walls.transform.Find("FirePower").gameObject.GetComponent<Block>()
                                            .typeID == 80)
                                    {
                                        linerenderer.SetVertexCount(2);
                                        sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                                        sideParticle.GetChild(materialCount + 6)
                                            .transform.position = leafwaypoints[1];
                                    }
                                }
                                else
                                {
                                    sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                                    linerenderer.SetVertexCount(2);
                                    sideParticle.GetChild(materialCount + 6).transform.position = leafwaypoints[1];
                                }
                            }
                            else
                            {
                                sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                                linerenderer.SetVertexCount(2);
                                sideParticle.GetChild(materialCount + 6).transform.position = leafwaypoints[1];
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                if (springObject != null)
                {
                    if (springObject.name != "SpringObject")
                    {
                        if (Math.Round(leafwaypoints[1].x, 2) > -2.5 && Math.Round(leafwaypoints[1].x, 2) < 2.5 &&
                            Math.Round(leafwaypoints[1].y, 2) < 4.2f)
                        {
                            sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                            linerenderer.SetVertexCount(2);
                            sideParticle.GetChild(materialCount + 6).transform.position = leafwaypoints[1];
                        }
                    }
                }

                float distance = Vector2.Distance(leafwaypoints[1], leafwaypoints[2]);
                if (distance <= 0.31f)
                {
                    linerenderer.SetVertexCount(2);
                    sideParticle.GetChild(materialCount).gameObject.SetActive(false);
                    sideParticle.GetChild(materialCount + 6).transform.position = leafwaypoints[1];
                }
            }
        }
    }

    /// <summary>
    /// Hides all six colour particles on both roots, the current marker and the line. It restores
    /// the UI once if the line was shown. It does nothing while walls is inactive.
    /// </summary>
    public void ResetParticleStartPoints()
    {
        if (walls.activeSelf == true)
        {
            if (clickForTrajectory == true)
            {
                StartCoroutine(EnableDisableBanner(1));
            }

            clickForTrajectory = false;

            for (int i = 0; i < 6; i++)
            {
                sideParticle.GetChild(i).gameObject.SetActive(false);
                startParticle.GetChild(i).gameObject.SetActive(false);
            }

            sideParticle.GetChild(materialCount + 6).gameObject.SetActive(false);
            linerenderer.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Must run after FindBallColor so the index matches the current ball.
    /// </summary>
    void SetParticleMaterial()
    {
        linerenderer.material = lineMaterial[materialCount];
    }

    /// <summary>
    /// Tag 0 dims the UI for aiming, and any other tag restores it. Both read through the static
    /// instance.
    /// </summary>
    IEnumerator EnableDisableBanner(int tag)
    {
        if (tag == 0)
        {
            // The arrow appears only when FirePower is present with a type other than 80.
            if (instance.walls.transform.Find("FirePower") != null &&
                instance.walls.transform.Find("FirePower").GetComponent<Block>().typeID != 80)
            {
                instance.cannon_bg.transform.Find("gameplay_arrow").gameObject.SetActive(true);
            }

            GirlAnimationGameplayNew.instance.OnThrowPoseBubbleAnimation();
            // Fades the top banner to 0.2 and the visible score images to 0.4 over half a second.
            GamePlay_UI.instance.transform.Find("topBanner")
                .GetComponent<Image>()
                .DOFade(0.2f, 0.5f);
            foreach (Transform t in GamePlay_UI.instance.ScoreProgress.transform)
            {
                if (t.gameObject.activeSelf && t.GetComponent<Image>() != null)
                {
                    t.GetComponent<Image>().DOFade(0.4f, 0.5f);
                }
            }

            // GameObject.Find returns only active objects. The idle ball, if found, goes back to
            // its particle pool.
            GameObject ball = GameObject.Find("idle_animation_move");
            if ((ball != null) && (ball.activeSelf))
            {
                ParticleSpawner.ParticlePool.Despawn(ball.transform, 0);
            }
        }
        else
        {
            instance.cannon_bg.transform.Find("gameplay_arrow").gameObject.SetActive(false);

            GirlAnimationGameplayNew.instance.IdleAnim();
            yield return new WaitForSeconds(0.1f);
            // The restore waits until a shot is ready again, so the UI stays dimmed during a shot
            // in flight.
            yield return new WaitUntil(() => GamePlay.isFire);
            GamePlay_UI.instance.transform.Find("topBanner")
                .GetComponent<Image>()
                .DOFade(1f, 0.5f);
            foreach (Transform t in GamePlay_UI.instance.ScoreProgress.transform)
            {
                if (t.gameObject.activeSelf && t.GetComponent<Image>() != null)
                {
                    t.GetComponent<Image>().DOFade(1f, 0.5f);
                }
            }
        }

        yield return new WaitForSeconds(0);
    }
}
