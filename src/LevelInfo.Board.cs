/*
 * Reading a level and building its board. GetLevelData finds the level's XML (a tournament level,
 * a downloaded episode level, the level designer's file, a difficulty variant or the plain
 * Resources level), reads it into LevelInfo and GamePlay's lists, and SetupBoard /
 * SetupBoardForGhost / SetupBoardForPhysicsMove lay its rows of block ids out on the staggered
 * board as BubbleManager slots with "block-<id>" bubbles.
 *
 * The level file (what the level designer saves):
 * <Level>
 *   <Level-Main>
 *     <MovesCount>20</MovesCount>
 *     <UsedIDs>1,2,4</UsedIDs>                     the colours of the level (1 blue, 2 green, 4 red, 5 violet, 6 yellow)
 *     <Stars>1000,2000,3000</Stars>                scores for 1, 2 and 3 stars (optional)
 *     <OnFire>true,false,false</OnFire>            the fire power on offer (read by the Boost screen)
 *     <OnFireProb>40,30,30,0,0,0</OnFireProb>      odds of fire ball, bomb, stripe, then their caps (optional)
 *     <Objectives>true,false,...</Objectives>      11 goals, by objective index
 *     <ObjectivesCount>1,0,...</ObjectivesCount>   11 targets
 *     <BottomBubbleProbablity>                     how the cannon picks colours (optional)
 *       <Probablity Status="false"/>
 *       <Probablity Status="true"/>                              colours on screen
 *       <Probablity Status="false" OnScreen="70" OffScreen="30"/>
 *       <Probablity Status="false" Red="20" Green="20" Blue="20" Yellow="20" Purple="20"/>
 *       <Probablity Status="false" IsRandom="false"><Screen>20,20,20,20,20</Screen></Probablity>
 *     </BottomBubbleProbablity>
 *     <StaticBottomBubbleProbablity>               fixed cannon colours for shots From..To-1 (optional)
 *       <Range From="1" To="4">7,8,7</Range>
 *     </StaticBottomBubbleProbablity>
 *     <SpiderProb1>0,0,0,0,0</SpiderProb1>         per colour 1, 2, 4, 5, 6 (optional)
 *     <SpiderProb2>0,0,0,0,0</SpiderProb2>         per random colour 7..11 (optional)
 *     <Boss2Health>...18 numbers...</Boss2Health>  (optional)
 *     <Blocks><Row>1,1,2,...</Row>...</Blocks>     one Blocks per screen; even rows 11 ids, odd rows 10
 *   </Level-Main>
 * </Level>
 * Block ids: 0 empty, 1-6 colours, 7-12 "random colour k" (the level's k-th colour, usedIDs being
 * shuffled for each play), 31 a random colour per bubble, any other id its own "block-<id>" bubble.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public partial class LevelInfo : MonoBehaviour
{
	/// <summary>Board-local y of row 0, fixed when the board is built (AddNewRow in Ball places new rows from it).</summary>
	private float startPointY;
	/// <summary>Rows of one screen of the level file; ghost and physics levels keep all their screens in BlockDataForGhost.</summary>
	private int screenRowCount;
	private const int GhostBoardRows = 16;
	private const int PhysicsBoardRows = 36;

	public float GetStartPointX()
	{
		return -(global_col_limit * BlockRadious) / 2f;
	}

	public float GetStartPointY()
	{
		return startPointY;
	}

	/// <summary>
	/// Reads the current level (UserProfile.CurrentLevel) into the board data, the moves, the colours
	/// and GamePlay's goal and probability lists.
	/// </summary>
	public void GetLevelData()
	{
		XDocument xDocLevel = GetLevelDocument(UserProfile.CurrentLevel);
		XElement levelMain = xDocLevel.Root.Element("Level-Main");

		MovesCount = int.Parse(levelMain.Element("MovesCount").Value);
		usedIDs = levelMain.Element("UsedIDs").Value.Split(',').Select(int.Parse).ToList();
		ShuffleGenericList(usedIDs);
		Colors = usedIDs.Count;

		BlockDataForGhost.Clear();
		List<XElement> screens = levelMain.Elements("Blocks").ToList();
		foreach (XElement screen in screens)
		{
			foreach (XElement row in screen.Elements("Row"))
			{
				BlockDataForGhost.Add(row.Value.Split(',').Select(int.Parse).ToList());
			}
		}
		screenRowCount = screens[0].Elements("Row").Count();
		BlockData = BlockDataForGhost.GetRange(0, screenRowCount);
		RowCount = screenRowCount;
		ColumnCount = BlockData[0].Count;

		GamePlay.instance.objectivesList = levelMain.Element("Objectives").Value.Split(',').Select(bool.Parse).ToList();
		GamePlay.instance.objectivesCountListStatic = ReadIntList(levelMain, "ObjectivesCount", 11);
		GamePlay.instance.objectivesCountList = new List<int>(GamePlay.instance.objectivesCountListStatic);
		GamePlay.instance.StarsList = ReadIntList(levelMain, "Stars", 0);
		GamePlay.instance.OnFireProbList = ReadIntList(levelMain, "OnFireProb", 6);
		GamePlay.instance.SpiderProb1List = ReadIntList(levelMain, "SpiderProb1", 5);
		GamePlay.instance.SpiderProb2List = ReadIntList(levelMain, "SpiderProb2", 5);
		GamePlay.instance.boss2HealthList = levelMain.Element("Boss2Health") == null ? new List<float>() : levelMain.Element("Boss2Health").Value.Split(',').Select(float.Parse).ToList();

		List<XElement> probablities = levelMain.Elements("BottomBubbleProbablity").Elements("Probablity").ToList();
		GamePlay.instance.bottomBubbleProbablityList = new List<BottomBubbleProbablity>();
		for (int i = 0; i < 5; i++)
		{
			XElement p = i < probablities.Count ? probablities[i] : new XElement("Probablity");
			GamePlay.instance.bottomBubbleProbablityList.Add(new BottomBubbleProbablity
			{
				_Status = (bool?)p.Attribute("Status") ?? false,
				_isRandom = (bool?)p.Attribute("IsRandom") ?? false,
				_Red = (int?)p.Attribute("Red") ?? 0,
				_Green = (int?)p.Attribute("Green") ?? 0,
				_Blue = (int?)p.Attribute("Blue") ?? 0,
				_Yellow = (int?)p.Attribute("Yellow") ?? 0,
				_Purple = (int?)p.Attribute("Purple") ?? 0,
				_OnScreen = (int?)p.Attribute("OnScreen") ?? 0,
				_OffScreen = (int?)p.Attribute("OffScreen") ?? 0,
				_lstScreens = p.Elements("Screen").Select(s => s.Value).ToList()
			});
		}

		List<XElement> ranges = levelMain.Elements("StaticBottomBubbleProbablity").Elements("Range").ToList();
		GamePlay.instance.staticBottomBubbleProbablityList = new List<StaticBottomBubbleProbablity>();
		for (int i = 0; i < 3; i++)
		{
			XElement r = i < ranges.Count ? ranges[i] : new XElement("Range");
			GamePlay.instance.staticBottomBubbleProbablityList.Add(new StaticBottomBubbleProbablity
			{
				_Range_From = (int?)r.Attribute("From") ?? 0,
				_Range_To = (int?)r.Attribute("To") ?? 0,
				_Color_Id = r.Value == string.Empty ? null : r.Value.Split(',').Select(int.Parse).ToList()
			});
		}

		// The cake and the customer of the cake goals are picked for each play.
		FinalCakeRnd = Random.Range(1, 17);
		FinalCustomerRnd = Random.Range(0, 5);
	}

	/// <summary>A comma list of ints, or count zeros when the level leaves the element out.</summary>
	private List<int> ReadIntList(XElement levelMain, string name, int count)
	{
		XElement element = levelMain.Element(name);
		if (element == null)
		{
			return Enumerable.Repeat(0, count).ToList();
		}
		return element.Value.Split(',').Select(int.Parse).ToList();
	}

	private XDocument GetLevelDocument(int levelNo)
	{
		string theme = UserProfile.instance.GetCurrentRunningSpecialTheme();
		if (theme != string.Empty)
		{
			string TournamentTotalLevel = (theme == TournamentTypes.Level_5.ToString() ? "Level5" : "Level10") + "_" + LevelTournamentManager.Instance.CurrentTournamentDetails.levelSlot;
			int tempLevelNumber = levelNo;
			if (TournamentManager.Instance.RandomlevelDetails.ContainsKey(levelNo))
			{
				tempLevelNumber = TournamentManager.Instance.RandomlevelDetails[levelNo];
			}
			if (PlayerPrefs.GetInt("RepeatTournamentCount", 0) >= 1)
			{
				return XDocument.Parse("" + Resources.Load("TournamentLevels/" + TournamentTotalLevel + "/UpperVersion/Level-" + tempLevelNumber));
			}
			return XDocument.Parse("" + Resources.Load("TournamentLevels/" + TournamentTotalLevel + "/Level-" + tempLevelNumber));
		}
		// Episodes past the ones built in are downloaded into the persistent Episodelevels folder.
		if (levelNo > UserProfile.instance.staticEpisodes * UserProfile.EpisodeTotalLevels)
		{
			return UserProfile.instance.CheckIfLevelExists("Level-" + levelNo, XMLParser.PersistantDirectory.Episodelevels.ToString());
		}
		// A level file updated on the server is downloaded into the CommonLevels folder and played instead.
		XDocument updated = UserProfile.instance.CheckIfLevelExists("Level-" + levelNo, XMLParser.PersistantDirectory.CommonLevels.ToString());
		if (updated != null)
		{
			return updated;
		}
		if (!Constants.LOADRESOURCELEVEL)
		{
			return XDocument.Load(Application.persistentDataPath + "/Level-" + levelNo + Constants.level_adder + ".xml");
		}
		TextAsset variant = GetLevelVariant(levelNo);
		if (variant != null)
		{
			return XDocument.Parse(variant.text);
		}
		if (PlayerPrefs.GetInt("LevelSequence", 0) == 0 || levelNo < UserProfile.instance.StartLevel || levelNo > UserProfile.instance.EndLevel)
		{
			return XDocument.Parse("" + Resources.Load("Level-" + levelNo));
		}
		return XDocument.Parse("" + Resources.Load("Sequence" + PlayerPrefs.GetInt("LevelSequence", 0) + "/Level-" + levelNo));
	}

	/// <summary>
	/// A level already played may come in another version: the alternate (_SPL) once the player has
	/// retried it as often as LevelRetryController allows, else the harder one (_H or _MP) that
	/// LevelAverageRetryController picks for a player who needs few powers and rescues. Null keeps
	/// the plain level.
	/// </summary>
	private TextAsset GetLevelVariant(int levelNo)
	{
		LevelData levelData = UserProfile.instance.GetLevelData(levelNo);
		if (levelData == null)
		{
			return null;
		}
		if (Singleton<LevelRetryController>.Instance.LoadAlternateLevel(levelNo))
		{
			TextAsset alternate = Resources.Load<TextAsset>("Xmls/Levels/Level-" + levelNo + "_SPL");
			if (alternate != null)
			{
				return alternate;
			}
		}
		if (LevelDifficultiesGetter.instance != null)
		{
			LevelDifficulty difficulty = Singleton<LevelAverageRetryController>.Instance.CheckForLevelDifficulty(levelData, LevelDifficultiesGetter.instance.GetLevelDifficulty(levelNo));
			if (difficulty == LevelDifficulty.Hard)
			{
				return Resources.Load<TextAsset>("Xmls/Levels/Level-" + levelNo + "_H");
			}
			if (difficulty == LevelDifficulty.MediumPlus)
			{
				return Resources.Load<TextAsset>("Xmls/Levels/Level-" + levelNo + "_MP");
			}
		}
		return null;
	}

	/// <summary>
	/// The normal board: the level's rows from the top, with the lowest filled row shown at the
	/// bottom of the screen (Constants.ACTIVE_ROW is the first row on screen).
	/// </summary>
	public void SetupBoard()
	{
		int lastRow = BlockData.FindLastIndex(row => row.Exists(id => id != 0));
		Constants.ACTIVE_ROW = Mathf.Max(0, lastRow - Constants.ACTIVE_ROW_GAP + 1);
		startPointY = Constants.ACTIVE_ROW * (BlockRadious + BlockOffset);
		RowCount = BlockData.Count;
		FillBoard(_BubbleList, GamePlay.instance.Board.transform, RowCount, 0, 0);
	}

	/// <summary>
	/// A ghost screen (Constants.CURRENT_SCREEN): the cookie man's cluster floats inside the walls,
	/// two rows below the top of a wider board; bubbles not joined to him are left out.
	/// </summary>
	public void SetupBoardForGhost()
	{
		BlockData = GetScreenData(Constants.CURRENT_SCREEN);
		int ghostRow = BlockData.FindIndex(row => row.Contains(35));
		if (ghostRow >= 0)
		{
			int ghostColumn = BlockData[ghostRow].IndexOf(35);
			List<GhostManager> joined = new List<GhostManager>() { new GhostManager(ghostRow, ghostColumn, 35) };
			getGhostAdjecent(ghostRow, ghostColumn, ref joined);
			for (int i = 0; i < BlockData.Count; i++)
			{
				for (int j = 0; j < BlockData[i].Count; j++)
				{
					if (!joined.Exists(g => g._RowID == i && g._ColumnID == j))
					{
						BlockData[i][j] = 0;
					}
				}
			}
		}
		Constants.ACTIVE_ROW = 0;
		startPointY = 0;
		RowCount = GhostBoardRows;
		FillBoard(_BubbleList, GamePlay.instance.Board.transform, RowCount, 2, (global_col_limit - (ColumnCount - 1)) / 2);
	}

	/// <summary>
	/// A physics screen (Constants.CURRENT_SCREEN): the cluster is built on Board2 with its centre
	/// at the board's origin, the point it turns about when shots push it.
	/// </summary>
	public void SetupBoardForPhysicsMove()
	{
		BlockData = GetScreenData(Constants.CURRENT_SCREEN);
		Constants.ACTIVE_ROW = 0;
		RowCount = PhysicsBoardRows;
		int rowOffset = (RowCount - BlockData.Count) / 4 * 2;
		startPointY = (rowOffset + (BlockData.Count - 1) / 2f) * (BlockRadious + BlockOffset);
		FillBoard(_BubbleList2, GamePlay.instance.Board2.transform, RowCount, rowOffset, (global_col_limit - (ColumnCount - 1)) / 2);
	}

	/// <summary>A copy of one screen's rows from BlockDataForGhost.</summary>
	private List<List<int>> GetScreenData(int screen)
	{
		return BlockDataForGhost.GetRange(screen * screenRowCount, screenRowCount).Select(row => new List<int>(row)).ToList();
	}

	/// <summary>
	/// Fills bubbleList with rows slots (even rows global_col_limit + 1 wide, odd rows one fewer and
	/// half a bubble to the right), BlockData being laid in from row rowOffset, column columnOffset.
	/// </summary>
	private void FillBoard(List<List<BubbleManager>> bubbleList, Transform board, int rows, int rowOffset, int columnOffset)
	{
		bubbleList.Clear();
		float x1 = GetStartPointX();
		float y1 = GetStartPointY();
		for (int row = 0; row < rows; row++)
		{
			List<BubbleManager> rowList = new List<BubbleManager>();
			float m_y = y1 - (BlockRadious + BlockOffset) * row;
			float m_x = row % 2 == 0 ? x1 : x1 + Mathf.Abs(BlockRadious) / 2;
			for (int col = 0; col <= (row % 2 == 0 ? global_col_limit : global_col_limit - 1); col++)
			{
				int dataRow = row - rowOffset;
				int dataColumn = col - columnOffset;
				int id = 0;
				if (dataRow >= 0 && dataRow < BlockData.Count && dataColumn >= 0 && dataColumn < BlockData[dataRow].Count)
				{
					id = BlockData[dataRow][dataColumn];
				}
				rowList.Add(CreateBubble(board, id, m_x, m_y, row, col));
				m_x += BlockRadious;
			}
			bubbleList.Add(rowList);
		}
	}

	/// <summary>One slot, with the "block-&lt;type&gt;" bubble of the level's id in it unless the id is 0.</summary>
	private BubbleManager CreateBubble(Transform board, int id, float posX, float posY, int row, int col)
	{
		BubbleManager slot = new BubbleManager(null, posX, posY, row, col, 0);
		if (id == 0)
		{
			return slot;
		}
		int type = id;
		if (id == Mathf.Clamp(id, 7, 12))
		{
			type = usedIDs[getIndexForRandom(id - 7)];
		}
		else if (id == 31)
		{
			type = usedIDs[Random.Range(0, usedIDs.Count)];
		}
		GameObject bubble = (GameObject)Instantiate(Resources.Load("block-" + type));
		bubble.transform.SetParent(board);
		bubble.transform.localPosition = new Vector2(posX, posY);
		bubble.GetComponent<Block>().typeID = type;
		bubble.GetComponent<Block>().rowID = row;
		bubble.GetComponent<Block>().columnID = col;
		slot._Bubble = bubble;
		slot._BubbleType = type;
		if (type == 231 || type == 232)
		{
			// A coloured cake takes one of the level's colours; only a burst of that colour collects it.
			int colour = usedIDs[Random.Range(0, usedIDs.Count)];
			slot._BubbleType2 = colour;
			bubble.GetComponent<Block>().typeID2 = colour;
			switch (colour)
			{
				case 1:
					bubble.GetComponent<SpriteRenderer>().sprite = bubble_coloredcake_blue;
					bubble.transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = bubble_coloredcake_shine_blue;
					break;
				case 2:
					bubble.GetComponent<SpriteRenderer>().sprite = bubble_coloredcake_green;
					bubble.transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = bubble_coloredcake_shine_green;
					break;
				case 4:
					bubble.GetComponent<SpriteRenderer>().sprite = bubble_coloredcake_red;
					bubble.transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = bubble_coloredcake_shine_red;
					break;
				case 5:
					bubble.GetComponent<SpriteRenderer>().sprite = bubble_coloredcake_purple;
					bubble.transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = bubble_coloredcake_shine_purple;
					break;
				case 6:
					bubble.GetComponent<SpriteRenderer>().sprite = bubble_coloredcake_yellow;
					bubble.transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = bubble_coloredcake_shine_yellow;
					break;
			}
		}
		return slot;
	}
}
