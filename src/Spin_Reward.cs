/*
 * Reward popup opened by SpinScreen that plays a sound on enable. Closing it with the play or back
 * button clones the reward panel under this screen's parent so the clone outlives the popup. On
 * disable, the clone goes to GamePlay's SpinRewardAnim coroutine, or is destroyed when no GamePlay
 * exists.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class Spin_Reward : MonoBehaviour
{
    public Text RewardMovesText;
    public AudioClip SpinReward;
    Transform Reward;
    void OnEnable()
    {
        if (AudioManager.isSoundEnabled)
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(SpinReward);
    }

    public void OnPlayOnClick(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(1f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle, true);
            RewardAnim();
            GameController.instance.PopScreeen();
            GameController.instance.OnUIScreenScreenDespawnDone(gameObject);
        }
    }
    public bool OnBackButton()
    {
        RewardAnim();
        return true;
    }
    void RewardAnim()
    {
        // Clones the text's grandparent, the whole reward panel, and names the clone AddMoves.
        Reward = Instantiate(RewardMovesText.transform.parent.parent);
        Reward.SetParent(transform.parent);
        Reward.localScale = Vector3.one;
        Reward.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 50f, 0f);
        Reward.gameObject.name = "AddMoves";
        Reward.gameObject.SetActive(true);
        Reward.GetComponent<Image>().enabled = true;
    }
    void OnDisable()
    {
        if (GamePlay.instance != null && Reward != null)
        {
            GamePlay.instance.StartCoroutine("SpinRewardAnim", Reward);
        }
        else if (Reward != null)
        {
            Destroy(Reward.gameObject);
        }
        // Clears the last-screen marker that SpinScreen set to 1 before this popup opened.
        GameController.instance.LastScreen_Object = string.Empty;
        GameController.instance.DespawnUIScreen(true);

    }
}
