/*
 * Sets up a level scene for the bubble board, keeping a single LevelInfo alive. Half a second
 * after Start it loads level data and picks a game mode from the first positive objective counter.
 * It then enables the matching walls, board objects and objective UI, and builds the board. Next
 * it remaps settings stored per colour slot 7–11 (bottom-bubble probabilities, boss health and
 * spider probabilities) onto real colour IDs through usedIDs. This remapping runs after the board
 * setup call, so usedIDs must be filled by then. Last, it stretches board geometry vertically on
 * extra-tall screens.
 */
using System;
using System.Linq;

using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class LevelInfo : MonoBehaviour
{


	/// <summary>
	/// Assigned in Awake to the first LevelInfo that wakes; other code reaches the level through
	/// it.
	/// </summary>
	public static LevelInfo instance;

	[HideInInspector]
	public List<List<BubbleManager>> _BubbleList = new List<List<BubbleManager>>();
	[HideInInspector]
	public List<List<BubbleManager>> _BubbleList2 = new List<List<BubbleManager>>();
	[HideInInspector]
	public List<List<BubbleManager>> _BubbleList3 = new List<List<BubbleManager>>();

	public List<List<int>> BlockData = new List<List<int>>();
	public List<List<int>> BlockDataForGhost = new List<List<int>>();
	public int RowCount = 10;
	public int ColumnCount = 11;
	public int MovesCount = 10;
	public int Colors = 5;
	public int RandomID = 1;
	public int Star3PowerDestroyCount = 3;
	public float BlockRadious = 0.5f;
	public float BlockOffset = -0.08f;

	public Sprite Cake1;
	public Sprite Cake2;
	public Sprite Cake3;

	public Sprite Cake4;
	public Sprite Cake5;
	public Sprite Cake6;
	public Sprite Cake7;
	public Sprite Cake8;
	public Sprite Cake9;

	public Sprite Cake10;
	public Sprite Cake11;
	public Sprite Cake12;
	public Sprite Cake13;
	public Sprite Cake14;
	public Sprite Cake15;

	public Sprite Cake16;
	public Sprite Cake17;
	public Sprite Cake18;
	public Sprite Cake19;
	public Sprite Cake20;
	public Sprite Cake21;

	public Sprite Cake22;
	public Sprite Cake23;
	public Sprite Cake24;
	public Sprite Cake25;
	public Sprite Cake26;

	/// <summary>
	/// Read by ReadLevel as the lookup from a slot index (from getIndexForRandom) to a colour ID;
	/// the switches there handle IDs 1, 2, 4, 5 and 6, and ID 3 is ignored.
	/// </summary>
	public List<int> usedIDs = new List<int>();
	private List<int> probablityList = new List<int>();
	[SerializeField]
	private Sprite bubble_honeycomb_blue, bubble_honeycomb_green, bubble_honeycomb_red, bubble_honeycomb_purple, bubble_honeycomb_yellow;
	[SerializeField]
	private Sprite bubble_coloredcake_blue, bubble_coloredcake_green, bubble_coloredcake_red, bubble_coloredcake_purple, bubble_coloredcake_yellow;
	[SerializeField]
	private Sprite bubble_gift_blue, bubble_gift_green, bubble_gift_red, bubble_gift_purple, bubble_gift_yellow;
	[SerializeField]
	private Sprite bubble_coloredcake_shine_blue, bubble_coloredcake_shine_green, bubble_coloredcake_shine_red, bubble_coloredcake_shine_purple, bubble_coloredcake_shine_yellow;
	[SerializeField]
	private Sprite bubble_generator_blue, bubble_generator_green, bubble_generator_red, bubble_generator_purple, bubble_generator_yellow;
	[SerializeField]
	private Sprite bubble_generator_blue2, bubble_generator_green2, bubble_generator_red2, bubble_generator_purple2, bubble_generator_yellow2;

	[SerializeField]
	private IBlockManager IBlockManager_instance;

	[SerializeField]
	private Transform boardTopLine;
	[SerializeField]
	private BoxCollider2D boardCollider;

	/// <summary>
	/// ReadLevel sets this to 30 in physics mode, 14 in ghost mode and 10 otherwise.
	/// </summary>
	public int global_col_limit = 10;


	/// <summary>
	/// A later LevelInfo destroys its whole GameObject, not just the component, so anything else on
	/// that object is removed too.
	/// </summary>
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(this.gameObject);
		}
	}
	void Start()
	{
		// Overwrites the serialized reference by looking the component up by type name; the
		// explicit cast throws if that component does not implement IBlockManager.
		IBlockManager_instance = (IBlockManager)GetComponent("BlockManager");
		// Both methods run by name half a second after Start, so their access to GamePlay.instance
		// and GamePlay_UI.instance happens after the first frame.
		Invoke("ReadLevel", 0.5f);
		Invoke("startStory", 0.5f);
	}

	void startStory()
	{
		// The story prefab is shown only on level 1 with the story flag set and no special theme
		// running.
		if (UserProfile.CurrentLevel == 1 && Constants.isStory && UserProfile.instance.GetCurrentRunningSpecialTheme() == "")
		{
			GameObject story = (GameObject)Instantiate(Resources.Load("Prefabs/UIScreens 1/Story1"));
			story.transform.SetParent(GamePlay_UI.instance.transform.parent, false);
		}
	}

	public int FinalCakeRnd = 6;
	public int FinalCustomerRnd = 0;
	void ReadLevel()
	{
		// Reset on every level load before GetLevelData runs.
		GamePlay.instance.scoreMultiplier = 20;
		GetLevelData();
		Constants.CURRENT_SCREEN = 0;
		GamePlay_UI.instance.img_objective.rectTransform.anchoredPosition = new Vector2(195, 0);
		GamePlay_UI.instance.transform.Find("Boss2Health").gameObject.SetActive(false);
		// The order of checks sets priority: index 5 (physics) wins over 4 (ghost), and the rest
		// fall to mode 1, where indices 1, 2, 3, 6, 7, 8, 9 and 10 are tried in that order.
		if (GamePlay.instance.objectivesCountListStatic[5] > 0)
		{
			Constants.GAME_MODE = 3; //physics mode
			global_col_limit = 30;
			transform.Find("Board2").gameObject.SetActive(true);
			transform.Find("Walls/wall_top").gameObject.SetActive(true);
			transform.Find("Walls/wall_bottom_physics").gameObject.SetActive(true);
			GamePlay_UI.instance.img_objective.sprite = GamePlay_UI.instance.img_objective6;
			GamePlay_UI.instance.SetThisLevelObjective(ObjectiveMode.HitObjectPhysics);
			Destroy(transform.Find("Board/topBanner").gameObject);

			this.SetupBoardForPhysicsMove();

			// The intro animation is skipped in exactly the case where startStory may show the
			// story instead. The same test repeats in every mode branch.
			if (UserProfile.CurrentLevel != 1 || UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
			{
				StartCoroutine(GamePlay.instance.StartOnIntroScreenAnim(0.5f));
			}
		}
		else if (GamePlay.instance.objectivesCountListStatic[4] > 0)
		{
			Constants.GAME_MODE = 2; //ghost mode
			global_col_limit = 14;
			transform.Find("Walls/wall_top").gameObject.SetActive(true);
			transform.Find("Walls/wall_bottom_ghost").gameObject.SetActive(true);
			transform.Find("Walls/wall_left_ghost").gameObject.SetActive(true);
			transform.Find("Walls/wall_right_ghost").gameObject.SetActive(true);
			GamePlay_UI.instance.img_objective.sprite = GamePlay_UI.instance.img_objective5;
			GamePlay_UI.instance.img_objective.rectTransform.anchoredPosition = new Vector2(200, 0);
			GamePlay_UI.instance.SetThisLevelObjective(ObjectiveMode.GingerBreadMan);

			Destroy(transform.Find("Board/topBanner").gameObject);

			this.SetupBoardForGhost();

			if (UserProfile.CurrentLevel != 1 || UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
			{
				StartCoroutine(GamePlay.instance.StartOnIntroScreenAnim(0.5f));
			}
		}
		else
		{
			Constants.GAME_MODE = 1;
			if (GamePlay.instance.objectivesCountListStatic[1] > 0)
			{
				GamePlay_UI.instance.img_objective.sprite = GamePlay_UI.instance.img_objective2;
				GamePlay_UI.instance.SetThisLevelObjective(ObjectiveMode.HitObjectSimple);
			}
			else if (GamePlay.instance.objectivesCountListStatic[2] > 0)
			{
				GamePlay_UI.instance.img_objective.sprite = GamePlay_UI.instance.img_objective3;
				GamePlay_UI.instance.SetThisLevelObjective(ObjectiveMode.SimpleCake);
				transform.Find("BG/MiddlePanel/color_cake_box").gameObject.SetActive(true);
			}
			else if (GamePlay.instance.objectivesCountListStatic[3] > 0)
			{
				GamePlay_UI.instance.img_objective.sprite = GamePlay_UI.instance.img_objective4;
				transform.Find("BG/MiddlePanel/BossSpineVillan").gameObject.SetActive(true);
			}
			else if (GamePlay.instance.objectivesCountListStatic[6] > 0)
			{
				GamePlay_UI.instance.img_objective.sprite = GamePlay_UI.instance.img_objective7;
			}
			else if (GamePlay.instance.objectivesCountListStatic[7] > 0)
			{
				GamePlay_UI.instance.img_objective.sprite = GamePlay_UI.instance.img_objective8;
				GamePlay_UI.instance.SetThisLevelObjective(ObjectiveMode.ColoredCake);
				transform.Find("BG/MiddlePanel/color_cake_box").gameObject.SetActive(true);
			}
			else if (GamePlay.instance.objectivesCountListStatic[8] > 0)
			{
				GamePlay_UI.instance.img_objective.sprite = GamePlay_UI.instance.img_objective9;
			}
			else if (GamePlay.instance.objectivesCountListStatic[9] > 0)
			{
				GamePlay_UI.instance.img_objective.sprite = GamePlay_UI.instance.img_objective10;
			}
			else if (GamePlay.instance.objectivesCountListStatic[10] > 0)
			{
				GamePlay_UI.instance.img_objective.sprite = GamePlay_UI.instance.img_objective11;
				GamePlay_UI.instance.img_objective.rectTransform.anchoredPosition = new Vector2(200, 0);
				GamePlay_UI.instance.SetThisLevelObjective(ObjectiveMode.Boss);
				transform.Find("BG/MiddlePanel/BossSpineVillan").gameObject.SetActive(true);
				// The boss counter text shows entry 2 of boss2HealthList.
				transform.Find("BG/MiddlePanel/BossSpineVillan/txt").GetComponent<TextMesh>().text = "" + GamePlay.instance.boss2HealthList[2];

			}
			else
			{
				GamePlay_UI.instance.img_objective.sprite = GamePlay_UI.instance.img_objective1;
			}
			global_col_limit = 10;
			this.SetupBoard();

			if (UserProfile.CurrentLevel != 1 || UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
			{
				StartCoroutine(GamePlay.instance.StartOnIntroScreenAnim(0.5f));
			}

			//re-fill
			if (GamePlay.instance.bottomBubbleProbablityList[4]._isRandom)
			{
				// gen[p] holds the value for the p-th entry of usedIDs, so gen needs at least
				// usedIDs.Count numbers or indexing throws. A non-numeric entry makes int.Parse
				// throw.
				List<int> gen = GamePlay.instance.bottomBubbleProbablityList[4]._lstScreens[Constants.CURRENT_SCREEN].Split(',').Select(str => int.Parse(str)).ToArray().ToList();
				// Each output position belongs to one colour ID: 4→0, 2→1, 1→2, 6→3, 5→4. A value
				// for ID 3 is dropped. Example: usedIDs {2,5} and "30,70" give {0,30,0,0,70},
				// stored back as "0,30,0,0,70".
				List<int> newGen = new List<int>() { 0, 0, 0, 0, 0 };
				for (int p = 0; p < usedIDs.Count; p++)
				{
					switch (usedIDs[p])
					{
						case 1: newGen[2] = gen[p]; break;
						case 2: newGen[1] = gen[p]; break;
						case 3: break;
						case 4: newGen[0] = gen[p]; break;
						case 5: newGen[4] = gen[p]; break;
						case 6: newGen[3] = gen[p]; break;
					}
				}
				// Joins newGen with commas, the same layout the string was parsed from.
				string list = "";
				for (int j = 0; j < newGen.Count - 1; j++)
					list += "" + newGen[j] + ",";
				list += "" + newGen[newGen.Count - 1];
				GamePlay.instance.bottomBubbleProbablityList[4]._lstScreens[Constants.CURRENT_SCREEN] = list;
			}
		}
		GamePlay_UI.instance.img_objective.SetNativeSize();
		//static
		for (int a = 0; a < 3; a++)
		{
			// Lists with a null _Color_Id are skipped.
			if (GamePlay.instance.staticBottomBubbleProbablityList[a]._Color_Id != null)
			{
				for (int k = 0; k < GamePlay.instance.staticBottomBubbleProbablityList[a]._Color_Id.Count; k++)
				{
					int colId = GamePlay.instance.staticBottomBubbleProbablityList[a]._Color_Id[k];
					// The Clamp equality holds only for 7 ≤ colId ≤ 12. Such IDs are slots
					// relative to the colours in use, so colId − 7 goes to getIndexForRandom and
					// the slot is replaced with the actual colour ID from usedIDs.
					if (colId == Mathf.Clamp(colId, 7, 12))
					{
						int indexForRandom = this.getIndexForRandom(colId - 7);
						GamePlay.instance.staticBottomBubbleProbablityList[a]._Color_Id[k] = usedIDs[indexForRandom];
					}
				}
			}
		}
		// Reset to 1 after the static lists have been remapped.
		GamePlay.instance.staticBottomBubbleCounter = 1;

		for (int a = 7; a < 12; a++)
		{
			// Only a non-zero Count is checked. Once non-empty, the list is read at indices 13–17
			// and written at 8–12, so it needs at least 18 entries. Health in slot a+6 is copied
			// to the target for the real colour: 1→8, 2→9, 4→10, 5→11, 6→12.
			if (GamePlay.instance.boss2HealthList.Count > 0 && GamePlay.instance.boss2HealthList[a + 6] > 0)
			{
				if (a == Mathf.Clamp(a, 7, 12))
				{
					int indexForRandom = this.getIndexForRandom(a - 7);
					switch (usedIDs[indexForRandom])
					{
						case 1: GamePlay.instance.boss2HealthList[8] = GamePlay.instance.boss2HealthList[a + 6]; break;
						case 2: GamePlay.instance.boss2HealthList[9] = GamePlay.instance.boss2HealthList[a + 6]; break;
						case 4: GamePlay.instance.boss2HealthList[10] = GamePlay.instance.boss2HealthList[a + 6]; break;
						case 5: GamePlay.instance.boss2HealthList[11] = GamePlay.instance.boss2HealthList[a + 6]; break;
						case 6: GamePlay.instance.boss2HealthList[12] = GamePlay.instance.boss2HealthList[a + 6]; break;
					}
				}
			}
		}
		for (int a = 7; a < 12; a++)
		{
			// Only positive spider probabilities are copied, so zero entries leave the
			// SpiderProb1List target unchanged. The target order here is 1→0, 2→1, 4→2, 5→3, 6→4,
			// unlike the re-fill string's order.
			if (GamePlay.instance.SpiderProb2List[a - 7] > 0)
			{
				if (a == Mathf.Clamp(a, 7, 12))
				{
					int indexForRandom = this.getIndexForRandom(a - 7);
					switch (usedIDs[indexForRandom])
					{
						case 1: GamePlay.instance.SpiderProb1List[0] = GamePlay.instance.SpiderProb2List[a - 7]; break;
						case 2: GamePlay.instance.SpiderProb1List[1] = GamePlay.instance.SpiderProb2List[a - 7]; break;
						case 4: GamePlay.instance.SpiderProb1List[2] = GamePlay.instance.SpiderProb2List[a - 7]; break;
						case 5: GamePlay.instance.SpiderProb1List[3] = GamePlay.instance.SpiderProb2List[a - 7]; break;
						case 6: GamePlay.instance.SpiderProb1List[4] = GamePlay.instance.SpiderProb2List[a - 7]; break;
					}
				}
			}
		}
		// UI adjustments
		if (Singleton<ResolutionManager>.Instance.isExtraTallResolutionDetected)
		{
			// The scale grows with how far the aspect ratio exceeds 1.775. Example: an aspect of
			// 2.1667 gives about 1.22, so a top-line y of 4 becomes about 4.88. Only y values are
			// scaled, and only for references that are set.
			float scaleMultiplier = Singleton<ResolutionManager>.Instance.screenAspectRatio / 1.775f;
			if (boardTopLine != null)
			{
				var pos = boardTopLine.localPosition;
				boardTopLine.localPosition = new Vector3(pos.x, pos.y * scaleMultiplier, pos.z);
			}
			if (boardCollider != null)
			{
				var offset = boardCollider.offset;
				boardCollider.offset = new Vector2(offset.x, offset.y * scaleMultiplier);
			}
		}
	}
}
