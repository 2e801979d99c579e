using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The per-level leaderboard screen's look, which each LeaderBoardContainer row reads through its
/// screenObj: the local player's row background, and per place the rank colour, avatar frame,
/// score colour and score background. Indexes 0 to 2 are ranks 1 to 3, index 3 is every lower
/// rank, and index 4 of the frame, score colour and score background lists is the local player.
/// </summary>
public class LeaderBoardScreen : MonoBehaviour
{
    public Sprite UserContainerBG;

    public List<Color> lst_rankColor = new List<Color>();
    public List<Sprite> lst_userFrame = new List<Sprite>();
    public List<Color> lst_scoreColor = new List<Color>();
    public List<Sprite> lst_scoreBG = new List<Sprite>();

    public Color currentUserName;
    public Color normalUserName;
}
