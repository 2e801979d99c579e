/*
 * Describes one episode on the scrolling map, with its backgrounds, level buttons, level range and
 * scroll velocity range, and switches it on or off. The isActive flag makes repeated Activate or
 * Deactivate calls do nothing. The first activation hands the episode to EpisodeScrollManager to
 * build its content, and isInitialized keeps that from running a second time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class VirtualEpisodeContent
{
    public string episodeNo;

    public List<GameObject> episodeBg;

    public int startLevel;

    public int endLevel;

    public float velocityStartRange;

    public float velocityEndRange;

    public bool isActive;

    public List<GameObject> levelButtons;

    public bool isInitialized;

    /// <summary>
    /// Initialization runs before the objects are shown, so its setup is in place when they appear.
    /// </summary>
    public void ActivateEpisode()
    {
        if (!isActive)
        {
            InitVirtialEpisode();
            episodeBg.ForEach(delegate (GameObject o)
            {
                o.SetActive(true);
            });
            levelButtons.ForEach(delegate (GameObject o)
            {
                o.SetActive(true);
            });
            isActive = true;
        }
    }

    public void DeActivateEpisode()
    {
        if (isActive)
        {
            episodeBg.ForEach(delegate (GameObject o)
            {
                o.SetActive(false);
            });
            levelButtons.ForEach(delegate (GameObject o)
            {
                o.SetActive(false);
            });
            isActive = false;
        }
    }

    public void InitVirtialEpisode()
    {
        if (!isInitialized)
        {
            // Passes this episode to the scroll manager; the flag is set afterwards, so an
            // exception leaves it unset and the next call retries.
            EpisodeScrollManager.Instance.InitializeEpisodeContent(this);
            isInitialized = true;
        }
    }

}
