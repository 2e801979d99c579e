/*
 * Controls a shot bubble from spawn to placement. Start picks its colour from the colours found in
 * LevelInfo's two bubble grids, weighted by whichever GamePlay bottom-bubble mode is enabled. It
 * then applies a repeat limit, scripted colour ranges and a retention override before setting the
 * sprites and Block.typeID. A collision with a board Block or the top border starts a coroutine.
 * That coroutine either picks a hexagonal grid cell, writes the ball into that BubbleManager and
 * waits for GamePlay.checkForMatching, or bursts and destroys the ball. Row parity sets neighbour
 * offsets throughout, and all shared state lives on GamePlay.instance and LevelInfo.instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Ball : MonoBehaviour {

    #region public variables
    #endregion

    #region serilized variables
/// <summary>
/// Base sprite for each colour, assigned by the switch at the end of Start. The matching *_shine
/// sprites go on the first child's SpriteRenderer, and Start may replace the five coloured shine
/// sprites.
/// </summary>
[SerializeField]
Sprite ball_blue;
[SerializeField]
Sprite ball_green;
[SerializeField]
Sprite ball_red;
[SerializeField]
Sprite ball_violet;
[SerializeField]
Sprite ball_yellow;
[SerializeField]
Sprite ball_random;
[SerializeField]
Sprite ball_blue_shine;
[SerializeField]
Sprite ball_green_shine;
[SerializeField]
Sprite ball_red_shine;
[SerializeField]
Sprite ball_violet_shine;
[SerializeField]
Sprite ball_yellow_shine;
    [SerializeField]
    Sprite ball_random_shine;
    #endregion


    #region private variables

    /// <summary>
    /// Name of the board the ball landed on. AddBallOnBoardCollider sets it from the hit bubble's
    /// parent, and GetAdjecentBlock reads it: "Board" selects _BubbleList and anything else selects
    /// _BubbleList2. Until it is set it stays "Board", and the top-border path relies on that
    /// through GetSideBlock.
    /// </summary>
    private string parentBoardName = "Board";
    /// <summary>
    /// Signature shared by the grid-scanning lambdas. Each lambda looks at both _BubbleType and
    /// _BubbleType2 of one cell and adds qualifying colour ids to lists captured from the enclosing
    /// method.
    /// </summary>
    private delegate void AddToList(BubbleManager i);
    /// <summary>
    /// Both lists are passed to GamePlay.checkForMatching by CheckForMatching; this class only
    /// hands them over.
    /// </summary>
    List<BubbleManager> allDestroyableBubbles = new List<BubbleManager>();
    List<BubbleManager> allPowerBubbles = new List<BubbleManager>();
    #endregion

    #region UNITY CALLBACKS

    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    public void Start() {

        // A nonzero "ShapeOfBubbleEnabled" preference swaps the five coloured shine sprites for
        // GamePlay's alternates before any sprite is assigned below. The random-ball shine keeps
        // its serialized value.
        if(PlayerPrefs.GetInt("ShapeOfBubbleEnabled", 0) != 0) {
            this.ball_blue_shine = GamePlay.instance.bubble_blue_shine1;
            this.ball_green_shine = GamePlay.instance.bubble_green_shine1;
            this.ball_violet_shine = GamePlay.instance.bubble_violet_shine1;
            this.ball_yellow_shine = GamePlay.instance.bubble_yellow_shine1;
            this.ball_red_shine = GamePlay.instance.bubble_red_shine1;
        }

        // lstCurrentScreenColors holds five percentages in the order red, green, blue, yellow,
        // purple. idList1 and idList2 serve the simpler modes; the per-colour lists and
        // idListOther serve the percentage modes. Every list holds only distinct colour ids,
        // because each add is guarded by Contains.
        List<int> lstCurrentScreenColors = new List<int>();
        List<int> idList1 = new List<int>(); List<int> idList2 = new List<int>();
        List<int> idListRed = new List<int>(); List<int> idListGreen = new List<int>(); List<int> idListBlue = new List<int>(); 
        List<int> idListYellow = new List<int>(); List<int> idListPurple = new List<int>(); List<int> idListOther = new List<int>();

        // Only one collection pass runs. It belongs to the first bottomBubbleProbablityList entry
        // with _Status set, checked from index 4 down to 1. If none is set, the last branch
        // collects every colour on both grids.
        if (GamePlay.instance.bottomBubbleProbablityList[4]._Status) {
            // The current screen's entry is a comma-separated string parsed into ints. For
            // example, "30,20,0,0,10" gives red 30, green 20, blue 0, yellow 0 and purple 10. The
            // string needs at least five values, because indices 0 to 4 are read below.
            lstCurrentScreenColors = GamePlay.instance.bottomBubbleProbablityList[4]._lstScreens[Constants.CURRENT_SCREEN].Split(',').Select(int.Parse).ToArray().ToList<int>();
            // Puts each colour id found anywhere on the grids into a list; this mode has no row
            // filter. Ids 4, 2, 1, 6 and 5 go to the red, green, blue, yellow and purple lists
            // when that colour's percentage is positive, and to idListOther otherwise. Any other
            // id is ignored. Because every check also tests idListOther, an id lands in at most
            // one list.
            AddToList addtoIdList4 = (BubbleManager o) => {
                int TempId1 = o._BubbleType;
                if (!idListRed.Contains(TempId1) && !idListOther.Contains(TempId1) && TempId1 == 4) {
                    if (lstCurrentScreenColors[0] > 0) {
                        idListRed.Add(TempId1);
                    } else {
                        idListOther.Add(TempId1);
                    }
                } else if (!idListGreen.Contains(TempId1) && !idListOther.Contains(TempId1) && TempId1 == 2) {
                    if (lstCurrentScreenColors[1] > 0) {
                        idListGreen.Add(TempId1);
                    } else {
                        idListOther.Add(TempId1);
                    }
                }
                else if (!idListBlue.Contains(TempId1) && !idListOther.Contains(TempId1) && TempId1 == 1) {
                    if (lstCurrentScreenColors[2] > 0) {
                        idListBlue.Add(TempId1);
                    } else {
                        idListOther.Add(TempId1);
                    }
                }
                else if (!idListYellow.Contains(TempId1) && !idListOther.Contains(TempId1) && TempId1 == 6) {
                    if (lstCurrentScreenColors[3] > 0) {
                        idListYellow.Add(TempId1);
                    } else {
                        idListOther.Add(TempId1);
                    }
                }
                else if (!idListPurple.Contains(TempId1) && !idListOther.Contains(TempId1) && TempId1 == 5) {
                    if (lstCurrentScreenColors[4] > 0) {
                        idListPurple.Add(TempId1);
                    } else {
                        idListOther.Add(TempId1);
                    }
                }

                // The cell's second type goes through the same rules, so one cell can contribute
                // two colours.
                int TempId2 = o._BubbleType2;
                if (!idListRed.Contains(TempId2) && !idListOther.Contains(TempId2) && TempId2 == 4) {
                    if (lstCurrentScreenColors[0] > 0) {
                        idListRed.Add(TempId2);
                    } else {
                        idListOther.Add(TempId2);
                    }
                } else if (!idListGreen.Contains(TempId2) && !idListOther.Contains(TempId2) && TempId2 == 2) {
                    if (lstCurrentScreenColors[1] > 0) {
                        idListGreen.Add(TempId2);
                    } else {
                        idListOther.Add(TempId2);
                    }
                } else if (!idListBlue.Contains(TempId2) && !idListOther.Contains(TempId2) && TempId2 == 1) {
                    if (lstCurrentScreenColors[2] > 0) {
                        idListBlue.Add(TempId2);
                    } else {
                        idListOther.Add(TempId2);
                    }
                } else if (!idListYellow.Contains(TempId2) && !idListOther.Contains(TempId2) && TempId2 == 6) {
                    if (lstCurrentScreenColors[3] > 0) {
                        idListYellow.Add(TempId2);
                    } else {
                        idListOther.Add(TempId2);
                    }
                } else if (!idListPurple.Contains(TempId2) && !idListOther.Contains(TempId2) && TempId2 == 5) {
                    if (lstCurrentScreenColors[4] > 0) {
                        idListPurple.Add(TempId2);
                    } else {
                        idListOther.Add(TempId2);
                    }
                }
            };
            // Both grids are scanned, so colours on the second board count too.
            LevelInfo.instance._BubbleList.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList4(o);
                });
            });
            LevelInfo.instance._BubbleList2.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList4(o);
                });
            });
        } else if (GamePlay.instance.bottomBubbleProbablityList[3]._Status) {
            // Sorts colours the same way as the screen-percentage mode, with two differences. The
            // weights come from entry 3's _Red to _Purple fields, and only cells whose _RowID is
            // at least Constants.ACTIVE_ROW count.
            AddToList addtoIdList3 = (BubbleManager o) => {
                int TempId1 = o._BubbleType;
                if (o._RowID >= Constants.ACTIVE_ROW && !idListRed.Contains(TempId1) && !idListOther.Contains(TempId1) && TempId1 == 4) {
                    if (GamePlay.instance.bottomBubbleProbablityList[3]._Red > 0) {
                        idListRed.Add(TempId1);
                    } else {
                        idListOther.Add(TempId1);
                    }
                } else if (o._RowID >= Constants.ACTIVE_ROW && !idListGreen.Contains(TempId1) && !idListOther.Contains(TempId1) && TempId1 == 2) {
                    if (GamePlay.instance.bottomBubbleProbablityList[3]._Green > 0) {
                        idListGreen.Add(TempId1);
                    } else {
                        idListOther.Add(TempId1);
                    }
                }
                else if (o._RowID >= Constants.ACTIVE_ROW && !idListBlue.Contains(TempId1) && !idListOther.Contains(TempId1) && TempId1 == 1) {
                    if (GamePlay.instance.bottomBubbleProbablityList[3]._Blue > 0) {
                        idListBlue.Add(TempId1);
                    } else {
                        idListOther.Add(TempId1);
                    }
                }
                else if (o._RowID >= Constants.ACTIVE_ROW && !idListYellow.Contains(TempId1) && !idListOther.Contains(TempId1) && TempId1 == 6) {
                    if (GamePlay.instance.bottomBubbleProbablityList[3]._Yellow > 0) {
                        idListYellow.Add(TempId1);
                    } else {
                        idListOther.Add(TempId1);
                    }
                }
                else if (o._RowID >= Constants.ACTIVE_ROW && !idListPurple.Contains(TempId1) && !idListOther.Contains(TempId1) && TempId1 == 5) {
                    if (GamePlay.instance.bottomBubbleProbablityList[3]._Purple > 0) {
                        idListPurple.Add(TempId1);
                    } else {
                        idListOther.Add(TempId1);
                    }
                }

                int TempId2 = o._BubbleType2;
                if (o._RowID >= Constants.ACTIVE_ROW && !idListRed.Contains(TempId2) && !idListOther.Contains(TempId2) && TempId2 == 4) {
                    if (GamePlay.instance.bottomBubbleProbablityList[3]._Red > 0) {
                        idListRed.Add(TempId2);
                    } else {
                        idListOther.Add(TempId2);
                    }
                } else if (o._RowID >= Constants.ACTIVE_ROW && !idListGreen.Contains(TempId2) && !idListOther.Contains(TempId2) && TempId2 == 2) {
                    if (GamePlay.instance.bottomBubbleProbablityList[3]._Green > 0) {
                        idListGreen.Add(TempId2);
                    } else {
                        idListOther.Add(TempId2);
                    }
                } else if (o._RowID >= Constants.ACTIVE_ROW && !idListBlue.Contains(TempId2) && !idListOther.Contains(TempId2) && TempId2 == 1) {
                    if (GamePlay.instance.bottomBubbleProbablityList[3]._Blue > 0) {
                        idListBlue.Add(TempId2);
                    } else {
                        idListOther.Add(TempId2);
                    }
                } else if (o._RowID >= Constants.ACTIVE_ROW && !idListYellow.Contains(TempId2) && !idListOther.Contains(TempId2) && TempId2 == 6) {
                    if (GamePlay.instance.bottomBubbleProbablityList[3]._Yellow > 0) {
                        idListYellow.Add(TempId2);
                    } else {
                        idListOther.Add(TempId2);
                    }
                } else if (o._RowID >= Constants.ACTIVE_ROW && !idListPurple.Contains(TempId2) && !idListOther.Contains(TempId2) && TempId2 == 5) {
                    if (GamePlay.instance.bottomBubbleProbablityList[3]._Purple > 0) {
                        idListPurple.Add(TempId2);
                    } else {
                        idListOther.Add(TempId2);
                    }
                }
            };
            LevelInfo.instance._BubbleList.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList3(o);
                });
            });
            LevelInfo.instance._BubbleList2.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList3(o);
                });
            });
        } else if (GamePlay.instance.bottomBubbleProbablityList[2]._Status) {
            // Two passes split the colours. addtoIdList1 gathers nonzero ids below 7 from rows
            // numbered ACTIVE_ROW or higher. addtoIdList2 gathers ids from lower-numbered rows
            // that are not already in idList1. Example: id 4 only in row ACTIVE_ROW+2 and id 1 in
            // both row 0 and row ACTIVE_ROW give idList1 {4, 1} and an empty idList2.
            AddToList addtoIdList1 = (BubbleManager o) => {
                int TempId = o._BubbleType;
                if (o._RowID >= Constants.ACTIVE_ROW && !idList1.Contains(TempId) && !idList2.Contains(TempId) && TempId != 0 && TempId < 7) {
                    idList1.Add(TempId);
                }

                int TempId1 = o._BubbleType2;
                if (o._RowID >= Constants.ACTIVE_ROW && !idList1.Contains(TempId1) && !idList2.Contains(TempId1) && TempId1 != 0 && TempId1 < 7) {
                    idList1.Add(TempId1);
                }
            };
            AddToList addtoIdList2 = (BubbleManager o) => {
                int TempId = o._BubbleType;
                if (o._RowID < Constants.ACTIVE_ROW && !idList1.Contains(TempId) && !idList2.Contains(TempId) && TempId != 0 && TempId < 7) {
                    idList2.Add(TempId);
                }

                int TempId1 = o._BubbleType2;
                if (o._RowID < Constants.ACTIVE_ROW && !idList1.Contains(TempId1) && !idList2.Contains(TempId1) && TempId1 != 0 && TempId1 < 7) {
                    idList2.Add(TempId1);
                }
            };
            // Both grids must go through addtoIdList1 before either goes through addtoIdList2.
            // Otherwise a colour found first in a low row could land in idList2 even though it
            // also appears in the active rows.
            LevelInfo.instance._BubbleList.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList1(o);
                });
            });
            LevelInfo.instance._BubbleList2.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList1(o);
                });
            });
            LevelInfo.instance._BubbleList.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList2(o);
                });
            });
            LevelInfo.instance._BubbleList2.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList2(o);
                });
            });
        } else if (GamePlay.instance.bottomBubbleProbablityList[1]._Status) {
            // Takes only colours from rows numbered ACTIVE_ROW or higher. Id 0 and any id of 7 or
            // more are skipped.
            AddToList addtoIdList = (BubbleManager o) => {
                int TempId = o._BubbleType;
                if (o._RowID >= Constants.ACTIVE_ROW && !idList1.Contains(TempId) && TempId != 0 && TempId < 7) {
                    idList1.Add(TempId);
                }

                int TempId1 = o._BubbleType2;
                if (o._RowID >= Constants.ACTIVE_ROW && !idList1.Contains(TempId1) && TempId1 != 0 && TempId1 < 7) {
                    idList1.Add(TempId1);
                }
            };
            LevelInfo.instance._BubbleList.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList(o);
                });
            });
            LevelInfo.instance._BubbleList2.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList(o);
                });
            });
        } else {
            // Fallback when no mode is enabled: every nonzero colour id below 7 in any row of
            // either grid.
            AddToList addtoIdList = (BubbleManager o) => {
                int TempId = o._BubbleType;
                if (!idList1.Contains(TempId) && TempId != 0 && TempId < 7) {
                    idList1.Add(TempId);
                }

                int TempId1 = o._BubbleType2;
                if (!idList1.Contains(TempId1) && TempId1 != 0 && TempId1 < 7) {
                    idList1.Add(TempId1);
                }
            };

            LevelInfo.instance._BubbleList.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList(o);
                });
            });

            LevelInfo.instance._BubbleList2.ForEach((List<BubbleManager> bManager) => {
                bManager.ForEach((BubbleManager o) => {
                    addtoIdList(o);
                });
            });
        }

        // The list the colour is drawn from. It may refer to one of the lists above, and it stays
        // empty if no weighted choice succeeds.
        List<int> randomIdList = new List<int>();
        if (GamePlay.instance.bottomBubbleProbablityList[4]._Status) {
            // Others is whatever the five percentages leave of 100. plus is 100 minus the weight
            // of every category that found no colour. Example: red 30, green 20, the other three
            // 0, so Others is 50. If no green id is on the board, plus is 80.
            int plus = 100; int Others = 100 - (lstCurrentScreenColors[0] + lstCurrentScreenColors[1] + lstCurrentScreenColors[2] + lstCurrentScreenColors[3] + lstCurrentScreenColors[4]);
            // Slot order is red, green, blue, yellow, purple, others, the same order as the switch
            // on FinalTarget. An empty category gets weight 0 here and its weight is removed from
            // plus below. The six weights always total 100, so plus equals the sum of this array.
            int[] probablityArray = new int[] { (idListRed.Count > 0 ? lstCurrentScreenColors[0] : 0), (idListGreen.Count > 0 ? lstCurrentScreenColors[1] : 0), (idListBlue.Count > 0 ? lstCurrentScreenColors[2] : 0), (idListYellow.Count > 0 ? lstCurrentScreenColors[3] : 0), (idListPurple.Count > 0 ? lstCurrentScreenColors[4] : 0), (idListOther.Count > 0 ? Others : 0) };
            if (idListRed.Count <= 0) { plus -= lstCurrentScreenColors[0]; }
            if (idListGreen.Count <= 0) { plus -= lstCurrentScreenColors[1]; }
            if (idListBlue.Count <= 0) { plus -= lstCurrentScreenColors[2]; }
            if (idListYellow.Count <= 0) { plus -= lstCurrentScreenColors[3]; }
            if (idListPurple.Count <= 0) { plus -= lstCurrentScreenColors[4]; }
            if (idListOther.Count <= 0) { plus -= Others; }

            int FinalTarget = -1;
            if (probablityArray.Length > 0) {
                // Random.Range with two ints returns an int from 0 up to, but not including, plus.
                // The loop rebuilds the running sum of weights 0 to i and stops at the first i
                // whose sum exceeds target. With {30,0,0,0,0,50} and plus 80, target 12 gives 0
                // (red) and target 45 gives 5 (others). A zero-weight slot never wins, because its
                // sum equals the previous slot's sum.
                float target = Random.Range(0, plus);
                for (int i = 0; i < probablityArray.Length; i++) {
                    float offset = 0f;
                    for (int j = i; j >= 0; j--) {
                        offset += probablityArray[j];
                    }
                    if (target < offset) {
                        FinalTarget = i;
                        break;
                    }
                }
            }

            // FinalTarget stays -1 when no running sum exceeds target, for example when every
            // category is empty and every weight is 0. The default case then leaves randomIdList
            // empty, which later yields typeId 1.
            switch (FinalTarget) {
                case 0:
                    randomIdList = idListRed;
                    break;
                case 1:
                    randomIdList = idListGreen;
                    break;
                case 2:
                    randomIdList = idListBlue;
                    break;
                case 3:
                    randomIdList = idListYellow;
                    break;
                case 4:
                    randomIdList = idListPurple;
                    break;
                case 5:
                    randomIdList = idListOther;
                    break;
                default:
                    break;
            }
        } else if (GamePlay.instance.bottomBubbleProbablityList[3]._Status) {
            // Same weighted draw as above, with the five weights read from entry 3's colour fields
            // instead of the screen string.
            int plus = 100; int Others = 100 - (GamePlay.instance.bottomBubbleProbablityList[3]._Red + GamePlay.instance.bottomBubbleProbablityList[3]._Green + GamePlay.instance.bottomBubbleProbablityList[3]._Blue + GamePlay.instance.bottomBubbleProbablityList[3]._Yellow + GamePlay.instance.bottomBubbleProbablityList[3]._Purple);
            int[] probablityArray = new int[] { (idListRed.Count > 0 ? GamePlay.instance.bottomBubbleProbablityList[3]._Red : 0), (idListGreen.Count > 0 ? GamePlay.instance.bottomBubbleProbablityList[3]._Green : 0), (idListBlue.Count > 0 ? GamePlay.instance.bottomBubbleProbablityList[3]._Blue : 0), (idListYellow.Count > 0 ? GamePlay.instance.bottomBubbleProbablityList[3]._Yellow : 0), (idListPurple.Count > 0 ? GamePlay.instance.bottomBubbleProbablityList[3]._Purple : 0), (idListOther.Count > 0 ? Others : 0) };
            if (idListRed.Count <= 0) { plus -= GamePlay.instance.bottomBubbleProbablityList[3]._Red; }
            if (idListGreen.Count <= 0) { plus -= GamePlay.instance.bottomBubbleProbablityList[3]._Green; }
            if (idListBlue.Count <= 0) { plus -= GamePlay.instance.bottomBubbleProbablityList[3]._Blue; }
            if (idListYellow.Count <= 0) { plus -= GamePlay.instance.bottomBubbleProbablityList[3]._Yellow; }
            if (idListPurple.Count <= 0) { plus -= GamePlay.instance.bottomBubbleProbablityList[3]._Purple; }
            if (idListOther.Count <= 0) { plus -= Others; }

            int FinalTarget = -1;
            if (probablityArray.Length > 0) {
                float target = Random.Range(0, plus);
                for (int i = 0; i < probablityArray.Length; i++) {
                    float offset = 0f;
                    for (int j = i; j >= 0; j--) {
                        offset += probablityArray[j];
                    }
                    if (target < offset) {
                        FinalTarget = i;
                        break;
                    }
                }
            }

            switch (FinalTarget) {
                case 0:
                    randomIdList = idListRed;
                    break;
                case 1:
                    randomIdList = idListGreen;
                    break;
                case 2:
                    randomIdList = idListBlue;
                    break;
                case 3:
                    randomIdList = idListYellow;
                    break;
                case 4:
                    randomIdList = idListPurple;
                    break;
                case 5:
                    randomIdList = idListOther;
                    break;
                default:
                    break;
            }
        } else if (GamePlay.instance.bottomBubbleProbablityList[2]._Status && idList2.Count > 0) {
            int[] probablityArray = new int[] { GamePlay.instance.bottomBubbleProbablityList[2]._OnScreen, GamePlay.instance.bottomBubbleProbablityList[2]._OffScreen };
            int FinalTarget = -1;
            if (probablityArray.Length > 0) {
                float target = Random.Range(0, 100);
                for (int i = 0; i < probablityArray.Length; i++) {
                    float offset = 0f;
                    for (int j = i; j >= 0; j--) {
                        offset += probablityArray[j];
                    }
                    if (target < offset) {
                        FinalTarget = i;
                        break;
                    }
                }
            }

            if (FinalTarget != -1) {
                if (FinalTarget == 0) {
                    randomIdList = idList1;
                } else {
                    randomIdList = idList2;
                }
            }
        } else {
            // Covers entry 1, the no-mode fallback, and entry 2 when idList2 is empty.
            randomIdList = idList1;
        }


        // Shuffled so that element 0, read below, is a random member of the chosen list.
        LevelInfo.instance.ShuffleGenericList(randomIdList);

        int typeId;
        // Everything from here to the end of Start runs only when the Block's current typeID is
        // below 7. That includes the static counter increment and the sprite switch, so a ball
        // spawned with a higher type keeps its type and sprites.
        if (GetComponent<Block>().typeID < 7) {
        if (randomIdList.Count > 0) {
            typeId = randomIdList[0];
            // Repeat limit: lastShootIdCounter counts consecutive picks of the same colour. If the
            // previous colour differs, picks 2, 2, 2 set the counter to 1, 2 and 3. At 3, the
            // colour is redrawn from the other colours in rows numbered ACTIVE_ROW or higher, and
            // the counter returns to 1. If no other colour is there, the repeated colour stays and
            // the counter is left as it is.
            if (typeId == GamePlay.instance.lastShootId) {
                GamePlay.instance.lastShootIdCounter += 1;
                if (GamePlay.instance.lastShootIdCounter >= 3) {
                    List<int> newIdList = new List<int>();
                    AddToList addtoIdList = (BubbleManager o) => {
                        int TempId = o._BubbleType;
                        if (o._RowID >= Constants.ACTIVE_ROW && !newIdList.Contains(TempId) && TempId != 0 && TempId != GamePlay.instance.lastShootId && TempId < 7) {
                            newIdList.Add(TempId);
                        }

                        int TempId1 = o._BubbleType2;
                        if (o._RowID >= Constants.ACTIVE_ROW && !newIdList.Contains(TempId1) && TempId1 != 0 && TempId1 != GamePlay.instance.lastShootId && TempId1 < 7) {
                            newIdList.Add(TempId1);
                        }
                    };
                    LevelInfo.instance._BubbleList.ForEach((List<BubbleManager> bManager) => {
                        bManager.ForEach((BubbleManager o) => {
                            addtoIdList(o);
                        });
                    });
                    LevelInfo.instance._BubbleList2.ForEach((List<BubbleManager> bManager) => {
                        bManager.ForEach((BubbleManager o) => {
                            addtoIdList(o);
                        });
                    });
                    if (newIdList.Count > 0) {
                        LevelInfo.instance.ShuffleGenericList(newIdList);
                        typeId = newIdList[0];
                        GamePlay.instance.lastShootIdCounter = 1;
                    }
                }
            } else {
                GamePlay.instance.lastShootIdCounter = 1;
            }
        } else {
            // An empty candidate list, meaning no colours were found or no weighted category was
            // chosen, falls back to type 1.
            typeId = 1;
        }

        // Scripted sequences override the random pick. staticBottomBubbleCounter is checked
        // against three half-open ranges [_Range_From, _Range_To) in order. The first match takes
        // the entry of that range's _Color_Id at position counter - _Range_From. Example: a range
        // from 5 to 8 with the counter at 6 uses _Color_Id[1].
        if (GamePlay.instance.staticBottomBubbleCounter >= GamePlay.instance.staticBottomBubbleProbablityList[0]._Range_From && GamePlay.instance.staticBottomBubbleCounter < GamePlay.instance.staticBottomBubbleProbablityList[0]._Range_To) {
            typeId = GamePlay.instance.staticBottomBubbleProbablityList[0]._Color_Id[GamePlay.instance.staticBottomBubbleCounter - GamePlay.instance.staticBottomBubbleProbablityList[0]._Range_From];
        } else if (GamePlay.instance.staticBottomBubbleCounter >= GamePlay.instance.staticBottomBubbleProbablityList[1]._Range_From && GamePlay.instance.staticBottomBubbleCounter < GamePlay.instance.staticBottomBubbleProbablityList[1]._Range_To) {
            typeId = GamePlay.instance.staticBottomBubbleProbablityList[1]._Color_Id[GamePlay.instance.staticBottomBubbleCounter - GamePlay.instance.staticBottomBubbleProbablityList[1]._Range_From];
        } else if (GamePlay.instance.staticBottomBubbleCounter >= GamePlay.instance.staticBottomBubbleProbablityList[2]._Range_From && GamePlay.instance.staticBottomBubbleCounter < GamePlay.instance.staticBottomBubbleProbablityList[2]._Range_To) {
            typeId = GamePlay.instance.staticBottomBubbleProbablityList[2]._Color_Id[GamePlay.instance.staticBottomBubbleCounter - GamePlay.instance.staticBottomBubbleProbablityList[2]._Range_From];
        }
        // The counter advances once for each ball that reaches this point, whether or not a range
        // matched.
        GamePlay.instance.staticBottomBubbleCounter += 1;

        // After three or more counted unsuccessful moves, BlockForRetention may replace even a
        // scripted colour.
        if (GamePlay.RetentionUnSuccessfullMovesCount >= 3) {
            typeId = BlockForRetention(typeId);
        }

            // Set before the switch, so the next ball's repeat check compares against the final
            // colour, overrides included.
            GamePlay.instance.lastShootId = typeId;
        // Sets the base sprite, the first child's shine sprite and the Block type together. A
        // typeId that matches none of these cases leaves all three unchanged.
        switch (typeId) {
            case (int)BlastableType.BLUE:
                transform.GetComponent<SpriteRenderer>().sprite = ball_blue;
                transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ball_blue_shine;
                transform.GetComponent<Block>().typeID = typeId;
                break;
            case (int)BlastableType.GREEN:
                transform.GetComponent<SpriteRenderer>().sprite = ball_green;
                transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ball_green_shine;
                transform.GetComponent<Block>().typeID = typeId;
                break;
            case (int)BlastableType.RANDOM:
                transform.GetComponent<SpriteRenderer>().sprite = ball_random;
                transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ball_random_shine;
                transform.GetComponent<Block>().typeID = typeId;
                break;
            case (int)BlastableType.RED:
                transform.GetComponent<SpriteRenderer>().sprite = ball_red;
                transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ball_red_shine;
                transform.GetComponent<Block>().typeID = typeId;
                break;
            case (int)BlastableType.VIOLET:
                transform.GetComponent<SpriteRenderer>().sprite = ball_violet;
                transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ball_violet_shine;
                transform.GetComponent<Block>().typeID = typeId;
                break;
            case (int)BlastableType.YELLOW:
                transform.GetComponent<SpriteRenderer>().sprite = ball_yellow;
                transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ball_yellow_shine;
                transform.GetComponent<Block>().typeID = typeId;
                break;
        }
        }
    }

    /// <summary>
    /// Returns a colour from rows numbered ACTIVE_ROW or higher that is not yet in
    /// GamePlay.RetentionUnSuccessfullMovesList, and records it there. Repeated calls therefore
    /// walk through the on-screen colours without repeating one. Once every such colour has been
    /// used, the list is cleared and CurrentId is returned, which restarts the cycle. Example:
    /// on-screen colours {1, 4} and an empty list give 1 or 4 first, then the other, then
    /// CurrentId.
    /// </summary>
    private int BlockForRetention(int CurrentId) {
        List<int> idListOnScreen = new List<int>();
        AddToList addtoIdList = (BubbleManager o) => {
            int TempId = o._BubbleType;
            if (o._RowID >= Constants.ACTIVE_ROW && !idListOnScreen.Contains(TempId) && TempId != 0 && TempId < 7 && !GamePlay.instance.RetentionUnSuccessfullMovesList.Contains(TempId)) {
                idListOnScreen.Add(TempId);
            }

            int TempId1 = o._BubbleType2;
            if (o._RowID >= Constants.ACTIVE_ROW && !idListOnScreen.Contains(TempId1) && TempId1 != 0 && TempId1 < 7 && !GamePlay.instance.RetentionUnSuccessfullMovesList.Contains(TempId1)) {
                idListOnScreen.Add(TempId1);
            }
        };
        LevelInfo.instance._BubbleList.ForEach((List<BubbleManager> bManager) => {
            bManager.ForEach((BubbleManager o) => {
                addtoIdList(o);
            });
        });
        LevelInfo.instance._BubbleList2.ForEach((List<BubbleManager> bManager) => {
            bManager.ForEach((BubbleManager o) => {
                addtoIdList(o);
            });
        });
        if (idListOnScreen.Count > 0) {
            LevelInfo.instance.ShuffleGenericList(idListOnScreen);
            if (!GamePlay.instance.RetentionUnSuccessfullMovesList.Contains(idListOnScreen[0])) {
                GamePlay.instance.RetentionUnSuccessfullMovesList.Add(idListOnScreen[0]);
            }
            return idListOnScreen[0];
        }
        GamePlay.instance.RetentionUnSuccessfullMovesList.Clear();
        return CurrentId;
    }

    /// <summary>
    /// Starts the delayed check only while the GameObject is active, because Unity cannot start a
    /// coroutine on an inactive object.
    /// </summary>
    void OnBecameInvisible() {
        if (gameObject.activeSelf) {
            StartCoroutine(CheckForMatching());
        }
    }
    /// <summary>
    /// Only a ball of type 80 reacts to leaving view. After 0.1 seconds it waits for
    /// GamePlay.checkForMatching with no placed or hit bubble, then destroys itself. For any other
    /// type the coroutine ends at once.
    /// </summary>
    IEnumerator CheckForMatching() {
        if (transform.GetComponent<Block>().typeID == 80) {
            yield return new WaitForSeconds(0.1f);
            yield return StartCoroutine(GamePlay.instance.checkForMatching(null, null, allDestroyableBubbles, allPowerBubbles));
            Destroy(gameObject);
        }
    }
    void onFireInvisible() {
    }
    /// <summary>
    /// OnTriggerEnter is called when the Collider other enters the trigger.
    /// </summary>
    /// <param name="coll">The other Collider involved in this collision.</param>
    void OnTriggerEnter2D(Collider2D coll) {
        // The touched Block's rowID and columnID index the grid chosen by its parent's name:
        // "Board" selects _BubbleList and anything else selects _BubbleList2.
        var triggeredBubbleObj = coll.transform.GetComponent<Block>();
        if (triggeredBubbleObj != null) {
            BubbleManager triggeredBubble;
            if (coll.transform.parent.name == "Board") {
                triggeredBubble = LevelInfo.instance._BubbleList[triggeredBubbleObj.rowID][triggeredBubbleObj.columnID];
            } else {
                triggeredBubble = LevelInfo.instance._BubbleList2[triggeredBubbleObj.rowID][triggeredBubbleObj.columnID];
            }

            // Both reactions need an occupied cell in a row numbered ACTIVE_ROW or higher. A ball
            // not of type 80 sends a type 203 cell to DestroyLeafBubbleFun. A type 80 ball starts
            // isFireBallPowerAffect on any occupied cell it passes, type 203 included.
            if (triggeredBubble._Bubble != null && triggeredBubble._BubbleType == 203 && triggeredBubble._RowID >= Constants.ACTIVE_ROW && transform.GetComponent<Block>().typeID != 80) {
                GamePlay.instance.DestroyLeafBubbleFun(triggeredBubble);
            } else if (transform.GetComponent<Block>().typeID == 80 && triggeredBubble._Bubble != null && triggeredBubble._RowID >= Constants.ACTIVE_ROW) {
                StartCoroutine(GamePlay.instance.isFireBallPowerAffect(triggeredBubble));
            }
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Hitting a board Block starts snapping. The collider is disabled so no further contacts
    /// arrive, the trail child is removed, and AddBallOnBoardCollider runs, with enableIsFire 0.11
    /// seconds later. Hitting the TopBorder layer takes the top-row path, queues enableIsFire at
    /// once and leaves the collider enabled. Contacts with anything else are ignored.
    /// </summary>
    void OnCollisionEnter2D(Collision2D other) {
        if (other.collider.gameObject.GetComponent<Block>() != null) {
            this.gameObject.GetComponent<CircleCollider2D>().enabled = false;
            Destroy(transform.Find("gameplay_ball_trail_purple").gameObject);
            StartCoroutine(AddBallOnBoardCollider(other));
            Invoke("enableIsFire", 0.11f);
        } else if (other.collider.gameObject.layer == LayerMask.NameToLayer("TopBorder")) {
            Destroy(transform.Find("gameplay_ball_trail_purple").gameObject);
            StartCoroutine(AddBallOnTopBoardCollider(other));
            Invoke("enableIsFire", 0);
        }
    }

    /// <summary>
    /// Re-enables the collider and removes this Ball component from the placed bubble, which stops
    /// Ball's collision, trigger and visibility callbacks for it. Unity also calls OnDestroy for a
    /// removed component.
    /// </summary>
    void enableIsFire() {
        this.gameObject.GetComponent<CircleCollider2D>().enabled = true;
        Destroy(transform.GetComponent<Ball>());
    }

    /// <summary>
    /// Appends one empty row to _BubbleList (never to _BubbleList2) and increments RowCount. Each
    /// row's y is the start y minus (BlockRadious + BlockOffset) times its index. Odd rows start
    /// half of |BlockRadious| further right and get 10 cells; even rows get 11. Example: RowCount 3
    /// becomes 4, so new row 3 is odd, with columns 0 to 9 at y = start - 3 * (radius + offset).
    /// </summary>
    void AddNewRow() {

        List<BubbleManager> bubbleList = new List<BubbleManager>();
        LevelInfo.instance.RowCount += 1;
        float x1 = LevelInfo.instance.GetStartPointX();
        float y1 = LevelInfo.instance.GetStartPointY();

        float m_x = x1;
        float m_y = y1;

        int tempRow = LevelInfo.instance.RowCount - 1;//row
        int i = 0; //col
        m_y -= ((LevelInfo.instance.BlockRadious + LevelInfo.instance.BlockOffset) * (LevelInfo.instance.RowCount - 1));

        m_x = tempRow % 2 == 0 ? x1 : x1 + Mathf.Abs(LevelInfo.instance.BlockRadious) / 2;

        for (int j = m_x == x1 ? 0 : 0; j <= (tempRow % 2 == 0 ? 10 : 9); j++) {
            // Each cell starts empty (null GameObject, type 0) and stores its own row, column and
            // position. Placement later copies _PosX and _PosY into the ball's localPosition.
            bubbleList.Add(new BubbleManager(null, m_x, m_y, LevelInfo.instance.RowCount - 1, i, 0));
            m_x += LevelInfo.instance.BlockRadious;
            i += 1;
        }

        LevelInfo.instance._BubbleList.Add(bubbleList);
    }

    /// <summary>
    /// Top-border landing. The ball stops its iTween motion, loses its Rigidbody2D, takes the
    /// "block-&lt;typeID&gt;(Clone)" name and becomes a child of GamePlay's Board. Lookups then
    /// treat it as a _BubbleList bubble.
    /// </summary>
    IEnumerator AddBallOnTopBoardCollider(Collision2D other) {
        iTween.Stop(this.gameObject);
        Destroy(transform.GetComponent<Rigidbody2D>());
        this.gameObject.name = "block-" + this.GetComponent<Block>().typeID + "(Clone)";
        this.transform.SetParent(GamePlay.instance.Board.transform);
        transform.GetComponent<CircleCollider2D>().radius = 0.258f;
        // Only a border at or below world y 0 takes the ball into row 0; a higher border bursts
        // and discards it. If the grid has no rows, row 0 is created first, because the column
        // lookups below index _BubbleList[0].
        if (other.transform.position.y <= 0) {
            BubbleManager current_bubble = null;
            if (LevelInfo.instance._BubbleList.Count == 0) {
                this.AddNewRow();
            }

            // The ball's local x selects a row-0 column from bands 0.5 wide. Anything at or below
            // -2.25 is column 0, (-2.25, -1.75] is column 1, and so on up to column 10 beyond
            // 2.25. Example: x = 0.6 lies in (0.25, 0.75], so column 6. GetSideBlock then moves
            // one column aside if that cell is taken.
            if (transform.localPosition.x <= -2.25f) {
                current_bubble = LevelInfo.instance._BubbleList[0][0];
                current_bubble = GetSideBlock(current_bubble, 0);
            } else if (transform.localPosition.x <= -1.75f && transform.localPosition.x > -2.25f) {
                current_bubble = LevelInfo.instance._BubbleList[0][1];
                current_bubble = GetSideBlock(current_bubble, 1);
            } else if (transform.localPosition.x <= -1.25f && transform.localPosition.x > -1.75f) {
                current_bubble = LevelInfo.instance._BubbleList[0][2];
                current_bubble = GetSideBlock(current_bubble, 2);
            } else if (transform.localPosition.x <= -0.75f && transform.localPosition.x > -1.25f) {
                current_bubble = LevelInfo.instance._BubbleList[0][3];
                current_bubble = GetSideBlock(current_bubble, 3);
            } else if (transform.localPosition.x <= -0.25f && transform.localPosition.x > -0.75f) {
                current_bubble = LevelInfo.instance._BubbleList[0][4];
                current_bubble = GetSideBlock(current_bubble, 4);
            } else if (transform.localPosition.x <= 0.25f && transform.localPosition.x > -0.25f) {
                current_bubble = LevelInfo.instance._BubbleList[0][5];
                current_bubble = GetSideBlock(current_bubble, 5);
            } else if (transform.localPosition.x <= 0.75f && transform.localPosition.x > 0.25f) {
                current_bubble = LevelInfo.instance._BubbleList[0][6];
                current_bubble = GetSideBlock(current_bubble, 6);
            } else if (transform.localPosition.x <= 1.25f && transform.localPosition.x > 0.75f) {
                current_bubble = LevelInfo.instance._BubbleList[0][7];
                current_bubble = GetSideBlock(current_bubble, 7);
            } else if (transform.localPosition.x <= 1.75f && transform.localPosition.x > 1.25f) {
                current_bubble = LevelInfo.instance._BubbleList[0][8];
                current_bubble = GetSideBlock(current_bubble, 8);
            } else if (transform.localPosition.x <= 2.25f && transform.localPosition.x > 1.75f) {
                current_bubble = LevelInfo.instance._BubbleList[0][9];
                current_bubble = GetSideBlock(current_bubble, 9);
            } else if (transform.localPosition.x > 2.25f) {
                current_bubble = LevelInfo.instance._BubbleList[0][10];
                current_bubble = GetSideBlock(current_bubble, 10);
            }

            // The ball becomes the cell's bubble. Cell and Block both record the row, column and
            // type, and the ball snaps to the cell's stored coordinates. It then moves to layer 9
            // with the 0.258 radius used for placed bubbles, and matching runs.
            current_bubble._Bubble = this.gameObject;
            current_bubble._BubbleType = this.GetComponent<Block>().typeID;
            this.GetComponent<Block>().rowID = current_bubble._RowID;
            this.GetComponent<Block>().columnID = current_bubble._ColumnID;
            current_bubble._Bubble.transform.localPosition = new Vector2(current_bubble._PosX, current_bubble._PosY);

            current_bubble._Bubble.layer = 9;
            current_bubble._Bubble.transform.GetComponent<CircleCollider2D>().radius = 0.2580f;
            yield return StartCoroutine(GamePlay.instance.checkForMatching(current_bubble));
        } else {

            Transform ball_blast_particle = null;

            // The burst colour follows the ball's type. RANDOM and any unlisted type reuse the
            // blue burst.
            switch (this.gameObject.GetComponent<Block>().typeID) {
                case (int)BlastableType.BLUE:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                break;
                case (int)BlastableType.GREEN:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_green");
                break;
                case (int)BlastableType.RANDOM:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                break;
                case (int)BlastableType.RED:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_red");
                break;
                case (int)BlastableType.VIOLET:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_purple");
                break;
                case (int)BlastableType.YELLOW:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_yellow");
                break;
                case (int)BlastableType.RAINBOW:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("rainbow_hit");
                break;
                default:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                break;
            }
            // The pooled particle is moved to the ball's position before the ball is destroyed.
            ball_blast_particle.transform.position = this.gameObject.transform.position;

            // callAfterThrow receives the ball's current sprite name before Destroy is requested.
            string lastBubbleSpriteName = this.gameObject.GetComponent<SpriteRenderer>().sprite.name;

            GamePlay.instance.callAfterThrow(lastBubbleSpriteName);

            Destroy(this.gameObject);
            yield return new WaitForSeconds(0f);
        }

    }

    /// <summary>
    /// Board landing. After the same detaching steps as the top-border path, the ball is reparented
    /// under the hit bubble's parent, so it joins that bubble's board. DrawLine3.lastTrajectNormal
    /// supplies xDiff and yDiff, which choose the neighbour of the hit bubble that receives the
    /// ball. centerGap 0.3 is the yDiff band treated as a side hit.
    /// </summary>
    IEnumerator AddBallOnBoardCollider(Collision2D other) {

        iTween.Stop(this.gameObject);
        Destroy(transform.GetComponent<Rigidbody2D>());
        this.gameObject.name = "block-" + this.GetComponent<Block>().typeID + "(Clone)";
        this.transform.SetParent(other.collider.transform.parent.transform);
        transform.GetComponent<CircleCollider2D>().radius = 0.258f;
        float centerGap = 0.3f;
        float xDiff = DrawLine3.lastTrajectNormal.x;
        float yDiff = DrawLine3.lastTrajectNormal.y;

        BubbleManager current_bubble = null;
        BubbleManager collided_bubble = null;
        // Stored in the field so that GetAdjecentBlock reads the same grid as the lookups here.
        parentBoardName = other.collider.transform.parent.name;
        if (parentBoardName == "Board") {
            collided_bubble = LevelInfo.instance._BubbleList[other.collider.gameObject.GetComponent<Block>().rowID][other.collider.gameObject.GetComponent<Block>().columnID];
        } else {
            collided_bubble = LevelInfo.instance._BubbleList2[other.collider.gameObject.GetComponent<Block>().rowID][other.collider.gameObject.GetComponent<Block>().columnID];
        }

        // The ball is placed only where the mode allows it. Mode 1 needs the hit row to be at
        // least ACTIVE_ROW - 1, and any mode qualifies while objectivesCountList[6] is positive.
        // Mode 2 takes rows 2 to 14 with columns 1 to 13 in even rows and 1 to 12 in odd rows.
        // Mode 3 takes rows 2 to 34 with columns 1 to 29 or 1 to 28. Any other hit falls to the
        // final else, which bursts the ball.
        if ((Constants.GAME_MODE == 1 && collided_bubble._RowID >= Constants.ACTIVE_ROW - 1) ||
            GamePlay.instance.objectivesCountList[6] > 0 ||
            (Constants.GAME_MODE == 2 && collided_bubble._RowID > 1 && collided_bubble._RowID <= 14 && (collided_bubble._ColumnID > 0 && collided_bubble._ColumnID < (collided_bubble._RowID % 2 == 0 ? 14 : 13))) ||
            (Constants.GAME_MODE == 3 && collided_bubble._RowID > 1 && collided_bubble._RowID <= 34 && (collided_bubble._ColumnID > 0 && collided_bubble._ColumnID < (collided_bubble._RowID % 2 == 0 ? 30 : 29)))) {
            // A hit on the last existing row makes the downward branches call AddNewRow before
            // they index row + 1, so that row exists.
            bool isLastRowHit = false;
            if (collided_bubble._RowID == LevelInfo.instance.RowCount - 1) {
                isLastRowHit = true;
            }

            // In even rows the lower neighbours are (row+1, col-1) and (row+1, col), and the upper
            // ones are (row-1, col-1) and (row-1, col). A yDiff at or below -centerGap aims below,
            // one above +centerGap aims above, and anything in between is a side hit. The sign of
            // xDiff picks left or right.
            if (collided_bubble._RowID % 2 == 0) {
                // Below-left. Column 0 has no lower-left cell, so the ball goes to (row+1, 0).
                // Otherwise an empty or type 203 lower-left cell is taken. If that cell is filled,
                // xDiff of -0.5 or more picks (row+1, col) and a flatter angle picks the left cell
                // (row, col-1). Example: column 4, lower-left filled, xDiff -0.3 gives (row+1, 4).
                if ((xDiff <= 0f && yDiff <= -centerGap)) {
                    if (isLastRowHit) {
                        this.AddNewRow();
                    }

                    if (collided_bubble._ColumnID == 0) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        }


                    } else if (GetAdjecentBlock(collided_bubble, 0) == null || GetAdjecentBlock(collided_bubble, 0).GetComponent<Block>().typeID == 203) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID - 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID - 1];
                        }

                    }
                    else if (xDiff >= -0.5f) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        }

                    } else {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                        }

                    }
                }

                else if ((xDiff > 0f && yDiff <= -centerGap)) {
                    if (isLastRowHit) {
                        this.AddNewRow();
                    }

                    if (collided_bubble._ColumnID == LevelInfo.instance.global_col_limit) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID - 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID - 1];
                        }

                    } else if (GetAdjecentBlock(collided_bubble, 3) == null || GetAdjecentBlock(collided_bubble, 3).GetComponent<Block>().typeID == 203) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        }

                    }
                    else if (xDiff <= 0.5f) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID - 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID - 1];
                        }

                    } else {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                        }

                    }
                }
                else if ((xDiff <= 0f && yDiff > centerGap)) {
                    if (collided_bubble._ColumnID == 0) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                        }

                    } else {
                        if (collided_bubble._RowID != 0 && (GetAdjecentBlock(collided_bubble, 2) == null || GetAdjecentBlock(collided_bubble, 2).GetComponent<Block>().typeID == 203)) {
                            if (parentBoardName == "Board") {
                                current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID - 1];
                            } else {
                                current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID - 1];
                            }

                        }
                        else if (collided_bubble._RowID != 0 && xDiff >= -0.5f) {
                            if (parentBoardName == "Board") {
                                current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                            } else {
                                current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                            }

                        } else {
                            if (parentBoardName == "Board") {
                                current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                            } else {
                                current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                            }

                        }
                    }
                }
                else if ((xDiff > 0f && yDiff > centerGap)) {
                    if (collided_bubble._ColumnID == LevelInfo.instance.global_col_limit) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID - 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID - 1];
                        }

                    } else {
                        if (collided_bubble._RowID != 0 && (GetAdjecentBlock(collided_bubble, 5) == null || GetAdjecentBlock(collided_bubble, 5).GetComponent<Block>().typeID == 203)) {
                            if (parentBoardName == "Board") {
                                current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                            } else {
                                current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                            }

                        }
                        else if (collided_bubble._RowID != 0 && xDiff <= 0.5f) {
                            if (parentBoardName == "Board") {
                                current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID - 1];
                            } else {
                                current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID - 1];
                            }

                        } else {
                            if (parentBoardName == "Board") {
                                current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                            } else {
                                current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                            }

                        }
                    }
                }
                else if (xDiff <= 0f) {
                    if (GetAdjecentBlock(collided_bubble, 1) == null || GetAdjecentBlock(collided_bubble, 1).GetComponent<Block>().typeID == 203) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                        }

                    }
                    else if (yDiff <= 0) {
                        if (isLastRowHit) {
                            this.AddNewRow();
                        }
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID - 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID - 1];
                        }

                    } else {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID - 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID - 1];
                        }

                    }
                }
                else {
                    if (GetAdjecentBlock(collided_bubble, 4) == null || GetAdjecentBlock(collided_bubble, 4).GetComponent<Block>().typeID == 203) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                        }

                    }
                    else if (yDiff <= 0) {
                        if (isLastRowHit) {
                            this.AddNewRow();
                        }
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        }

                    } else {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                        }

                    }
                }

            } else {
                // Below-left on an odd row. An empty or type 203 (row+1, col) is used first.
                // Otherwise xDiff of -0.5 or more picks (row+1, col+1) and a flatter angle picks
                // the left cell. The even row below has one more column, so both lower indices
                // fall inside it.
                if (xDiff <= 0f && yDiff <= -centerGap) {
                    if (isLastRowHit) {
                        this.AddNewRow();
                    }

                    if (GetAdjecentBlock(collided_bubble, 0) == null || GetAdjecentBlock(collided_bubble, 0).GetComponent<Block>().typeID == 203) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        }

                    }
                    else if (xDiff >= -0.5f) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID + 1];
                        }

                    } else {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                        }

                    }
                }
                else if ((xDiff > 0f && yDiff <= -centerGap)) {
                    if (isLastRowHit) {
                        this.AddNewRow();
                    }

                    if (GetAdjecentBlock(collided_bubble, 3) == null || GetAdjecentBlock(collided_bubble, 3).GetComponent<Block>().typeID == 203) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID + 1];
                        }

                    }
                    else if (xDiff <= 0.5f) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        }

                    } else {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                        }

                    }
                }
                else if ((xDiff <= 0f && yDiff > centerGap)) {
                    if (GetAdjecentBlock(collided_bubble, 2) == null || GetAdjecentBlock(collided_bubble, 2).GetComponent<Block>().typeID == 203) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                        }

                    }
                    else if (xDiff >= -0.5f) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID + 1];
                        }

                    } else {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                        }

                    }
                }
                else if ((xDiff > 0f && yDiff > centerGap)) {
                    if (GetAdjecentBlock(collided_bubble, 5) == null || GetAdjecentBlock(collided_bubble, 5).GetComponent<Block>().typeID == 203) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID + 1];
                        }

                    }
                    else if (xDiff <= 0.5f) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                        }

                    } else {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                        }

                    }
                }
                else if (xDiff <= 0f) {
                    if (collided_bubble._ColumnID == 0) {
                        if (isLastRowHit) {
                            this.AddNewRow();
                        }
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        }

                    } else if (GetAdjecentBlock(collided_bubble, 1) == null || GetAdjecentBlock(collided_bubble, 1).GetComponent<Block>().typeID == 203) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID - 1];
                        }

                    }
                    else if (yDiff <= 0) {
                        if (isLastRowHit) {
                            this.AddNewRow();
                        }

                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID];
                        }

                    } else {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID];
                        }

                    }
                }

                else {
                    if (collided_bubble._ColumnID == (LevelInfo.instance.global_col_limit - 1)) {
                        if (isLastRowHit) {
                            this.AddNewRow();
                        }
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID + 1];
                        }

                    } else if (GetAdjecentBlock(collided_bubble, 4) == null || GetAdjecentBlock(collided_bubble, 4).GetComponent<Block>().typeID == 203) {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID][collided_bubble._ColumnID + 1];
                        }

                    }
                    else if (yDiff <= 0) {
                        if (isLastRowHit) {
                            this.AddNewRow();
                        }

                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID + 1][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID + 1][collided_bubble._ColumnID + 1];
                        }

                    } else {
                        if (parentBoardName == "Board") {
                            current_bubble = LevelInfo.instance._BubbleList[collided_bubble._RowID - 1][collided_bubble._ColumnID + 1];
                        } else {
                            current_bubble = LevelInfo.instance._BubbleList2[collided_bubble._RowID - 1][collided_bubble._ColumnID + 1];
                        }

                    }
                }
            }

            // A type 203 bubble in the chosen cell is destroyed and the cell cleared, so the ball
            // takes its place. The neighbour tests above treat that same type as free.
            if (current_bubble._Bubble != null && current_bubble._BubbleType == 203) {
                Debug.LogError("current Bubble Type 203===" + current_bubble._BubbleType);
                Destroy(current_bubble._Bubble);
                current_bubble._Bubble = null;
            }

            // If the chosen cell is still occupied, the ball is not placed. The hit bubble gets
            // layer 9 and the 0.258 radius unless it is type 205. callAfterThrow then receives the
            // ball's sprite name, and the ball is destroyed with no particle burst.
            if (parentBoardName == "Board" ? LevelInfo.instance._BubbleList[current_bubble._RowID][current_bubble._ColumnID]._Bubble != null : LevelInfo.instance._BubbleList2[current_bubble._RowID][current_bubble._ColumnID]._Bubble != null) {
                if (collided_bubble._BubbleType != 205) {
                    collided_bubble._Bubble.layer = 9;
                    collided_bubble._Bubble.transform.GetComponent<CircleCollider2D>().radius = 0.258f;
                }
                string collidedBubbleSpriteName = this.gameObject.GetComponent<SpriteRenderer>().sprite.name;

                GamePlay.instance.callAfterThrow(collidedBubbleSpriteName);

                Destroy(this.gameObject);
            }
            else {
                // The cell's previous type is tested before it is overwritten. For 99, 98, 97, 96,
                // 95 or 94 the else branch runs; it differs only in passing true as the last
                // argument to checkForMatching.
                if (current_bubble._BubbleType != 99 && current_bubble._BubbleType != 98 && current_bubble._BubbleType != 97 && current_bubble._BubbleType != 96 && current_bubble._BubbleType != 95 && current_bubble._BubbleType != 94) {
                    current_bubble._Bubble = this.gameObject;
                    current_bubble._BubbleType = this.GetComponent<Block>().typeID;
                    this.GetComponent<Block>().rowID = current_bubble._RowID;
                    this.GetComponent<Block>().columnID = current_bubble._ColumnID;
                    current_bubble._Bubble.transform.localPosition = new Vector2(current_bubble._PosX, current_bubble._PosY);
                    current_bubble._Bubble.layer = 9;

                    // A type 205 hit bubble keeps its layer and radius. DrawLine3.lastTrajectBall,
                    // when set, moves to layer 9 instead.
                    if (collided_bubble._BubbleType != 205) {
                        collided_bubble._Bubble.layer = 9;
                    } else {
                        if (DrawLine3.lastTrajectBall != null) {
                            DrawLine3.lastTrajectBall.layer = 9;
                        }
                    }

                    current_bubble._Bubble.transform.GetComponent<CircleCollider2D>().radius = 0.258f;
                    if (collided_bubble._BubbleType != 205) {
                        collided_bubble._Bubble.transform.GetComponent<CircleCollider2D>().radius = 0.258f;
                    }

                    // In mode 3 the hit bubble's parent Rigidbody2D is pushed with force 500 along
                    // the direction from the placed ball toward the hit bubble.
                    if (Constants.GAME_MODE == 3) {
                        var rb = other.collider.transform.parent.GetComponent<Rigidbody2D>();
                        var dir = (current_bubble._Bubble.transform.position - collided_bubble._Bubble.transform.position).normalized;
                        rb.AddForce(-(dir * 500));
                    }

                    // Rotate receives the world positions of the hit bubble and of the ball after
                    // it has snapped into its cell.
                    LockLevelRounded.Instance.Rotate(other.collider.transform.position, transform.position);

                    // The coroutine waits until matching finishes for both the new cell and the
                    // hit cell.
                    yield return StartCoroutine(GamePlay.instance.checkForMatching(current_bubble, collided_bubble));

                } else {
                    current_bubble._Bubble = this.gameObject;
                    current_bubble._BubbleType = this.GetComponent<Block>().typeID;
                    this.GetComponent<Block>().rowID = current_bubble._RowID;
                    this.GetComponent<Block>().columnID = current_bubble._ColumnID;
                    current_bubble._Bubble.transform.localPosition = new Vector2(current_bubble._PosX, current_bubble._PosY);
                    current_bubble._Bubble.layer = 9;


                    if (collided_bubble._BubbleType != 205) {
                        collided_bubble._Bubble.layer = 9;
                    } else {
                        if (DrawLine3.lastTrajectBall != null) {
                            DrawLine3.lastTrajectBall.layer = 9;
                        }
                    }

                    current_bubble._Bubble.transform.GetComponent<CircleCollider2D>().radius = 0.258f;
                    if (collided_bubble._BubbleType != 205) {
                        collided_bubble._Bubble.transform.GetComponent<CircleCollider2D>().radius = 0.258f;
                    }

                    if (Constants.GAME_MODE == 3) {
                        var rb = other.collider.transform.parent.GetComponent<Rigidbody2D>();
                        var dir = (current_bubble._Bubble.transform.position - collided_bubble._Bubble.transform.position).normalized;
                        rb.AddForce(-(dir * 500));
                    }

                    LockLevelRounded.Instance.Rotate(other.collider.transform.position, transform.position);

                    yield return StartCoroutine(GamePlay.instance.checkForMatching(current_bubble, collided_bubble, null, null, true));
                }
            }

        } else {
            // Rejected hit: the hit bubble still gets layer 9 and the 0.258 radius. A burst plays
            // at the ball, callAfterThrow runs with the ball's sprite name, and the ball is
            // destroyed after a 0.01 second wait.
            collided_bubble._Bubble.layer = 9;
            collided_bubble._Bubble.transform.GetComponent<CircleCollider2D>().radius = 0.258f;
            Transform ball_blast_particle = null;
            switch (this.gameObject.GetComponent<Block>().typeID) {
                case (int)BlastableType.BLUE:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                break;
                case (int)BlastableType.GREEN:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_green");
                break;
                case (int)BlastableType.RANDOM:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                break;
                case (int)BlastableType.RED:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_red");
                break;
                case (int)BlastableType.VIOLET:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_purple");
                break;
                case (int)BlastableType.YELLOW:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_yellow");
                break;
                case (int)BlastableType.RAINBOW:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("rainbow_hit");
                break;
                default:
                ball_blast_particle = ParticleSpawner.ParticlePool.Spawn("gameplay_bubble_blast_blue");
                break;
            }
            ball_blast_particle.transform.position = this.gameObject.transform.position;

            string collidedBubbleSpriteName = this.gameObject.GetComponent<SpriteRenderer>().sprite.name;
            GamePlay.instance.callAfterThrow(collidedBubbleSpriteName);

            yield return new WaitForSeconds(0.01f);

            Destroy(this.gameObject);
        }

    }

    /// <summary>
    /// Returns true as soon as one of the six hex neighbours passes isPower, using the same parity
    /// offsets as placement. Even rows check col-1 and col in the rows above and below; odd rows
    /// check col and col+1. The order is below, same row, then above, stopping at the first match.
    /// </summary>
    private bool isPowerDetected(BubbleManager bubble) {
        if (bubble._RowID % 2 == 0) {
            if (isPower(bubble, bubble._RowID + 1, bubble._ColumnID)) {
                return true;
            } else if (isPower(bubble, bubble._RowID + 1, bubble._ColumnID - 1)) {
                return true;
            } else if (isPower(bubble, bubble._RowID, bubble._ColumnID + 1)) {
                return true;
            } else if (isPower(bubble, bubble._RowID, bubble._ColumnID - 1)) {
                return true;
            } else if (isPower(bubble, bubble._RowID - 1, bubble._ColumnID)) {
                return true;
            } else if (isPower(bubble, bubble._RowID - 1, bubble._ColumnID - 1)) {
                return true;
            }
        } else {
            if (isPower(bubble, bubble._RowID + 1, bubble._ColumnID)) {
                return true;
            } else if (isPower(bubble, bubble._RowID + 1, bubble._ColumnID + 1)) {
                return true;
            } else if (isPower(bubble, bubble._RowID, bubble._ColumnID + 1)) {
                return true;
            } else if (isPower(bubble, bubble._RowID, bubble._ColumnID - 1)) {
                return true;
            } else if (isPower(bubble, bubble._RowID - 1, bubble._ColumnID)) {
                return true;
            } else if (isPower(bubble, bubble._RowID - 1, bubble._ColumnID + 1)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Out-of-range coordinates return false instead of indexing. The row must exist in the grid of
    /// the bubble's own board. The column must lie in 0 to global_col_limit for even rows, or 0 to
    /// global_col_limit - 1 for odd rows. An occupied cell counts when its type is 14 or 16, or
    /// when its GameObject name contains "block-151(Clone)".
    /// </summary>
    private bool isPower(BubbleManager bubble, int rowID, int colID) {
        if (rowID >= 0 && rowID <= (bubble._Bubble.transform.parent.name == "Board" ? LevelInfo.instance._BubbleList.Count : LevelInfo.instance._BubbleList2.Count) - 1) {
            if ((rowID % 2 == 0 && colID >= 0 && colID <= LevelInfo.instance.global_col_limit) || (rowID % 2 == 1 && colID >= 0 && colID <= LevelInfo.instance.global_col_limit - 1)) {
                BubbleManager temp = (bubble._Bubble.transform.parent.name == "Board" ? LevelInfo.instance._BubbleList[rowID][colID] : LevelInfo.instance._BubbleList2[rowID][colID]);
                if (temp._Bubble != null) {
                    if (temp._BubbleType == 14 || temp._BubbleType == 16 || temp._Bubble.name.Contains("block-151(Clone)")) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Side numbers are 0 lower-left, 1 left, 2 upper-left, 3 lower-right, 4 right, 5 upper-right
    /// and 6 the cell itself. Side 6 has a case only for even rows; odd rows return null for it.
    /// Returns the GameObject in that cell, or null if the cell is empty. Only the given bubble's
    /// own row and column are range-checked. Precondition: the requested neighbour must exist in
    /// the grid.
    /// </summary>
    private GameObject GetAdjecentBlock(BubbleManager bubble, int side) {
        GameObject temp = null;
        if (bubble._RowID >= 0 && bubble._RowID < (parentBoardName == "Board" ? LevelInfo.instance._BubbleList.Count : LevelInfo.instance._BubbleList2.Count) && ((bubble._RowID % 2 == 0 && bubble._ColumnID >= 0 && bubble._ColumnID <= LevelInfo.instance.global_col_limit) || (bubble._RowID % 2 == 1 && bubble._ColumnID >= 0 && bubble._ColumnID <= LevelInfo.instance.global_col_limit - 1))) {
            if (bubble._RowID % 2 == 0) {
                switch (side) {
                    case 0:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID + 1][bubble._ColumnID - 1]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID + 1][bubble._ColumnID - 1]._Bubble;
                    }

                    break;
                    case 1:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID][bubble._ColumnID - 1]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID][bubble._ColumnID - 1]._Bubble;
                    }

                    break;
                    case 2:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID - 1][bubble._ColumnID - 1]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID - 1][bubble._ColumnID - 1]._Bubble;
                    }

                    break;
                    case 3:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID + 1][bubble._ColumnID]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID + 1][bubble._ColumnID]._Bubble;
                    }

                    break;
                    case 4:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID][bubble._ColumnID + 1]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID][bubble._ColumnID + 1]._Bubble;
                    }

                    break;
                    case 5:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID - 1][bubble._ColumnID]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID - 1][bubble._ColumnID]._Bubble;
                    }

                    break;
                    case 6:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID][bubble._ColumnID]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID][bubble._ColumnID]._Bubble;
                    }

                    break;
                }
            } else {
                switch (side) {
                    case 0:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID + 1][bubble._ColumnID]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID + 1][bubble._ColumnID]._Bubble;
                    }

                    break;
                    case 1:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID][bubble._ColumnID - 1]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID][bubble._ColumnID - 1]._Bubble;
                    }

                    break;
                    case 2:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID - 1][bubble._ColumnID]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID - 1][bubble._ColumnID]._Bubble;
                    }

                    break;
                    case 3:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID + 1][bubble._ColumnID + 1]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID + 1][bubble._ColumnID + 1]._Bubble;
                    }

                    break;
                    case 4:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID][bubble._ColumnID + 1]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID][bubble._ColumnID + 1]._Bubble;
                    }

                    break;
                    case 5:
                    if (parentBoardName == "Board") {
                        temp = LevelInfo.instance._BubbleList[bubble._RowID - 1][bubble._ColumnID + 1]._Bubble;
                    } else {
                        temp = LevelInfo.instance._BubbleList2[bubble._RowID - 1][bubble._ColumnID + 1]._Bubble;
                    }

                    break;
                }
            }
        } else {
            return null;
        }
        return temp;
    }

    /// <summary>
    /// Used for row 0 from the top border. If the chosen cell already holds a bubble, the ball
    /// moves one column right when its local x is at or past the cell's _PosX, and one column left
    /// otherwise. Only one step is taken, and the new cell is not checked.
    /// </summary>
    private BubbleManager GetSideBlock(BubbleManager b, int index) {
        if ((GetAdjecentBlock(b, 6) as GameObject) != null) {
            if (base.transform.localPosition.x >= b._PosX) {
                b = LevelInfo.instance._BubbleList[0][index + 1];
            } else {
                b = LevelInfo.instance._BubbleList[0][index - 1];
            }
        }

        return b;
    }

    /// <summary>
    /// Recursive flood fill over cells of type 99, 98, 97, 96, 95 or 94 that connect through
    /// neighbours of those same types. Results collect in allConnectedBubbles. The Contains test
    /// before recursing prevents revisits, so recursion ends once every reachable cell is listed.
    /// Only _BubbleList is searched.
    /// </summary>
    private void GetMovableBlocks(BubbleManager bubble, ref List<BubbleManager> allConnectedBubbles) {
        List<BubbleManager> adjacentBlocks = new List<BubbleManager>();

        if (bubble._RowID % 2 == 0) {
            GetBlock(bubble._RowID - 1, bubble._ColumnID, ref adjacentBlocks);
            GetBlock(bubble._RowID - 1, bubble._ColumnID - 1, ref adjacentBlocks);
            GetBlock(bubble._RowID + 1, bubble._ColumnID, ref adjacentBlocks);
            GetBlock(bubble._RowID + 1, bubble._ColumnID - 1, ref adjacentBlocks);
            GetBlock(bubble._RowID, bubble._ColumnID + 1, ref adjacentBlocks);
            GetBlock(bubble._RowID, bubble._ColumnID - 1, ref adjacentBlocks);
        } else {
            GetBlock(bubble._RowID - 1, bubble._ColumnID, ref adjacentBlocks);
            GetBlock(bubble._RowID - 1, bubble._ColumnID + 1, ref adjacentBlocks);
            GetBlock(bubble._RowID + 1, bubble._ColumnID, ref adjacentBlocks);
            GetBlock(bubble._RowID + 1, bubble._ColumnID + 1, ref adjacentBlocks);
            GetBlock(bubble._RowID, bubble._ColumnID + 1, ref adjacentBlocks);
            GetBlock(bubble._RowID, bubble._ColumnID - 1, ref adjacentBlocks);
        }

        foreach (BubbleManager block in adjacentBlocks) {
            if (!allConnectedBubbles.Contains(block)) {
                allConnectedBubbles.Add(block);

                GetMovableBlocks(block, ref allConnectedBubbles);
            }

        }
    }

    /// <summary>
    /// Adds the cell at (rowID, colID) when it lies inside _BubbleList under the parity-dependent
    /// column limit and its type is 99, 98, 97, 96, 95 or 94. Only the type is checked, not whether
    /// the cell holds a GameObject.
    /// </summary>
    void GetBlock(int rowID, int colID, ref List<BubbleManager> adjacentBlocks) {
        if (rowID >= 0 && rowID <= LevelInfo.instance._BubbleList.Count - 1) {
            if ((rowID % 2 == 0 && colID >= 0 && colID <= LevelInfo.instance.global_col_limit) || (rowID % 2 == 1 && colID >= 0 && colID <= LevelInfo.instance.global_col_limit - 1)) {
                BubbleManager temp = LevelInfo.instance._BubbleList[rowID][colID];
                if (temp._BubbleType == 99 || temp._BubbleType == 98 || temp._BubbleType == 97 || temp._BubbleType == 96 || temp._BubbleType == 95 || temp._BubbleType == 94) {
                    adjacentBlocks.Add(temp);
                }
            }
        }
    }

    /// <summary>
    /// When a ball of type above 70 is destroyed, it triggers "Ooo" on the cookieMan Animator. This
    /// needs GamePlay_UI.OnFireId positive, GamePlay still present, objectivesCountList[4]
    /// positive, a "block-35(Clone)" child under the Board, and MovesCount above 3. The
    /// GamePlay.instance null test comes before any GamePlay field is read. This also runs when
    /// enableIsFire removes the component.
    /// </summary>
    void OnDestroy() {
        if (GetComponent<Block>().typeID > 70 && GamePlay_UI.OnFireId > 0 && GamePlay.instance != null && GamePlay.instance.objectivesCountList[4] > 0 && GamePlay.instance.Board.transform.Find("block-35(Clone)") && LevelInfo.instance.MovesCount > 3) {
            GamePlay.instance.Board.transform.Find("block-35(Clone)/CookieManParent/cookieMan").GetComponent<Animator>().SetTrigger("Ooo");
        }
    }

    #endregion
}
