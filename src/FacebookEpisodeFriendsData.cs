/*
 * Places Facebook friend avatars next to the level buttons on the episode map, one badge per level
 * that friends have reached. A fetch event, a direct call to ShowFriendsData, or a delayed Invoke
 * all run the same handler. It destroys earlier badges, filters and sorts friend progress, builds
 * a single or multiple-friend frame for each distinct level, and positions it beside that level's
 * button. OnEnable and OnDisable subscribe and unsubscribe the fetch and logout events, so badges
 * are built only while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class FacebookEpisodeFriendsData : MonoBehaviour
{
    public GameObject MultipleFriendsFrame;
    public GameObject SingleFriendFrame;
    /// <summary>
    /// Badges currently shown on the map, destroyed whenever the set is rebuilt, on disable and on
    /// logout.
    /// </summary>
    List<GameObject> fb_Display = new List<GameObject>();
    void OnEnable()
    {
        DestroyAllObjects();
        DataBaseManager.OnFriendsLastUnlockedLevelFetched += HandleOnFriendsLastUnlockedLevelFetched;
        FacebookManager.OnLogoutCompleted += OnLogoutCompleted;
    }

    void OnLogoutCompleted(bool obj)
    {
        DestroyAllObjects();
    }

    void OnDisable()
    {
        DestroyAllObjects();
        DataBaseManager.OnFriendsLastUnlockedLevelFetched -= HandleOnFriendsLastUnlockedLevelFetched;
        FacebookManager.OnLogoutCompleted -= OnLogoutCompleted;
    }

    void DestroyAllObjects()
    {
        if (fb_Display.Count > 0)
        {
            foreach (GameObject go in fb_Display)
            {
                Destroy(go);
            }
        }
    }
    public void ShowFriendsData()
    {
        if (!EpisodeScreenManager.instance.isEventLevel)
        {
            if (!EpisodeScrollManager.isStoryAnim)
            {
                HandleOnFriendsLastUnlockedLevelFetched();
            }
            else
            {
                // During the story animation the rebuild is delayed by ten seconds; Invoke finds
                // the handler by its string name.
                Invoke("HandleOnFriendsLastUnlockedLevelFetched", 10f);
            }
        }
    }

    void HandleOnFriendsLastUnlockedLevelFetched()
    {
        DestroyAllObjects();
        if (!EpisodeScreenManager.instance.isEventLevel)
        {
            EpisodeScreenManager.instance._movingObject.GetComponent<EpisodeScreenFrameMove>().DisableMultipleFriend();
            // Runs only when the player is logged in and more than one entry exists in the
            // playing-friends list.
            if (FacebookManager.Instance.isUserLoggedIn() && FacebookManager.Instance.lstPlayingFriendsData.Count > 1)
            {
                List<PlayingFriendsData> lstData = new List<PlayingFriendsData>();
                int StartLevel = 1;
                int EndLevel = UserProfile.TotalLevels;
                // Keeps friends whose last unlocked level lies within 1 to TotalLevels and drops
                // the player's own id.
                var getPlayingFriendByEpisode = FacebookManager.Instance.lstPlayingFriendsData.FindAll(f => f.LastUnlockedLevel >= StartLevel && f.LastUnlockedLevel <= EndLevel && f.id != FacebookManager.Instance.MeId);
                lstData.Clear();
                foreach (var mlist in getPlayingFriendByEpisode)
                {
                    lstData.Add(new PlayingFriendsData(mlist.id, mlist.name, mlist.LastUnlockedLevel));
                }

                if (lstData.Count > 0)
                {
                    // Sorting by level puts friends on the same level next to each other, so the
                    // LastLevel check below builds exactly one badge per distinct level.
                    lstData = lstData.OrderBy(data => data.LastUnlockedLevel).ToList();
                    GameObject fbImageLevel;
                    int LastLevel = 0, EpisodeNo = 0;
                    foreach (var mlist in lstData)
                    {
                        if (LastLevel != mlist.LastUnlockedLevel)
                        {
                            LastLevel = mlist.LastUnlockedLevel;
                            if (LastLevel < UserProfile.TotalLevels)
                            {
                                // Rounds up to the episode number: with 20 levels per episode,
                                // level 41 gives 2 + 1 = 3 and level 40 gives 2 + 0 = 2; at or
                                // past TotalLevels plain division is used.
                                int EpisodeCounter = (LastLevel % UserProfile.EpisodeTotalLevels) == 0 ? 0 : 1;
                                EpisodeNo = LastLevel / UserProfile.EpisodeTotalLevels + EpisodeCounter;
                            }
                            else
                                EpisodeNo = LastLevel / UserProfile.EpisodeTotalLevels;

                            // Counts friends on this level to choose the frame; the count also
                            // goes into the badge name, e.g. "FBLevelFRImg_3_40".
                            int friendCount = lstData.FindAll(data => data.LastUnlockedLevel == mlist.LastUnlockedLevel).Count;
                            if (friendCount > 1)
                            {
                                fbImageLevel = Instantiate(MultipleFriendsFrame) as GameObject;
                                fbImageLevel.gameObject.SetActive(false);
                                fbImageLevel.name = "FBLevelFRImg_" + friendCount + "_" + LastLevel;
                                int userIndex = lstData.FindIndex(data => data.id == FacebookManager.Instance.MeId);
                                int userLastLevel = -1;
                                if (userIndex > -1)
                                    userLastLevel = lstData[userIndex].LastUnlockedLevel;
                                // The multiple frame shows the entry with the player's id when it
                                // sits on this level, otherwise the current friend; an image not
                                // yet downloaded gets a FacebookImageUpdator that receives the id.
                                if (userLastLevel == LastLevel)
                                {
                                    if (lstData[userIndex].isImageDownloaded)
                                    {
                                        fbImageLevel.transform.Find("user_fb_Image").GetComponent<UnityEngine.UI.Image>().sprite = lstData[userIndex].sprite;
                                    }
                                    else
                                    {
                                        var imageupdater = fbImageLevel.transform.Find("user_fb_Image").gameObject.AddComponent<FacebookImageUpdator>();
                                        imageupdater.Fb_Id = lstData[userIndex].id;
                                    }
                                }
                                else
                                {
                                    if (mlist.isImageDownloaded)
                                    {
                                        fbImageLevel.transform.Find("user_fb_Image").GetComponent<UnityEngine.UI.Image>().sprite = mlist.sprite;
                                    }
                                    else
                                    {
                                        var imageupdater = fbImageLevel.transform.Find("user_fb_Image").gameObject.AddComponent<FacebookImageUpdator>();
                                        imageupdater.Fb_Id = mlist.id;
                                    }
                                }
                            }
                            else
                            {
                                fbImageLevel = Instantiate(SingleFriendFrame) as GameObject;
                                fbImageLevel.gameObject.SetActive(false);
                                fbImageLevel.name = "FBLevelFRImg_" + 1 + "_" + LastLevel;
                                if (mlist.isImageDownloaded)
                                {
                                    fbImageLevel.transform.Find("user_fb_Image").GetComponent<UnityEngine.UI.Image>().sprite = mlist.sprite;
                                }
                                else
                                {
                                    var imageupdater = fbImageLevel.transform.Find("user_fb_Image").gameObject.AddComponent<FacebookImageUpdator>();
                                    imageupdater.Fb_Id = mlist.id;
                                }
                            }
                            fbImageLevel.transform.Find("user_fb_Image").gameObject.SetActive(true);
                            if (EpisodeScreenManager.instance._container_episodeLevel != null)
                            {
                                var getLevelRenderer = ((RectTransform)EpisodeScreenManager.instance._container_episodeLevel).transform.Find("Level-" + LastLevel);
                                if (getLevelRenderer != null)
                                {
                                    // Parenting to the level button first with worldPositionStays
                                    // false makes the offsets below relative to that button.
                                    fbImageLevel.transform.SetParent(((RectTransform)EpisodeScreenManager.instance._container_episodeLevel).transform.Find("Level-" + LastLevel), false);
                                    fbImageLevel.GetComponent<RectTransform>().SetAsFirstSibling();
                                    fbImageLevel.transform.localScale = Vector3.one;
                                    // Buttons between 40 and 180 or left of -180 get the badge 80
                                    // units to the right; all others get it 80 units to the left.
                                    if (getLevelRenderer.localPosition.x > 40 && getLevelRenderer.localPosition.x < 180)
                                    {
                                        fbImageLevel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(80, 15, 0);
                                    }
                                    else if (getLevelRenderer.localPosition.x < -180)
                                    {
                                        fbImageLevel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(80, 15, 0);
                                    }
                                    else
                                    {
                                        fbImageLevel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-80, 15, 0);
                                    }
                                    
                                    fbImageLevel.gameObject.SetActive(true);
                                    // Moving it to the container keeps its world position, and
                                    // being last sibling draws it above the level buttons.
                                    fbImageLevel.transform.SetParent(EpisodeScreenManager.instance._container_episodeLevel);
                                    fbImageLevel.GetComponent<RectTransform>().SetAsLastSibling();
                                    fb_Display.Add(fbImageLevel);
                                    fbImageLevel = null;
                                }
                                else
                                {
                                    // Badges for levels whose button is not found, or when there
                                    // is no level container, are destroyed rather than kept.
                                    Destroy(fbImageLevel);
                                    fbImageLevel = null;
                                }
                            }
                            else
                            {
                                Destroy(fbImageLevel);
                                fbImageLevel = null;
                            }
                        }
                    }
                }
            }
        }
    }
}
