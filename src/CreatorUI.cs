/*
 * Provides level-editor tools. It keeps Constants.level_adder in step with a level-type dropdown
 * and parses the level number typed into the input field. With that number it starts the level
 * through the Boost screen, opens the LevelCreator scene, or steps the number up or down. A
 * coroutine downloads level XML files for a range of numbers from a remote folder into the app's
 * persistent data path.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using LannoLin.Controllers;

public class CreatorUI : MonoBehaviour
{
	private string remoteLocation = "http://192.168.0.242/Test-Levels/BubbleShooter/";
	private string folderName = "BetaTesting";
	private int valueFrom = 1;
	private int valueTo = 2000;
	#region Monobehaviour_Methods
	private void Start ()
	{
		// Shows the current level followed by the active suffix, so level 12 with "_M" becomes
		// "12_M".
		transform.Find ("Main-Content/txtLev").GetComponent<InputField> ().text = "" + UserProfile.CurrentLevel + Constants.level_adder;
	}
	#endregion
	#region Button_Events

	public void OnCreatorPlayButtonPressed (InputField txt)
	{
		// Only the part before the first underscore is parsed, so "12_M" gives 12 and the suffix
		// comes from the dropdown instead. int.Parse throws if that part is not a whole number.
		char[] charsToTrim = { '_' };
		string[] words1 = txt.text.Split (charsToTrim);

		// Dropdown index 1 to 4 maps to _SPL, _M, _MP and _H; index 0 or any other value clears
		// the suffix. OnCreatorButtonPressed applies the same mapping in reverse.
		switch (transform.Find ("Main-Content/LevelType").GetComponent<Dropdown> ().value) {
		case 1:
			Constants.level_adder = "_SPL";
			break;
		case 2:
			Constants.level_adder = "_M";
			break;
		case 3:
			Constants.level_adder = "_MP";
			break;
		case 4:
			Constants.level_adder = "_H";
			break;
		default:
			Constants.level_adder = string.Empty;
			break;
		}

		UserProfile.SetCurrentLevel (int.Parse (words1 [0]));

		// There are three starting points. From gameplay, the top screens are removed and the
		// episode screen is spawned again. From the episode screen, only Boost is added. From the
		// main screen, that screen is despawned first.
		if (GamePlay.instance != null && GamePlay.instance.isActiveAndEnabled) {
			Singleton<InputController>.Instance.DisableInputForDelay (1f);

			// A LevelCompleteFinish screen on top is finished and popped first, so the pop below
			// then removes the screen beneath it as well.
			if (GameController.instance.PeekScreen ().name == "LevelCompleteFinish") {
				GameController.instance.OnUIScreenScreenDespawnDone (GameController.instance.PeekScreen ().gameObject);
				GameController.instance.PopScreeen(); //To delete Current screen from stack , so that can't again despawn it by back key press
			}

			GameController.instance.PeekScreen ().SetActive (false);
			GameController.instance.PopScreeen();

			GameController.instance.SpawnUIScreen ("EpisodeScreen", true, 1f);
			GameController.instance.SpawnUIScreen ("Boost", false, 1.75f);
		} else if (EpisodeScreen.instance && EpisodeScreen.instance.isActiveAndEnabled) {
			GameController.instance.SpawnUIScreen ("Boost", false, 1.75f);
		} else {
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			transform.parent.Find ("MainScreen").gameObject.OnUIScreenDespawn ();
			GameController.instance.SpawnUIScreen ("EpisodeScreen", true, 0.8f);
			GameController.instance.SpawnUIScreen ("Boost", false, 1.75f);
		}
	}

	public void OnCreatorEditButtonPressed (InputField txt)
	{
		char[] charsToTrim = { '_' };
		string[] words1 = txt.text.Split (charsToTrim);

		switch (transform.Find ("Main-Content/LevelType").GetComponent<Dropdown>().value) {
		case 1:
			Constants.level_adder = "_SPL";
			break;
		case 2:
			Constants.level_adder = "_M";
			break;
		case 3:
			Constants.level_adder = "_MP";
			break;
		case 4:
			Constants.level_adder = "_H";
			break;
		default:
			Constants.level_adder = string.Empty;
			break;
		}

		UserProfile.SetCurrentLevel (int.Parse (words1 [0]));
		SceneManager.LoadScene ("LevelCreator");
	}

	public void OnCreatorReplaceButtonPressed (Dropdown d)
	{
		InputField txt_from = transform.Find ("Main-Content/txtFrom").GetComponent<InputField> ();
		InputField txt_to = transform.Find ("Main-Content/txtTo").GetComponent<InputField> ();
		StartCoroutine (replaceLevels (d.captionText.text, txt_from, txt_to));
	}

	IEnumerator replaceLevels(string str, InputField txt_from, InputField txt_to)
	{
		// The dropdown caption names the remote folder, and From and To give an inclusive range: 3
		// and 5 fetch levels 3, 4 and 5.
		folderName = str;

		valueFrom = int.Parse (txt_from.text);
		valueTo = int.Parse (txt_to.text);

		// Makes five passes, one per suffix (none, _SPL, _M, _MP, _H), each fetching the whole
		// range one request at a time. A range of 3 to 5 makes 15 requests.
		for (int level = valueFrom; level <= valueTo; level++) {
			string path = null;
			path = remoteLocation+folderName + "/" + "Level-" + level + ".xml";

			WWW data = new WWW (path);
			yield return data;
			// Progress is written into the From field, so after the run it holds the last level
			// number instead of the start value.
			txt_from.text = "" + level;

			// Failed downloads are skipped, and successful ones overwrite any local file with the
			// same name.
			if(data.error == null)
				System.IO.File.WriteAllText (Application.persistentDataPath + "/Level-" + level + ".xml", data.text);
		}

		for (int level = valueFrom; level <= valueTo; level++) {
			string path = null;
			path = remoteLocation+folderName + "/" + "Level-" + level + "_SPL.xml";

			WWW data = new WWW (path);
			yield return data;
			txt_from.text = "" + level;

			if(data.error == null)
				System.IO.File.WriteAllText (Application.persistentDataPath + "/Level-" + level + "_SPL.xml", data.text);
		}

		for (int level = valueFrom; level <= valueTo; level++) {
			string path = null;
			path = remoteLocation+folderName + "/" + "Level-" + level + "_M.xml";

			WWW data = new WWW (path);
			yield return data;
			txt_from.text = "" + level;

			if(data.error == null)
				System.IO.File.WriteAllText (Application.persistentDataPath + "/Level-" + level + "_M.xml", data.text);
		}

		for (int level = valueFrom; level <= valueTo; level++) {
			string path = null;
			path = remoteLocation+folderName + "/" + "Level-" + level + "_MP.xml";

			WWW data = new WWW (path);
			yield return data;
			txt_from.text = "" + level;

			if(data.error == null)
				System.IO.File.WriteAllText (Application.persistentDataPath + "/Level-" + level + "_MP.xml", data.text);
		}

		for (int level = valueFrom; level <= valueTo; level++) {
			string path = null;
			path = remoteLocation+folderName + "/" + "Level-" + level + "_H.xml";

			WWW data = new WWW (path);
			yield return data;
			txt_from.text = "" + level;

			if(data.error == null)
				System.IO.File.WriteAllText (Application.persistentDataPath + "/Level-" + level + "_H.xml", data.text);
		}
	}

	public void OnCreatorButtonPressed (GameObject child)
	{
		if (child.activeSelf) {
			child.SetActive (false);
		} else {
			child.SetActive (true);
		}

		// Sets the dropdown to match the current suffix, so opening the panel shows the active
		// level type.
		switch (Constants.level_adder)
		{
		case "_SPL":
			transform.Find ("Main-Content/LevelType").GetComponent<Dropdown> ().value = 1;
			break;
		case "_M":
			transform.Find ("Main-Content/LevelType").GetComponent<Dropdown> ().value = 2;
			break;
		
		case "_MP":
			transform.Find ("Main-Content/LevelType").GetComponent<Dropdown> ().value = 3;
			break;
			
		case "_H":
			transform.Find ("Main-Content/LevelType").GetComponent<Dropdown> ().value = 4;
			break;
		default:
			transform.Find ("Main-Content/LevelType").GetComponent<Dropdown> ().value = 0;
			break;
		}
	}

	public void OnCreatorNextButtonPressed (InputField txt)
	{
		char[] charsToTrim = { '_' };
		string[] words1 = txt.text.Split (charsToTrim);

		// Drops the suffix and writes back only the number, so "7_M" becomes "8".
		int level = int.Parse (words1[0]);
		level += 1;
		txt.text = "" + level;
	}

	public void OnCreatorPrevButtonPressed (InputField txt)
	{
		char[] charsToTrim = { '_' };
		string[] words1 = txt.text.Split (charsToTrim);

		int level = int.Parse (words1[0]);

		// Stops at 1: a level-1 entry is left unchanged, suffix included.
		if (level > 1) {
			level -= 1;
			txt.text = "" + level;
		}
	}
	#endregion
	#region Core_Methods
	#endregion
	#region Helper_Methods
	#endregion
}
