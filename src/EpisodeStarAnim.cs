/*
 * Plays the star-reveal animation on a level result's star container and routes taps on episode
 * map buttons to the screens that handle them. StartStarAnimation is a coroutine, so callers must
 * run it with StartCoroutine: it hides each active star, then pops them in one by one with a
 * particle, sound and optional tournament star, and removes the particles a second later.
 * OnLevelButtonPressed picks one branch from the button's name and children, and the next and
 * previous handlers forward straight to EpisodeScreen.
 */
using DG.Tweening;
using LannoLin.Controllers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class EpisodeStarAnim : MonoBehaviour
{
    [SerializeField] private AudioClip[] starAnim;

    /// <summary>
    /// Holds the most recent particle clone and is overwritten for each star; the clones to clean
    /// up are tracked in the local list instead.
    /// </summary>
    private GameObject Starparticle;
    [SerializeField] Transform starParticle;
    public Transform StarParticle
    {
        get { return starParticle; }
    }
    /// <summary>
    /// Expects children named "star-1" to "star-3"; inactive stars are skipped entirely, with no
    /// tween, wait or sound, so fewer earned stars shorten the sequence.
    /// </summary>
    public IEnumerator StartStarAnimation(Transform _containerStar)
    {
        // Stars are zeroed before the container is shown so they do not flash at full size before
        // their tween starts.
        _containerStar.localScale = Vector3.one;
        for (int i = 1; i <= 3; i++)
        {
            if (_containerStar.Find("star-" + i).gameObject.activeSelf)
            {

                _containerStar.Find("star-" + i).localScale = Vector3.zero;
            }
        }
        _containerStar.gameObject.SetActive(true);
        List<GameObject> spawnedParticles = new List<GameObject>();
        for (int i = 1; i <= 3; i++)
        {

            if (_containerStar.Find("star-" + i).gameObject.activeSelf)
            {
                _containerStar.Find("star-" + i).transform.DOScale(Vector3.one, 0.35f);
                // Waiting half of the 0.35 s tween staggers the stars: with three active stars the
                // next pop starts while the previous one is still growing.
                yield return new WaitForSeconds(0.175f);
                // With a special theme running only the first star gets a particle; with no theme
                // every active star gets one.
                if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty || i == 1)
                {
                    Starparticle = Instantiate(starParticle.gameObject);
                    spawnedParticles.Add(Starparticle);
                    Starparticle.transform.SetParent(_containerStar.Find("star-" + i));

                    RectTransform rectTransform = Starparticle.GetComponent<RectTransform>();
                    // The z of -1 places the particle in front of the star, and anchoredPosition
                    // then centres it on the star.
                    rectTransform.localPosition = new Vector3(0, 0, -1f);
                    rectTransform.anchoredPosition = new Vector3(0, 0);
                    rectTransform.localScale = Vector3.one;
                    Starparticle.gameObject.SetActive(true);

                    // A flying tournament star is spawned only outside special themes and while
                    // tournament time remains; it starts at the particle's world position and
                    // travels to the tournament button.
                    if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && TournamentTimerController.Instance.TournamentRemainingTime > 0)
                    {
                        var go = Instantiate(EpisodeScreenManager.instance.TournamentStarPrefab);
                        go.transform.SetParent(EpisodeScreenManager.instance.transform);
                        var tempPosition = Starparticle.transform.position;
                        tempPosition.z = -1f;
                        go.transform.position = tempPosition;
                        rectTransform = go.GetComponent<RectTransform>();
                        rectTransform.localScale = Vector3.zero;
                        bool isPlayParticle = false;
                        // Only the first flying star is told to play its particle, so three stars
                        // produce one effect.
                        if (i == 1)
                        {
                            isPlayParticle = true;

                        }
                        go.GetComponent<SlerpTournamentStar>().startAnimation(go.transform.position, EpisodeScreenManager.instance.btnStarTournament.transform.position, 1.0f, 1.0f, i,isPlayParticle);
                    }
                }

               
                if (AudioManager.isSoundEnabled)
                {
                    if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
                    {
                        if (i == 1)
                        {
                            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(EpisodeScreenManager.instance.EventCheckMarkLevelAudio);
                        }
                    }
                    else
                    {
                        // Indexed by star number minus one, so starAnim needs at least three clips
                        // for a three-star result.
                        GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(starAnim[i - 1]);
                    }
                }
            }
        }
        // Gives the particles a second to play before they are destroyed.
        yield return new WaitForSeconds(1.0f);
        foreach (GameObject particle in spawnedParticles)
        {
            Destroy(particle);
        }
    }


    /// <summary>
    /// Branches are checked in order and only the first match runs: reward button, enabled level,
    /// treasure, then free gift box.
    /// </summary>
    public void OnLevelButtonPressed(Transform levelButton)
    {
        // Under a special theme the reward button opens the matching tournament reward screen; it
        // returns even when the theme matches neither type, so no other branch runs.
        if (levelButton.name == "RewardButton" && UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty && InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(1f);
            if (UserProfile.instance.GetCurrentRunningSpecialTheme() == TournamentTypes.Level_5.ToString())
            {
                GameController.instance.SpawnUIScreen("LevelTournament_5_Reward", false, 1.75f);
            }
            else if (UserProfile.instance.GetCurrentRunningSpecialTheme() == TournamentTypes.Level_10.ToString())
            {
                GameController.instance.SpawnUIScreen("LevelTournament_10_Reward", false, 1.75f);
            }
            return;
        }
        if (levelButton != null && levelButton.childCount > 0 && levelButton.Find("Level-Content/enable") != null && levelButton.Find("Level-Content/enable").gameObject.activeInHierarchy)
        {
            EpisodeScreen.instance.OnLevelButtonPressed(levelButton);
        }
        else if (levelButton != null && levelButton.name.Contains("Treasure") && levelButton.gameObject.activeSelf)
        {
            int episodeNumberFromLevelNumber = UserProfile.instance.GetEpisodeNumberFromLevelNumber(UserProfile.LastUnlokedLevel, string.Empty);
            // Treasure opens only when the episode of the last unlocked level is at or before the
            // episode being shown.
            if (episodeNumberFromLevelNumber <= EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber)
            {
                InputController.Instance.DisableInputForDelay(0.5f);
                GameUIController.instance.OnButtonTap(levelButton, GameUIController.ButtonType.Blue_Circle, true);
            }
        }
        else if (InputController.canInput && levelButton.Find("FreeGiftBox") != null)
        {
            var boostFreePowerScreen = GameController.instance.SpawnUIScreen("BoostFreePower", false, 1.75f);
            // Drops the first six characters of the button name and parses the rest, so a name
            // such as "Level-12" gives level 12; any other shape makes int.Parse throw.
            boostFreePowerScreen.GetComponent<BoostFreePower>().LevelNo = int.Parse(levelButton.name.Remove(0, 6).ToString());
        }
    }



    public void OnNextButtonPressed(Transform ClickedButton)
    {
        EpisodeScreen.instance.OnNextbuttonPressed(ClickedButton);
    }

    public void OnPreviousButtonPressed(Transform ClickedButton)
    {
        EpisodeScreen.instance.OnPreviousbuttonPressed(ClickedButton);
    }
}
