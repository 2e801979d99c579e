/*
 * Runs a spider block on the bubble grid in LevelInfo.instance._BubbleList. When another block
 * hits it, it turns its own cell into type 36 and spawns hit and web effects. Then, one neighbour
 * cell at a time with 0.1-second pauses, it fills empty nearby cells with weighted random bubbles
 * and puts a web image on low-typed ball bubbles already there. The trigger and collision handlers
 * run the older fill sequences (the *Old coroutines). callMovable first waits until the incoming
 * object is close, then runs the newer ones, which convert the block themselves.
 * destroyCurrentSpider instead clears cells in a type-specific pattern and drops a physics clone
 * of the block. Grid position and type always come from the Block on this object's parent; the
 * code treats this object as that block's 'obj' child, with a 'spider' child of its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps no grid state of its own; everything it reads or changes is shared through
/// LevelInfo.instance and GamePlay.instance, so other code sees each change to a cell's manager at
/// once.
/// </summary>
public class MovableBlock2 : MonoBehaviour {

    public Sprite web;

    /// <summary>
    /// Removes this spider block and some of its neighbours from the grid, and sends a stripped
    /// clone of the block falling. Which cells go depends on the parent's typeID; a type with no
    /// case clears only the block's own cell. Every pattern looks left, right or at lower row
    /// indices, never at higher rows.
    /// </summary>
    public void destroyCurrentSpider()
    {
        // All three values come from the Block on the parent, so this component only works while
        // it sits on a child of a block.
        int rowId = transform.parent.GetComponent<Block>().rowID;
        int colID = transform.parent.GetComponent<Block>().columnID;
        int typeId = transform.parent.GetComponent<Block>().typeID;

        // Points the manager at the parent so that the Instantiate below copies the live block;
        // the same entry is destroyed and nulled at the end by removeMovableBubble(rowId, colID).
        LevelInfo.instance._BubbleList[rowId][colID]._Bubble = transform.parent.gameObject;
        switch (typeId)
        {
            // Two cells on each side in the same row; e.g. column 5 clears columns 3, 4, 6 and 7.
            case 99:
                removeMovableBubble(rowId, colID - 1);
                removeMovableBubble(rowId, colID - 2);
                removeMovableBubble(rowId, colID + 1);
                removeMovableBubble(rowId, colID + 2);
                break;

            // The two cells straight up, plus the upper diagonal, which is one column left on even
            // rows and one right on odd rows; e.g. row 4 column 3 clears (2,3), (3,3) and (3,2),
            // while row 5 column 3 clears (3,3), (4,3) and (4,4).
            case 98:
                if (rowId % 2 == 0)
                {
                    removeMovableBubble(rowId - 2, colID);
                    removeMovableBubble(rowId - 1, colID);
                    removeMovableBubble(rowId - 1, colID - 1);
                }
                else
                {
                    removeMovableBubble(rowId - 2, colID);
                    removeMovableBubble(rowId - 1, colID);
                    removeMovableBubble(rowId - 1, colID + 1);

                }
                break;

            // One cell on each side in the same row.
            case 97:
                removeMovableBubble(rowId, colID - 1);
                removeMovableBubble(rowId, colID + 1);
                break;

            // Only the row above: the same column and the parity-dependent diagonal.
            case 96:
                if (rowId % 2 == 0)
                {
                    removeMovableBubble(rowId - 1, colID);
                    removeMovableBubble(rowId - 1, colID-1);
                }
                else
                {
                    removeMovableBubble(rowId - 1, colID);
                    removeMovableBubble(rowId - 1, colID+1);
                }
                break;

            // Three cells on each side in the same row.
            case 95:
                removeMovableBubble(rowId, colID - 1);
                removeMovableBubble(rowId, colID - 2);
                removeMovableBubble(rowId, colID - 3);
                removeMovableBubble(rowId, colID + 1);
                removeMovableBubble(rowId, colID + 2);
                removeMovableBubble(rowId, colID + 3);
                break;

            // The type-98 cells plus row-3 at the same column and the same diagonal; e.g. row 6
            // column 2 clears (4,2), (5,2), (5,1), (3,2) and (3,1).
            case 94:
                if (rowId % 2 == 0)
                {
                    removeMovableBubble(rowId - 2, colID);
                    removeMovableBubble(rowId - 1, colID);
                    removeMovableBubble(rowId - 1, colID - 1);
                    removeMovableBubble(rowId - 3, colID);
                    removeMovableBubble(rowId - 3, colID - 1);
                }
                else
                {
                    removeMovableBubble(rowId - 2, colID);
                    removeMovableBubble(rowId - 1, colID);
                    removeMovableBubble(rowId - 1, colID + 1);
                    removeMovableBubble(rowId - 3, colID);
                    removeMovableBubble(rowId - 3, colID + 1);
                }
                break;
        }

        // This must run before the final removeMovableBubble, which destroys and nulls this same
        // _Bubble. The clone becomes a type-36 body parented to the board at the original world
        // position.
        GameObject newBlock = Instantiate(LevelInfo.instance._BubbleList[rowId][colID]._Bubble, GamePlay.instance.Board.transform);
        newBlock.transform.position = LevelInfo.instance._BubbleList[rowId][colID]._Bubble.transform.position;
        newBlock.transform.name = "block-36(Clone)";
        newBlock.GetComponent<CircleCollider2D>().enabled = true;
        newBlock.GetComponent<Block>().typeID = 36;
        // Instantiate copies the source's components, so a Rigidbody2D is added only when the
        // block had none.
        if(!newBlock.GetComponent<Rigidbody2D>())
        {
            newBlock.AddComponent<Rigidbody2D>();
        }
        // On the FallingBall layer the clone gets reduced gravity, a small random starting
        // velocity and one random push of up to 200 sideways and 100 to 300 upward, so each clone
        // falls along a different path.
        newBlock.layer = LayerMask.NameToLayer("FallingBall");
        newBlock.GetComponent<Rigidbody2D>().gravityScale = 0.75f;
        newBlock.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-0.3f, 0.3f), Random.Range(0.0f, 0.1f));
        newBlock.GetComponent<Rigidbody2D>().AddForce(new Vector2( Random.Range(-200, 200), Random.Range(100, 300)),ForceMode2D.Force);
        newBlock.transform.Find("obj/spider").GetComponent<SpiderAnimationGameplay>().OnSpiderFallAnimation();

        // Two web-bolt effects mark the clone's startPoint and endPoint children; those children
        // and the bolt child are then destroyed.
        Transform spider_bolt1 = ParticleSpawner.ParticlePool.Spawn("spider web_bolt");
        spider_bolt1.transform.position = newBlock.transform.Find("startPoint").position;

        Transform spider_bolt2 = ParticleSpawner.ParticlePool.Spawn("spider web_bolt");
        spider_bolt2.transform.position = newBlock.transform.Find("endPoint").position;

        Destroy(newBlock.transform.Find("startPoint").gameObject);
        Destroy(newBlock.transform.Find("endPoint").gameObject);
        Destroy(newBlock.transform.Find("bolt").gameObject);
        
        // Strips every component from the clone's 'obj' except its Transform, which Unity cannot
        // remove anyway, and the copied MovableBlock2.
        Transform t = newBlock.transform.Find("obj");
        foreach (var com in t.GetComponents<Component>())
        {
            if ((com is Transform) == false && (com is MovableBlock2) ==false)
            {
                Destroy(com);
            }
        }

        // The tween runs on the clone's 'obj', so it slides to the clone's origin over 0.5 s while
        // the clone drops.
        iTween.MoveTo(t.gameObject, iTween.Hash("x", 0, "y", 0,
                                                                  "islocal", true, "time", 0.5f));
        // Clears the original cell's type and destroys the original parent, and this component
        // with it, since it sits on a child of that parent.
        removeMovableBubble(rowId, colID);
    }

    private void removeMovableBubble(int i, int j)
    {
        // Only a null manager is skipped; a manager with a null _Bubble still has its type set to
        // 0 and gets a Destroy call.
        if (LevelInfo.instance._BubbleList[i][j] != null)
        {
            LevelInfo.instance._BubbleList[i][j]._BubbleType = 0;
            Destroy(LevelInfo.instance._BubbleList[i][j]._Bubble);
            LevelInfo.instance._BubbleList[i][j]._Bubble = null;
        }        
    }

    /// <summary>
    /// Because it returns IEnumerator, Unity runs this trigger message as a coroutine. Hits from
    /// objects whose names contain any of the three strings are ignored. Any other hit converts the
    /// block and runs the older fill sequence, and cleanup waits until that sequence has finished.
    /// </summary>
    IEnumerator OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.name.Contains("bottom_dead_line") == false &&
            coll.gameObject.name.Contains("bomb_tracker") == false && 
            coll.gameObject.name.Contains("top") == false)
        {
            // Types 94, 96 and 98 get the vertical hit animation and all others the horizontal
            // one. These three are the types whose destroy patterns reach into the rows above
            // rather than along the row.
            if (transform.parent.GetComponent<Block>().typeID == 94 ||
                transform.parent.GetComponent<Block>().typeID == 96 ||
                transform.parent.GetComponent<Block>().typeID == 98)
            {
                transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitVerticleAnimation();
            }
            else
            {
                transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitHorizontalAnimation();
            }

            // The name is saved before it is overwritten with block-36(Clone) below; the dispatch
            // after the wait reads this saved copy, so reading transform.parent.name there would
            // match none of the four cases.
            string blockName = transform.parent.name;
            // Looks the cell up from the parent's row and column and re-points it at the parent.
            // That object then becomes type 36 in both the grid manager and its Block, with its
            // collider enabled.
            BubbleManager current_block = LevelInfo.instance._BubbleList[transform.parent.GetComponent<Block>().rowID][transform.parent.GetComponent<Block>().columnID];
            current_block._Bubble = transform.parent.gameObject;

            current_block._BubbleType = 36;
            current_block._Bubble.GetComponent<Block>().typeID = 36;
            current_block._Bubble.name = "block-36(Clone)";
            current_block._Bubble.GetComponent<CircleCollider2D>().enabled = true;

            Transform ball_blast_particle = null;
            // Picks the blast effect from the hitting object's Block typeID. Types 1 and 3 share
            // the blue effect, 77 chooses by whether its sprite name contains onfire2, and
            // unlisted types fall back to blue. The hitting object needs a Block component for
            // this lookup.
            switch (coll.gameObject.GetComponent<Block>().typeID)
            {
                case 1:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                    break;
                case 2:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_green");
                    break;
                case 3:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                    break;
                case 4:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_red");
                    break;
                case 5:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_purple");
                    break;
                case 6:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_yellow");
                    break;
                case 76:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("rainbow_hit");
                    break;
                case 77:
                    if(coll.gameObject.GetComponent<SpriteRenderer>().sprite.name.Contains("onfire2"))
                    {
                        ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("cake_mold_blast_onfire");
                    }
                    else
                    {
                        ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("purchsed_bomb_blast");
                    }
                        break;
                case 78:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("blast_chimney_updated");
                    break;
                default:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                    break;
            }
            
            // The effect is placed where the hitting object was, and then that object is
            // destroyed.
            ball_blast_particle.transform.position = coll.transform.position;

            Destroy(coll.gameObject);
            // Removes this object's Animator, then tweens the object back to its local origin over
            // 0.5 s; the 0.5-second wait below matches the tween time.
            Destroy(GetComponent<Animator>());
            
            iTween.MoveTo(gameObject, iTween.Hash("x", 0, "y", 0,
                                                                      "islocal", true, "time", 0.5f));

            yield return new WaitForSeconds(0.5f);

            // After the wait, the spider is drawn at sorting order 1 and web bolts appear at
            // startPoint and endPoint. These Find calls need both children, which is why they come
            // before the Destroy calls further down.
            current_block._Bubble.transform.Find("obj/spider").GetComponent<MeshRenderer>().sortingOrder = 1;
            Transform spider_bolt1 = ParticleSpawner.ParticlePool.Spawn("spider web_bolt");
            spider_bolt1.transform.position = current_block._Bubble.transform.Find("startPoint").position;

            Transform spider_bolt2 = ParticleSpawner.ParticlePool.Spawn("spider web_bolt");
            spider_bolt2.transform.position = current_block._Bubble.transform.Find("endPoint").position;
            

            // Dispatches on the saved name, not on typeID, so type 97 and 96 blocks run no fill
            // sequence. Each sequence is awaited, so setLayer and the cleanup below start only
            // after every 0.1-second neighbour step is done.
            if (blockName.Contains("block-99(Clone)"))
            {
                yield return StartCoroutine(SetAdjecentBubbles99Old(current_block));
            }
            else if (blockName.Contains("block-98(Clone)"))
            {
                yield return StartCoroutine(SetAdjecentBubbles98Old(current_block));
            }
            else if (blockName.Contains("block-95(Clone)"))
            {
                yield return StartCoroutine(SetAdjecentBubbles95Old(current_block));
            }
            else if (blockName.Contains("block-94(Clone)"))
            {
                yield return StartCoroutine(SetAdjecentBubbles94Old(current_block));
            }

            // Promotes one NewBall-layer bubble to the Ball layer; see setLayer.
            setLayer();

            Destroy(current_block._Bubble.transform.Find("startPoint").gameObject);
            Destroy(current_block._Bubble.transform.Find("endPoint").gameObject);
            // The bolt child is only hidden, while startPoint and endPoint are destroyed.
            current_block._Bubble.transform.Find("bolt").gameObject.SetActive(false);

            // Same stripping as in destroyCurrentSpider, applied to this block's own 'obj', which
            // is then snapped to local zero. Keeping MovableBlock2 matters: destroying it would
            // stop this coroutine and any coroutines it started.
            Transform ball = current_block._Bubble.transform.Find("obj");
            foreach (var com in ball.GetComponents<Component>())
            {
                if ((com is Transform) == false && (com is MovableBlock2) == false)
                {
                    Destroy(com);
                }
            }
            ball.localPosition = Vector2.zero;
            // Returns control to GamePlay with the same "ball_" argument used on every hit path in
            // this class.
            GamePlay.instance.callAfterThrow("ball_");
        }
    }

    /// <summary>
    /// Collision counterpart of OnTriggerEnter2D, which ignores only bottom_dead_line. Unlike the
    /// trigger path, it starts the fill sequence without waiting for it and spawns the bolts after
    /// that sequence starts. It then waits a further 0.5 s and calls callCheckForBubbleGenerator
    /// before callAfterThrow.
    /// </summary>
    IEnumerator OnCollisionEnter2D(Collision2D coll)
    {

        if (coll.gameObject.name.Contains("bottom_dead_line") == false)
        {
            if (transform.parent.GetComponent<Block>().typeID == 94 ||
                transform.parent.GetComponent<Block>().typeID == 96 ||
                transform.parent.GetComponent<Block>().typeID == 98)
            {
                transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitVerticleAnimation();
            }
            else
            {
                transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitHorizontalAnimation();
            }

            // Saved before the rename below, for the same reason as in the trigger path.
            string blockName = transform.parent.name;
            BubbleManager current_block = LevelInfo.instance._BubbleList[transform.parent.GetComponent<Block>().rowID][transform.parent.GetComponent<Block>().columnID];
            current_block._Bubble = transform.parent.gameObject;

            current_block._BubbleType = 36;
            current_block._Bubble.GetComponent<Block>().typeID = 36;
            current_block._Bubble.name = "block-36(Clone)";
            current_block._Bubble.GetComponent<CircleCollider2D>().enabled = true;

            Transform ball_blast_particle = null;
            // Same effect table as in the trigger path.
            switch (coll.gameObject.GetComponent<Block>().typeID)
            {
                case 1:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                    break;
                case 2:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_green");
                    break;
                case 3:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                    break;
                case 4:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_red");
                    break;
                case 5:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_purple");
                    break;
                case 6:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_yellow");
                    break;
                case 76:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("rainbow_hit");
                    break;
                case 77:
                    if (coll.gameObject.GetComponent<SpriteRenderer>().sprite.name.Contains("onfire2"))
                    {
                        ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("cake_mold_blast_onfire");
                    }
                    else
                    {
                        ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("purchsed_bomb_blast");
                    }
                    break;
                case 78:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("blast_chimney_updated");
                    break;
                default:
                    ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                    break;
            }

            ball_blast_particle.transform.position = coll.transform.position;

            Destroy(coll.gameObject);
            Destroy(GetComponent<Animator>());

            iTween.MoveTo(gameObject, iTween.Hash("x", 0, "y", 0,
                                                                  "islocal", true, "time", 0.5f));
            
            yield return new WaitForSeconds(0.5f);

            current_block._Bubble.transform.Find("obj/spider").GetComponent<MeshRenderer>().sortingOrder = 1;
            // Not awaited: the neighbour steps keep running on this component while the code below
            // continues. The stripping further down keeps MovableBlock2 so those steps are not
            // stopped.
            if (blockName.Contains("block-99(Clone)"))
            {
                StartCoroutine(SetAdjecentBubbles99Old(current_block));
            }
            else if (blockName.Contains("block-98(Clone)"))
            {
                StartCoroutine(SetAdjecentBubbles98Old(current_block));
            }
            else if (blockName.Contains("block-95(Clone)"))
            {
                StartCoroutine(SetAdjecentBubbles95Old(current_block));
            }
            else if (blockName.Contains("block-94(Clone)"))
            {
                StartCoroutine(SetAdjecentBubbles94Old(current_block));
            }
            Transform spider_bolt1 = ParticleSpawner.ParticlePool.Spawn("spider web_bolt");
            spider_bolt1.transform.position = current_block._Bubble.transform.Find("startPoint").position;

            Transform spider_bolt2 = ParticleSpawner.ParticlePool.Spawn("spider web_bolt");
            spider_bolt2.transform.position = current_block._Bubble.transform.Find("endPoint").position;

            // startPoint and endPoint are destroyed right after their positions are read for the
            // bolts.
            Destroy(current_block._Bubble.transform.Find("startPoint").gameObject);
            Destroy(current_block._Bubble.transform.Find("endPoint").gameObject);
            // After this second 0.5-second wait, setLayer and the stripping run whether or not the
            // fill sequence has finished.
            yield return new WaitForSeconds(.5f);
            setLayer();

            current_block._Bubble.transform.Find("bolt").gameObject.SetActive(false);
            Transform ball = current_block._Bubble.transform.Find("obj");
            foreach (var com in ball.GetComponents<Component>())
            {
                if ((com is Transform) == false && (com is MovableBlock2) == false)
                {
                    Destroy(com);
                }
            }
            ball.localPosition = Vector2.zero;            
            GamePlay.instance.callCheckForBubbleGenerator();
            GamePlay.instance.callAfterThrow("ball_");
        }
    }

    /// <summary>
    /// Starts the newer fill sequence for a block whose parent name contains block-99, 98, 95 or
    /// 94; any other name starts nothing. coll is the approaching object, and the block itself is
    /// not changed until the coroutine sees coll come within range.
    /// </summary>
    public void callMovable(GameObject coll)
    {
        string blockName = transform.parent.name;
        BubbleManager current_block = LevelInfo.instance._BubbleList[transform.parent.GetComponent<Block>().rowID][transform.parent.GetComponent<Block>().columnID];
        if (blockName.Contains("block-99(Clone)"))
        {
            StartCoroutine(SetAdjecentBubbles99(current_block, coll));
        }
        else if (blockName.Contains("block-98(Clone)"))
        {
            StartCoroutine(SetAdjecentBubbles98(current_block, coll));
        }
        else if (blockName.Contains("block-95(Clone)"))
        {
            StartCoroutine(SetAdjecentBubbles95(current_block, coll));
        }
        else if (blockName.Contains("block-94(Clone)"))
        {
            StartCoroutine(SetAdjecentBubbles94(current_block, coll));
        }
    }

    /// <summary>
    /// Polls every 0.01 s until this block's 'obj' is within 0.45 world units of coll; the loop has
    /// no time limit. After that it does the type-36 conversion and cleanup, and only then fills
    /// the neighbours.
    /// </summary>
    IEnumerator SetAdjecentBubbles99(BubbleManager main_bubble , GameObject coll)
    {
        Transform ball = main_bubble._Bubble.transform.Find("obj");
        while (Vector2.Distance(ball.position, coll.transform.position) > .45f)
        {
            yield return new WaitForSeconds(.01f);
        }

        transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitHorizontalAnimation();

        // The same conversion as in the hit handlers, except that the block's own SpriteRenderer
        // is also switched on.
        main_bubble._BubbleType = 36;
        main_bubble._Bubble.GetComponent<Block>().typeID = 36;
        main_bubble._Bubble.name = "block-36(Clone)";
        main_bubble._Bubble.GetComponent<SpriteRenderer>().enabled = true;
        main_bubble._Bubble.GetComponent<CircleCollider2D>().enabled = true;

        // Here setLayer and the cleanup run before any neighbour is filled, the reverse of the
        // order in the trigger path.
        setLayer();
        Destroy(main_bubble._Bubble.transform.Find("startPoint").gameObject);
        Destroy(main_bubble._Bubble.transform.Find("endPoint").gameObject);
        main_bubble._Bubble.transform.Find("bolt").gameObject.SetActive(false);
        foreach (var com in ball.GetComponents<Component>())
        {
            if ((com is Transform) == false && (com is MovableBlock2) == false)
            {
                Destroy(com);
            }
        }

        Destroy(ball.GetComponent<Animator>());
        
        // Slides this object back to its local origin; callAfterThrow runs once the 0.5-second
        // tween is over and before the first neighbour step.
        iTween.MoveTo(gameObject, iTween.Hash("x", 0, "y", 0,
                                                                  "islocal", true, "time", 0.5f));

        yield return new WaitForSeconds(0.5f);
        GamePlay.instance.callAfterThrow("ball_");

        // Eight awaited SetBlock steps, each starting with a 0.1-second pause, so the neighbours
        // appear one by one over at least 0.8 s. E.g. row 2 column 5 visits (2,7), (2,3), (2,6),
        // (2,4), (1,5), (3,5), (1,4) and (3,4).
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 2));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 2));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
            
        if (main_bubble._RowID % 2 == 0)
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID - 1));
        }
        else
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID + 1));
        }

        // A zero-second wait only yields once more before the coroutine ends.
        yield return new WaitForSeconds(.0f);
    }

    /// <summary>
    /// Same flow as SetAdjecentBubbles99 but with the vertical hit animation; its neighbour set
    /// reaches two rows up and down instead of two columns sideways.
    /// </summary>
    IEnumerator SetAdjecentBubbles98(BubbleManager main_bubble, GameObject coll)
    {
        Transform ball = main_bubble._Bubble.transform.Find("obj");
        while (Vector2.Distance(ball.position, coll.transform.position) > .45f)
        {
            yield return new WaitForSeconds(.01f);
        }

        transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitVerticleAnimation();

        main_bubble._BubbleType = 36;
        main_bubble._Bubble.GetComponent<Block>().typeID = 36;
        main_bubble._Bubble.name = "block-36(Clone)";
        main_bubble._Bubble.GetComponent<SpriteRenderer>().enabled = true;
        main_bubble._Bubble.GetComponent<CircleCollider2D>().enabled = true;

        setLayer();
        Destroy(main_bubble._Bubble.transform.Find("startPoint").gameObject);
        Destroy(main_bubble._Bubble.transform.Find("endPoint").gameObject);
        main_bubble._Bubble.transform.Find("bolt").gameObject.SetActive(false);
        foreach (var com in ball.GetComponents<Component>())
        {
            if ((com is Transform) == false && (com is MovableBlock2) == false)
            {
                Destroy(com);
            }
        }

        Destroy(ball.GetComponent<Animator>());

        iTween.MoveTo(gameObject, iTween.Hash("x", 0, "y", 0,
                                                                  "islocal", true, "time", 0.5f));

        yield return new WaitForSeconds(0.5f);
        GamePlay.instance.callAfterThrow("ball_");

        // E.g. row 5 column 4 (odd) visits (7,4), (3,4), (4,4), (6,4), (5,5), (5,3), (4,5) and
        // (6,5).
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 2, main_bubble._ColumnID));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 2, main_bubble._ColumnID));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
        if (main_bubble._RowID % 2 == 0)
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID - 1));
        }
        else
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID + 1));
        }
        yield return new WaitForSeconds(.0f);
    }

    /// <summary>
    /// Same flow again, with ten fill steps: the diagonal pairs above and below, then three cells
    /// on each side in the row.
    /// </summary>
    IEnumerator SetAdjecentBubbles95(BubbleManager main_bubble, GameObject coll)
    {
        Transform ball = main_bubble._Bubble.transform.Find("obj");
        while (Vector2.Distance(ball.position, coll.transform.position) > .45f)
        {
            yield return new WaitForSeconds(.01f);
        }

        transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitHorizontalAnimation();

        main_bubble._BubbleType = 36;
        main_bubble._Bubble.GetComponent<Block>().typeID = 36;
        main_bubble._Bubble.name = "block-36(Clone)";
        main_bubble._Bubble.GetComponent<SpriteRenderer>().enabled = true;
        main_bubble._Bubble.GetComponent<CircleCollider2D>().enabled = true;

        setLayer();
        Destroy(main_bubble._Bubble.transform.Find("startPoint").gameObject);
        Destroy(main_bubble._Bubble.transform.Find("endPoint").gameObject);
        main_bubble._Bubble.transform.Find("bolt").gameObject.SetActive(false);
        foreach (var com in ball.GetComponents<Component>())
        {
            if ((com is Transform) == false && (com is MovableBlock2) == false)
            {
                Destroy(com);
            }
        }

        Destroy(ball.GetComponent<Animator>());

        iTween.MoveTo(gameObject, iTween.Hash("x", 0, "y", 0,
                                                                  "islocal", true, "time", 0.5f));

        yield return new WaitForSeconds(0.5f);
        GamePlay.instance.callAfterThrow("ball_");
            
        // The diagonal neighbours use column-1 on even rows and column+1 on odd rows; e.g. row 3
        // column 4 visits (2,4), (2,5), (4,4) and (4,5) before the six cells of row 3.
        if (main_bubble._RowID % 2 == 0)
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 2));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 2));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 3));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 3));
        }
        else
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 2));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 2));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 3));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 3));

        }

        yield return new WaitForSeconds(.0f);
    }

    /// <summary>
    /// Same flow, with twelve fill steps: the six immediate neighbours, two rows straight up and
    /// down, then three rows up and down at the same column plus the parity-dependent diagonal.
    /// </summary>
    IEnumerator SetAdjecentBubbles94(BubbleManager main_bubble, GameObject coll)
    {
        Transform ball = main_bubble._Bubble.transform.Find("obj");
        while (Vector2.Distance(ball.position, coll.transform.position) > .45f)
        {
            yield return new WaitForSeconds(.01f);
        }

        transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnSpiderHitVerticleAnimation();

        main_bubble._BubbleType = 36;
        main_bubble._Bubble.GetComponent<Block>().typeID = 36;
        main_bubble._Bubble.name = "block-36(Clone)";
        main_bubble._Bubble.GetComponent<SpriteRenderer>().enabled = true;
        main_bubble._Bubble.GetComponent<CircleCollider2D>().enabled = true;

        setLayer();
        Destroy(main_bubble._Bubble.transform.Find("startPoint").gameObject);
        Destroy(main_bubble._Bubble.transform.Find("endPoint").gameObject);
        main_bubble._Bubble.transform.Find("bolt").gameObject.SetActive(false);
        foreach (var com in ball.GetComponents<Component>())
        {
            if ((com is Transform) == false && (com is MovableBlock2) == false)
            {
                Destroy(com);
            }
        }

        Destroy(ball.GetComponent<Animator>());

        iTween.MoveTo(gameObject, iTween.Hash("x", 0, "y", 0,
                                                                  "islocal", true, "time", 0.5f));

        yield return new WaitForSeconds(0.5f);
        GamePlay.instance.callAfterThrow("ball_");

        // E.g. row 4 column 6 (even) ends with (1,6), (1,5), (7,6) and (7,5).
        if (main_bubble._RowID % 2 == 0)
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 2, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 2, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 3, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 3, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 3, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 3, main_bubble._ColumnID - 1));
        }
        else
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 2, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 2, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 3, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 3, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 3, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 3, main_bubble._ColumnID + 1));
        }
        yield return new WaitForSeconds(.0f);
    }

    /// <summary>
    /// ////////////////OLD Effect////////////////
    /// </summary>

    IEnumerator SetAdjecentBubbles99Old(BubbleManager main_bubble)
    {
        // The Old sequences skip the approach wait and the conversion, which the hit handlers do
        // themselves, and only run SetBlock steps. Here the cells match SetAdjecentBubbles99, but
        // ±1 columns come before ±2.
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 2));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 2));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
        if (main_bubble._RowID % 2 == 0)
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID - 1));
        }
        else
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID + 1));
        }

        yield return new WaitForSeconds(.0f);
    }

    /// <summary>
    /// Same cells as SetAdjecentBubbles98, with the same-row pair moved ahead of the vertical pair.
    /// </summary>
    IEnumerator SetAdjecentBubbles98Old(BubbleManager main_bubble)
    {
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 2, main_bubble._ColumnID));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 2, main_bubble._ColumnID));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
        yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
        if (main_bubble._RowID % 2 == 0)
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID - 1));
        }
        else
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID + 1));
        }

        yield return new WaitForSeconds(.0f);
    }

    /// <summary>
    /// Same cells in the same order as the fill phase of SetAdjecentBubbles95.
    /// </summary>
    IEnumerator SetAdjecentBubbles95Old(BubbleManager main_bubble)
    {
        if (main_bubble._RowID % 2 == 0)
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 2));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 2));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 3));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 3));
        }
        else
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 2));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 2));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 3));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 3));

        }
        yield return new WaitForSeconds(.0f);
    }

    /// <summary>
    /// Same cells in the same order as the fill phase of SetAdjecentBubbles94.
    /// </summary>
    IEnumerator SetAdjecentBubbles94Old(BubbleManager main_bubble)
    {
        if (main_bubble._RowID % 2 == 0)
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 2, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 2, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 3, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 3, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 3, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 3, main_bubble._ColumnID - 1));
        }
        else
        {
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 1, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID, main_bubble._ColumnID - 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 2, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 2, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 3, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID - 3, main_bubble._ColumnID + 1));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 3, main_bubble._ColumnID));
            yield return StartCoroutine(SetBlock(main_bubble, main_bubble._RowID + 3, main_bubble._ColumnID + 1));

        }
        yield return new WaitForSeconds(.0f);
    }
    
    /// <summary>
    /// One neighbour step, run after a 0.1-second pause. An empty cell in range gets a new bubble
    /// that flies out from main_bubble; an occupied cell of type 6 or less whose sprite name
    /// contains ball_ gets a web image. Other occupied cells are left alone, and out-of-range
    /// coordinates do nothing, so callers may pass negative or too-large offsets.
    /// </summary>
    IEnumerator SetBlock(BubbleManager main_bubble , int rowID, int colID)
    {
        yield return new WaitForSeconds(.1f);

        // The row must lie within _BubbleList. Even rows allow columns 0-10 and odd rows 0-9, so
        // (3,10) is skipped but (2,10) is used.
        if (rowID >= 0 && rowID <= LevelInfo.instance._BubbleList.Count - 1)
        {
            if ((rowID % 2 == 0 && colID >= 0 && colID <= 10) || (rowID % 2 == 1 && colID >= 0 && colID <= 9))
            {
                BubbleManager fwdBlockManager = LevelInfo.instance._BubbleList[rowID][colID];
                if (fwdBlockManager._Bubble == null)
                {
                    // Fallback index into usedIDs, drawn up front; the int overload of
                    // Random.Range excludes its upper bound, giving 0 to Count-1.
                    int nxtBubbleProb = UnityEngine.Random.Range(0, LevelInfo.instance.usedIDs.Count);
                    int nxtBubbleId = 0;
                    int maxProb = 100;

                    // Whatever the five SpiderProb1List entries leave of 100 is shared evenly, by
                    // integer division, among the entries that are zero. E.g. [20,0,30,0,10]
                    // leaves 40, split into 20 for each of the two zeros. If the entries add up
                    // past 100, the leftover is negative, is not divided, and goes as is to each
                    // zero entry.
                    int nonSpik = 100 - (GamePlay.instance.SpiderProb1List[0] + GamePlay.instance.SpiderProb1List[1] + GamePlay.instance.SpiderProb1List[2] + GamePlay.instance.SpiderProb1List[3] + GamePlay.instance.SpiderProb1List[4]);
                    int zeroCount = 0;

                    for(int i=0; i<= 4; i++)
                    {
                        if(GamePlay.instance.SpiderProb1List[i] == 0)
                        {
                            zeroCount += 1;
                        }
                    }

                    if(nonSpik > 0 && zeroCount > 0)
                    {
                        nonSpik = nonSpik / zeroCount;
                    }

                    // Always five weights, one per slot: the slot's own value when positive,
                    // otherwise the shared leftover; the example gives [20,20,30,20,10].
                    List<int> lvlWiseProb = new List<int>()
                    {
                        GamePlay.instance.SpiderProb1List[0] > 0 ? GamePlay.instance.SpiderProb1List[0] : nonSpik,
                        GamePlay.instance.SpiderProb1List[1] > 0 ? GamePlay.instance.SpiderProb1List[1] : nonSpik,
                        GamePlay.instance.SpiderProb1List[2] > 0 ? GamePlay.instance.SpiderProb1List[2] : nonSpik,
                        GamePlay.instance.SpiderProb1List[3] > 0 ? GamePlay.instance.SpiderProb1List[3] : nonSpik,
                        GamePlay.instance.SpiderProb1List[4] > 0 ? GamePlay.instance.SpiderProb1List[4] : nonSpik,

                    };
                    int chosenProb = -1;

                    if (lvlWiseProb.Count > 0)
                    {
                        // The draw is an int from 0 to 99 stored as a float, and the loop takes
                        // the first index whose running total exceeds it. With totals 20, 40, 70,
                        // 90, 100, a draw of 55 picks index 2. If the weights total less than the
                        // draw, e.g. five weights of 10 and a draw of 70, chosenProb stays -1.
                        float randomValue = UnityEngine.Random.Range(0, maxProb);
                        for (int i = 0; i < lvlWiseProb.Count; i++)
                        {
                            float sum = 0;
                            for (int j = i; j >= 0; j--)
                            {
                                sum += lvlWiseProb[j];
                            }
                            if (randomValue < sum)
                            {
                                chosenProb = i;
                                break;
                            }
                        }
                    }
                    
                    if (chosenProb != -1)
                    {
                        // Indices 0-4 map to bubble IDs 1, 2, 4, 5 and 6; ID 3 is never chosen by
                        // this pick.
                        switch (chosenProb)
                        {
                            case 0:
                                nxtBubbleId = 1;
                                break;
                            case 1:
                                nxtBubbleId = 2;
                                break;
                            case 2:
                                nxtBubbleId = 4;
                                break;
                            case 3:
                                nxtBubbleId = 5;
                                break;
                            case 4:
                                nxtBubbleId = 6;
                                break;
                            default:
                                break;
                        }
                    }
                    // Falls back to the uniformly drawn usedIDs entry when nothing was picked or
                    // the pick is not in usedIDs; e.g. a pick of 4 with usedIDs [1,2,5] becomes
                    // whatever nxtBubbleProb indexes.
                    if(nxtBubbleId == 0)
                    {
                        nxtBubbleId = LevelInfo.instance.usedIDs[nxtBubbleProb];
                    }
                    else
                    {
                        if(LevelInfo.instance.usedIDs.Contains(nxtBubbleId) == false)
                        {
                            nxtBubbleId = LevelInfo.instance.usedIDs[nxtBubbleProb];
                        }
                    }
                    // Loads the prefab named block-<id> from Resources and records its type and
                    // cell in both its Block and the cell's manager. It is parented beside
                    // main_bubble, so the cell's _PosX and _PosY act as local coordinates.
                    GameObject blockObj = (GameObject)Instantiate(Resources.Load("block-" + nxtBubbleId));
                    blockObj.GetComponent<Block>().typeID = nxtBubbleId;
                    blockObj.GetComponent<Block>().rowID = rowID;
                    blockObj.GetComponent<Block>().columnID = colID;
                    fwdBlockManager._Bubble = blockObj;
                    fwdBlockManager._RowID = rowID;
                    fwdBlockManager._ColumnID = colID;
                    fwdBlockManager._BubbleType = nxtBubbleId;
                    fwdBlockManager._Bubble.transform.SetParent(main_bubble._Bubble.transform.parent);
                    fwdBlockManager._Bubble.transform.localPosition = new Vector2(fwdBlockManager._PosX, fwdBlockManager._PosY);

                    // MoveFrom starts the new bubble at main_bubble's world position and eases it
                    // to its cell over 0.5 s with an overshoot. This tween is still running when
                    // the next SetBlock step begins after its own 0.1-second pause.
                    iTween.MoveFrom(fwdBlockManager._Bubble, iTween.Hash("x", main_bubble._Bubble.transform.position.x, "y", main_bubble._Bubble.transform.position.y, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));
                    Transform myWeb = null;

                    // The pooled web image is parented under the bubble's ball_shine child at a
                    // local z of -0.0002.
                    myWeb = ParticleSpawner.ParticlePool.Spawn("spider_web image");
                    myWeb.SetParent(fwdBlockManager._Bubble.transform.Find("ball_shine"));

                    myWeb.localPosition = new Vector3(0, 0, -0.0002f);
                    // An empty cell plays both the bubble-throw and web-throw sounds; the
                    // occupied-cell branch below plays only the web sound.
                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.spider_throw_bubble_sound));
                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.spider_throw_web_sound));
                }

                else if (fwdBlockManager._BubbleType <= 6 && fwdBlockManager._Bubble.GetComponent<SpriteRenderer>().sprite.name.Contains("ball_"))
                {
                    // Existing bubbles are only webbed when their type is 6 or less and their
                    // sprite name contains ball_, so their object needs a SpriteRenderer.
                    Transform myWeb = null;

                    myWeb = ParticleSpawner.ParticlePool.Spawn("spider_web image");
                    myWeb.SetParent(fwdBlockManager._Bubble.transform.Find("ball_shine"));

                    myWeb.localPosition = new Vector3(0, 0, -0.0002f);
                    StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.spider_throw_web_sound));
                }
            }
        }
    }

    /// <summary>
    /// Scans rows from RowCount-1 down to 0, each from column 0 up to 10 on even rows and 9 on odd
    /// rows. The first bubble found on the NewBall layer moves to the Ball layer with collider
    /// radius 0.258. At most one bubble changes per call; the flag carries the inner break out to
    /// the row loop.
    /// </summary>
    void setLayer()
    {
        bool foundBubble = false;
        for (int i = LevelInfo.instance.RowCount - 1; i >= 0; i--)
        {
            int limit = i % 2 == 0 ? 10 : 9;
            for (int j = 0; j <= limit; j++)
            {
                BubbleManager tmp_bb = LevelInfo.instance._BubbleList[i][j];
                if ((tmp_bb._Bubble != null) && (tmp_bb._Bubble.layer == LayerMask.NameToLayer("NewBall")))
                {
                    tmp_bb._Bubble.layer = LayerMask.NameToLayer("Ball");
                    tmp_bb._Bubble.GetComponent<CircleCollider2D>().radius = 0.258f;
                    foundBubble = true;
                    break;
                }
            }
            if (foundBubble)
            {
                break;
            }
        }
    }
    /// <summary>
    /// These three methods forward to the spider child's walk-right, walk-left and idle animations,
    /// looking the child up again on every call.
    /// </summary>
    void right()
    {
        transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnWalkRight();
    }
    void left()
    {
        transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnWalkLeft();
    }
    void idle()
    {
        transform.Find("spider").GetComponent<SpiderAnimationGameplay>().OnWalkIdle();
    }
}
