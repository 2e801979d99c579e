/*
 * What a landed shot does to the board. The board is a staggered grid of BubbleManager slots:
 * even rows have one more column than odd rows, so the six neighbours of (r, c) are (r, c-1) and
 * (r, c+1), plus (r-1, c-1), (r-1, c), (r+1, c-1), (r+1, c) on an even row or (r-1, c),
 * (r-1, c+1), (r+1, c), (r+1, c+1) on an odd row. A plain colour (1 blue, 2 green, 3 grey,
 * 4 red, 5 violet, 6 yellow) bursts with the bubbles of its colour joined to it when they are
 * three or more. Each burst bubble scores scoreMultiplier * 5, and special bubbles next to the
 * burst react. Bubbles that are no longer joined to the top row then drop. They leave the grid
 * and fall, and DeadLine scores them when they reach the bottom.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class GamePlay : MonoBehaviour
{
    /// <summary>
    /// Resolves a landed shot. bubble is the slot the shot took (null when a fire ball left the
    /// screen: allDestroyableBubbles/allPowerBubbles are then what it burnt on its way),
    /// collidedBubble the slot it hit, isMovable that it landed on a spider's path. Bursts what
    /// matches, lets the neighbours react, drops what hangs, then ends the turn (callAfterThrow).
    /// </summary>
    public IEnumerator checkForMatching(BubbleManager bubble, BubbleManager collidedBubble = null, List<BubbleManager> allDestroyableBubbles = null, List<BubbleManager> allPowerBubbles = null, bool isMovable = false)
    {
        // Ball starts this on itself and is removed right after landing, so the work runs on GamePlay.
        yield return StartCoroutine(ResolveShot(bubble, collidedBubble, allDestroyableBubbles, allPowerBubbles, isMovable));
    }

    IEnumerator ResolveShot(BubbleManager bubble, BubbleManager collidedBubble, List<BubbleManager> allDestroyableBubbles, List<BubbleManager> allPowerBubbles, bool isMovable)
    {
        isFire = false;
        if (isMovable)
        {
            // A spider catches the shot; its block ends the turn itself.
            MovableBlock2 movable2 = collidedBubble._Bubble.GetComponentInChildren<MovableBlock2>();
            MovableBlock movable = collidedBubble._Bubble.GetComponentInChildren<MovableBlock>();
            if (movable2 != null)
            {
                movable2.callMovable(bubble._Bubble);
                yield break;
            }
            if (movable != null)
            {
                movable.callMovable(bubble._Bubble);
                yield break;
            }
        }

        processcounter++;
        List<List<BubbleManager>> board = LevelInfo.instance._BubbleList;
        string spriteName = "onfire";
        List<BubbleManager> burst = new List<BubbleManager>();
        List<BubbleManager> powers = new List<BubbleManager>();
        if (allDestroyableBubbles != null)
        {
            burst.AddRange(allDestroyableBubbles.Where(b => b._Bubble != null));
        }
        if (allPowerBubbles != null)
        {
            powers.AddRange(allPowerBubbles.Where(b => b._Bubble != null));
        }

        Vector3 shotPosition = Vector3.zero;
        if (bubble != null && bubble._Bubble != null)
        {
            board = BoardOf(bubble);
            shotPosition = bubble._Bubble.transform.position;
            spriteName = bubble._Bubble.GetComponent<SpriteRenderer>().sprite.name;
            int shotType = bubble._BubbleType;
            switch (shotType)
            {
                case 75:
                case 76:
                    // Rainbow: every colour group it touches bursts with it.
                    foreach (BubbleManager next in GetNeighbours(board, bubble))
                    {
                        if (IsColour(next._BubbleType) && !burst.Contains(next))
                        {
                            List<BubbleManager> group = GetColourGroup(board, next, next._BubbleType);
                            if (group.Count >= 2)
                            {
                                burst.AddRange(group.Where(b => !burst.Contains(b)));
                            }
                        }
                    }
                    if (burst.Count > 0)
                    {
                        burst.Insert(0, bubble);
                    }
                    break;
                case 77:
                    // Bomb: everything within two steps.
                    burst.Add(bubble);
                    foreach (BubbleManager next in GetNeighbours(board, bubble))
                    {
                        AddDistinct(burst, next);
                        foreach (BubbleManager further in GetNeighbours(board, next))
                        {
                            AddDistinct(burst, further);
                        }
                    }
                    break;
                case 79:
                    // Stripe: the whole row it lands in.
                    burst.Add(bubble);
                    board[bubble._RowID].ForEach(b => AddDistinct(burst, b));
                    break;
                case 80:
                    // Fire ball: what it touches.
                    burst.Add(bubble);
                    GetNeighbours(board, bubble).ForEach(b => AddDistinct(burst, b));
                    break;
                default:
                    if (IsColour(shotType))
                    {
                        List<BubbleManager> group = GetColourGroup(board, bubble, shotType);
                        if (group.Count >= 3)
                        {
                            burst.AddRange(group);
                        }
                    }
                    break;
            }
        }

        // Power bubbles caught in the burst go off instead of just bursting.
        for (int i = burst.Count - 1; i >= 0; i--)
        {
            if (IsBoardPower(burst[i]._BubbleType))
            {
                AddDistinct(powers, burst[i]);
                burst.RemoveAt(i);
            }
        }
        lastThrowSuccess = burst.Count > 0 || powers.Count > 0;
        GamePlay_UI.instance.currentBubbleGroup = burst.Count;

        List<BubbleManager> touched = new List<BubbleManager>();
        foreach (BubbleManager b in burst)
        {
            foreach (BubbleManager next in GetNeighbours(board, b))
            {
                if (!burst.Contains(next) && !powers.Contains(next) && !touched.Contains(next))
                {
                    touched.Add(next);
                }
            }
        }
        int burstColour = bubble != null && IsColour(bubble._BubbleType) ? bubble._BubbleType : 0;

        float delay = 0f;
        foreach (BubbleManager b in burst)
        {
            StartCoroutine(DestroyThisBubble(b, delay, 0, 0));
            delay += 0.04f;
        }
        foreach (BubbleManager p in powers)
        {
            StartCoroutine(DestroyThisPower(p, bubble, delay, 0));
        }
        foreach (BubbleManager next in touched)
        {
            HitBubble(next, bubble, burstColour, delay);
        }

        yield return new WaitForSeconds(delay + 0.1f);
        yield return new WaitUntil(() => processcounter <= 1);
        if (Constants.GAME_MODE == 1)
        {
            DropHangingBubbles(board);
        }
        processcounter--;
        bool success = lastThrowSuccess;
        callAfterThrow(spriteName);
        if (success && bubble != null)
        {
            GamePlay_UI.instance.GenerateStreak(shotPosition);
        }
    }

    /// <summary>
    /// Takes one bubble off the board: the slot is emptied, its goal counted, the boss hit by its
    /// colour, and it bursts with points (scoreTag picks the score text layer; destroyType 1 is
    /// a fire power, 4 a leaf).
    /// </summary>
    public IEnumerator DestroyThisBubble(BubbleManager bubble, float delay, int destroyType, int scoreTag)
    {
        processcounter++;
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        if (bubble._Bubble == null)
        {
            processcounter--;
            yield break;
        }
        GameObject go = bubble._Bubble;
        int type = bubble._BubbleType;
        Vector3 position = go.transform.position;
        bubble._Bubble = null;
        bubble._BubbleType = 0;
        bubble._BubbleType2 = 0;
        CountObjective(type);
        DamageBoss(type);
        Destroy(go);
        processcounter--;

        Transform blast = ParticleSpawner.ParticlePool.Spawn(BlastParticle(type, destroyType));
        blast.position = position;
        StartCoroutine(PlayClip(bubble_pop_sound, 0));
        GamePlay_UI.instance.UpdateScore(BubbleScore(type), position, scoreTag);
    }

    /// <summary>
    /// Sets off a power bubble on the board: a bomb (150, 151) bursts everything around it, a
    /// colour ball (14, 15, 16, 208) turns the next cannon bubble to its colour, a full bag
    /// (206, 207) gives two or five moves. source is the slot of the shot that set it off.
    /// </summary>
    public IEnumerator DestroyThisPower(BubbleManager power, BubbleManager source, float delay, int scoreTag)
    {
        processcounter++;
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        if (power._Bubble == null)
        {
            processcounter--;
            yield break;
        }
        int type = power._BubbleType;
        int colour = power._BubbleType2;
        GameObject go = power._Bubble;
        Vector3 position = go.transform.position;
        List<BubbleManager> around = GetNeighbours(BoardOf(power), power);
        StartCoroutine(DestroyThisBubble(power, 0, 1, scoreTag));
        switch (type)
        {
            case 150:
            case 151:
                foreach (BubbleManager next in around)
                {
                    if (IsBoardPower(next._BubbleType))
                    {
                        StartCoroutine(DestroyThisPower(next, power, 0.15f, scoreTag));
                    }
                    else if (next._BubbleType != 35 && next._BubbleType != 33)
                    {
                        StartCoroutine(DestroyThisBubble(next, 0.1f, 1, scoreTag));
                    }
                }
                break;
            case 14:
            case 15:
            case 16:
            case 208:
                if (!IsCannonColour(colour))
                {
                    colour = source != null && IsCannonColour(source._BubbleType) ? source._BubbleType : RandomCannonColour();
                }
                if (colour != 0)
                {
                    StartCoroutine(ConvertNormalToColorClone(position, colour));
                }
                break;
            case 206:
            case 207:
                StartCoroutine(PlusMovesBubblesAnim(type == 206 ? 2 : 5, go));
                break;
        }
        yield return new WaitForSeconds(0.1f);
        processcounter--;
    }

    /// <summary>A special bubble next to a burst: counters count down, powers go off, goal bubbles are collected.</summary>
    void HitBubble(BubbleManager next, BubbleManager source, int burstColour, float delay)
    {
        switch (next._BubbleType)
        {
            case 206:
            case 207:
                TextMesh counter = next._Bubble.transform.Find("counter").GetComponent<TextMesh>();
                int left = counter.text.TryParseInt(1) - 1;
                counter.text = "" + left;
                if (left <= 0)
                {
                    StartCoroutine(DestroyThisPower(next, source, delay, 0));
                }
                else if (next._BubbleType == 206)
                {
                    StartCoroutine(PlayClip(Bubble_Bag_in_sound, 0));
                }
                return;
        }
        if (IsBoardPower(next._BubbleType))
        {
            StartCoroutine(DestroyThisPower(next, source, delay, 0));
        }
        else if (ObjectiveForBubble(next._BubbleType) > 0)
        {
            // A coloured goal bubble (_BubbleType2) is only collected by a burst of its colour.
            if (!IsColour(next._BubbleType2) || burstColour == 0 || next._BubbleType2 == burstColour)
            {
                StartCoroutine(DestroyThisBubble(next, delay, 0, 2));
            }
        }
    }

    /// <summary>Everything not joined to the top row through filled slots drops.</summary>
    void DropHangingBubbles(List<List<BubbleManager>> board)
    {
        if (board.Count == 0)
        {
            return;
        }
        List<BubbleManager> joined = new List<BubbleManager>();
        Queue<BubbleManager> open = new Queue<BubbleManager>();
        foreach (BubbleManager top in board[0])
        {
            if (top._Bubble != null)
            {
                joined.Add(top);
                open.Enqueue(top);
            }
        }
        while (open.Count > 0)
        {
            foreach (BubbleManager next in GetNeighbours(board, open.Dequeue()))
            {
                if (!joined.Contains(next))
                {
                    joined.Add(next);
                    open.Enqueue(next);
                }
            }
        }
        foreach (List<BubbleManager> row in board)
        {
            foreach (BubbleManager b in row)
            {
                if (b._Bubble != null && !joined.Contains(b))
                {
                    DropBubble(b);
                }
            }
        }
    }

    void DropAll(List<List<BubbleManager>> board)
    {
        board.ForEach(row => row.ForEach(b =>
        {
            if (b._Bubble != null)
            {
                DropBubble(b);
            }
        }));
    }

    /// <summary>Frees a bubble from the grid; it falls under gravity until DeadLine takes it.</summary>
    void DropBubble(BubbleManager b)
    {
        GameObject go = b._Bubble;
        int type = b._BubbleType;
        b._Bubble = null;
        b._BubbleType = 0;
        b._BubbleType2 = 0;
        CountObjective(type);
        go.transform.SetParent(transform, true);
        go.layer = LayerMask.NameToLayer("FallingBall");
        Rigidbody2D body = go.GetComponent<Rigidbody2D>();
        if (body == null)
        {
            body = go.AddComponent<Rigidbody2D>();
        }
        body.isKinematic = false;
        body.gravityScale = 1.5f;
        body.velocity = new Vector2(Random.Range(-1f, 1f), Random.Range(0.5f, 2f));
    }

    /// <summary>Started by name after a turn (and by MovableBlock2): each generator bubble puts a new bubble of its colour in a free slot beside it.</summary>
    IEnumerator checkForBubbleGenerator()
    {
        processcounter++;
        List<List<BubbleManager>> board = LevelInfo.instance._BubbleList;
        List<BubbleManager> generators = new List<BubbleManager>();
        board.ForEach(row => row.ForEach(b =>
        {
            if (b._Bubble != null && b._RowID >= Constants.ACTIVE_ROW)
            {
                if (b._Bubble.GetComponent<SpriteRenderer>().sprite.name.Contains("Generator"))
                {
                    generators.Add(b);
                }
            }
        }));
        foreach (BubbleManager generator in generators)
        {
            List<BubbleManager> free = GetFreeNeighbours(board, generator);
            if (free.Count == 0)
            {
                continue;
            }
            LevelInfo.instance.ShuffleGenericList(free);
            int colour = IsColour(generator._BubbleType2) ? generator._BubbleType2 : IsColour(generator._BubbleType) ? generator._BubbleType : RandomCannonColour();
            if (colour == 0)
            {
                continue;
            }
            GameObject created = PlaceNewBubble(free[0], colour, generator._Bubble.transform.parent);
            Vector3 target = created.transform.localPosition;
            created.transform.position = generator._Bubble.transform.position;
            created.transform.DOLocalMove(target, 0.3f);
            StartCoroutine(PlayClip(plus_bubble_add_sound, 0));
            yield return new WaitForSeconds(0.1f);
        }
        processcounter--;
        yield return null;
    }

    #region Board helpers

    static bool IsColour(int type)
    {
        return type >= 1 && type <= 6;
    }

    static bool IsCannonColour(int type)
    {
        return type == 1 || type == 2 || type == 4 || type == 5 || type == 6;
    }

    static bool IsBoardPower(int type)
    {
        return type == 14 || type == 15 || type == 16 || type == 208 || type == 150 || type == 151;
    }

    static void AddDistinct(List<BubbleManager> list, BubbleManager b)
    {
        if (b._Bubble != null && !list.Contains(b))
        {
            list.Add(b);
        }
    }

    int RandomCannonColour()
    {
        List<int> colours = LevelInfo.instance.usedIDs.Where(IsCannonColour).ToList();
        return colours.Count > 0 ? colours[Random.Range(0, colours.Count)] : 0;
    }

    List<List<BubbleManager>> BoardOf(BubbleManager b)
    {
        return b._Bubble.transform.parent.name == "Board2" ? LevelInfo.instance._BubbleList2 : LevelInfo.instance._BubbleList;
    }

    static BubbleManager SlotAt(List<List<BubbleManager>> board, int row, int col)
    {
        if (row < 0 || row >= board.Count || col < 0 || col >= board[row].Count)
        {
            return null;
        }
        return board[row][col];
    }

    static List<BubbleManager> GetSlotsAround(List<List<BubbleManager>> board, BubbleManager b)
    {
        int r = b._RowID, c = b._ColumnID;
        int side = r % 2 == 0 ? c - 1 : c + 1;
        BubbleManager[] around =
        {
            SlotAt(board, r, c - 1), SlotAt(board, r, c + 1),
            SlotAt(board, r - 1, c), SlotAt(board, r - 1, side),
            SlotAt(board, r + 1, c), SlotAt(board, r + 1, side)
        };
        return around.Where(s => s != null).ToList();
    }

    /// <summary>The filled slots around b.</summary>
    static List<BubbleManager> GetNeighbours(List<List<BubbleManager>> board, BubbleManager b)
    {
        return GetSlotsAround(board, b).Where(s => s._Bubble != null).ToList();
    }

    static List<BubbleManager> GetFreeNeighbours(List<List<BubbleManager>> board, BubbleManager b)
    {
        return GetSlotsAround(board, b).Where(s => s._Bubble == null && s._BubbleType == 0).ToList();
    }

    /// <summary>The bubbles of one colour joined to start, start included.</summary>
    static List<BubbleManager> GetColourGroup(List<List<BubbleManager>> board, BubbleManager start, int colour)
    {
        List<BubbleManager> group = new List<BubbleManager> { start };
        for (int i = 0; i < group.Count; i++)
        {
            foreach (BubbleManager next in GetNeighbours(board, group[i]))
            {
                if (next._BubbleType == colour && !group.Contains(next))
                {
                    group.Add(next);
                }
            }
        }
        return group;
    }

    GameObject PlaceNewBubble(BubbleManager slot, int type, Transform parent)
    {
        GameObject created = (GameObject)Instantiate(Resources.Load("block-" + type));
        created.transform.SetParent(parent);
        created.transform.localPosition = new Vector2(slot._PosX, slot._PosY);
        created.GetComponent<Block>().typeID = type;
        created.GetComponent<Block>().rowID = slot._RowID;
        created.GetComponent<Block>().columnID = slot._ColumnID;
        slot._Bubble = created;
        slot._BubbleType = type;
        return created;
    }

    void ReplaceBubble(BubbleManager slot, int type)
    {
        GameObject old = slot._Bubble;
        PlaceNewBubble(slot, type, old.transform.parent);
        slot._BubbleType2 = 0;
        Transform blast = ParticleSpawner.ParticlePool.Spawn("gameplay_Small_blast_white");
        blast.position = old.transform.position;
        Destroy(old);
    }

    static string BlastParticle(int type, int destroyType)
    {
        switch (type)
        {
            case 1:
            case 3: return "gameplay_bubble_blast_blue";
            case 2: return "gameplay_bubble_blast_green";
            case 4: return "gameplay_bubble_blast_red";
            case 5: return "gameplay_bubble_blast_purple";
            case 6: return "gameplay_bubble_blast_yellow";
        }
        return destroyType == 1 ? "cake_mold_blast_onfire" : "gameplay_Small_blast_white";
    }

    /// <summary>Points for a bubble leaving the board, as DeadLine counts the special ones.</summary>
    int BubbleScore(int type)
    {
        if (IsColour(type))
        {
            return scoreMultiplier * 5;
        }
        switch (type)
        {
            case 150:
            case 151:
            case 191: return 250;
            case 203:
            case 206:
            case 207: return 150;
            case 260: return 500;
        }
        return 100;
    }

    #endregion

    #region Boss

    /// <summary>A burst bubble of a colour the boss is weak to (boss2HealthList[8..12] for 1, 2, 4, 5, 6) takes that much health.</summary>
    void DamageBoss(int type)
    {
        if (!objectivesList[10] || objectivesCountList[10] <= 0)
        {
            return;
        }
        int index;
        switch (type)
        {
            case 1: index = 8; break;
            case 2: index = 9; break;
            case 4: index = 10; break;
            case 5: index = 11; break;
            case 6: index = 12; break;
            default: return;
        }
        if (boss2HealthList[index] > 0)
        {
            HitBoss(boss2HealthList[index]);
        }
    }

    /// <summary>Takes health from the boss; at none left the boss goal is reached.</summary>
    void HitBoss(float damage)
    {
        bossHealth -= damage;
        if (bossHealth <= 0)
        {
            bossHealth = 0;
            objectivesCountList[10] = 0;
        }
        float left = boss2HealthList[0] > 0 ? bossHealth / boss2HealthList[0] : 0;
        Transform health = GamePlay_UI.instance.transform.Find("Boss2Health");
        health.Find("healthBar").GetComponent<Image>().DOFillAmount(left, 0.3f);
        health.Find("healthBar1").GetComponent<Image>().DOFillAmount(left, 0.6f);
        health.Find("txtPer").GetComponent<Text>().text = Mathf.CeilToInt(left * 100) + "%";
        if (bossHealth > 0)
        {
            if (damage >= boss2HealthList[0] / 10f)
            {
                BossAnimationVillan.instance.OnBossBigHitAnimation();
            }
            else
            {
                BossAnimationVillan.instance.OnBossSmallHitAnimation();
            }
        }
    }

    #endregion
}
