using System.Collections.Generic;

/// <summary>
/// One scheme of GamePlay.bottomBubbleProbablityList, read from the level file. Ball.Start picks
/// the colour of each new cannon bubble with the first scheme whose _Status is on (index 4 first,
/// then 3, 2, 1): 4 takes per-screen colour odds from _lstScreens[Constants.CURRENT_SCREEN]
/// ("red,green,blue,yellow,purple"), 3 fixed colour odds, 2 on-screen against off-screen odds.
/// </summary>
public class BottomBubbleProbablity
{
    public bool _Status;
    public bool _isRandom;
    public int _Red, _Green, _Blue, _Yellow, _Purple;
    public int _OnScreen, _OffScreen;
    public List<string> _lstScreens = new List<string>();
}

/// <summary>
/// One fixed run of cannon colours in GamePlay.staticBottomBubbleProbablityList: the bubbles
/// numbered _Range_From to _Range_To - 1 (GamePlay.staticBottomBubbleCounter) take their colour
/// from _Color_Id in order.
/// </summary>
public class StaticBottomBubbleProbablity
{
    public int _Range_From, _Range_To;
    public List<int> _Color_Id;
}
