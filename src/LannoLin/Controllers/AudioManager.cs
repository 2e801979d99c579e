/*
 * Holds the on/off switches for sound, music, vibration and 3D touch as static state, saves each
 * one to PlayerPrefs and raises a matching event whenever it is set. initAudioStatus must run
 * first to load the saved values; until then sound, music and 3D touch read as on and vibration as
 * off. Each Toggle method only flips the current value through its Set method, so every change
 * goes through the same write-and-notify path, whether it was loaded or toggled. Stored ints are
 * inverted: 0 means enabled and 1 means disabled.
 */
using System;
using UnityEngine;
using LannoLin;

namespace LannoLin.Controllers
{
    public static class AudioManager
    {
        /// <summary>
        /// Each event receives the new value of its switch after it has been stored, and
        /// subscribers are also called while initAudioStatus loads the saved values.
        /// </summary>
        public static event Action<bool> OnSoundStatusChangedEvent;
        public static event Action<bool> OnMusicStatusChangedEvent;
        public static event Action<bool> OnVibrateStatusChangedEvent;
        public static event Action<bool> On3DTouchStatusChangedEvent;

        private static bool SoundStatus = true;
        private static bool MusicStatus = true;
        private static bool VibrateStatus;
        private static bool Touch3DStatus = true;
        public static bool isVibrateSupported;
        public static bool isHapticFeedBackSupported;
        public static bool is3DTouchAvailable;
        private static bool doForceStopVibrate = true;


        public static bool isSoundEnabled { get { return SoundStatus; } }
        public static bool isMusicEnabled { get { return MusicStatus; } }
        public static bool isVibrateEnabled { get { return VibrateStatus; } }
        public static bool is3DTouchEnabled { get { return Touch3DStatus; } }

        public static void initAudioStatus()
        {
            // Because 0 means enabled, a missing key leaves sound and music on, while the default
            // of 1 leaves 3D touch and vibration off on first launch. Loading goes through the
            // setters, so it rewrites each key and fires every event once.
            SetSoundStatus((PlayerPrefs.GetInt("isSoundEnabled", 0)) == 0 ? true : false);
            SetMusicStatus((PlayerPrefs.GetInt("isMusicEnabled", 0)) == 0 ? true : false);
            Set3DTouchStatus((PlayerPrefs.GetInt("is3DTouchEnabled", 1)) == 0 ? true : false);
            // Only read here and never written by any method in this class; a missing key yields
            // false.
            is3DTouchAvailable = (PlayerPrefs.GetInt("is3DTouchAvailable", 1)) == 0 ? true : false;

			int vibrateStatus = PlayerPrefs.GetInt("isVibrateEnabled", 1);
			SetVibrateStatus((vibrateStatus == 0) ? true : false);

        }

        public static void ToggleSoundStatus()
        {
            if (isSoundEnabled) {
                SetSoundStatus(false);
            } else {
                SetSoundStatus(true);
            }
        }

        public static void ToggleMusicStatus()
        {
            if (isMusicEnabled)
            {
                SetMusicStatus(false);
            }
            else
            {
                SetMusicStatus(true);
            }
        }

		public static void ToggleVibrateStatus()
		{
            if (isVibrateEnabled)
            {
                SetVibrateStatus(false);
            }
            else
            {
                SetVibrateStatus(true);
            }
		}

		public static void Toggle3DTouchStatus()
		{
            if (is3DTouchEnabled)
            {
                Set3DTouchStatus(false);
            }
            else
            {
                Set3DTouchStatus(true);
            }
		}

        public static void SetMusicStatus(bool Status)
        {
            MusicStatus = Status;
			// Written as 0 for on and 1 for off, the reverse of the usual convention, so
			// initAudioStatus must keep reading it the same way.
			PlayerPrefs.SetInt("isMusicEnabled", (Status ? 0 : 1));

            // If there is subscriber event registered, fire music status event
            if (OnMusicStatusChangedEvent != null)
                OnMusicStatusChangedEvent(isMusicEnabled);
        }

        public static void SetSoundStatus(bool Status)
        {
            SoundStatus = Status;
            PlayerPrefs.SetInt("isSoundEnabled", (Status ? 0 : 1));

            // If there is subscriber event registered, fire sound status event
            if (OnSoundStatusChangedEvent != null)
                OnSoundStatusChangedEvent(isSoundEnabled);
        }

        public static void SetVibrateStatus(bool Status)
        {
			VibrateStatus = Status;
			PlayerPrefs.SetInt("isVibrateEnabled", (Status ? 0 : 1));

			// If there is subscriber event registered, fire vibrate status event
			if (OnVibrateStatusChangedEvent != null)
				OnVibrateStatusChangedEvent(VibrateStatus);
        }

        public static void Set3DTouchStatus(bool Status)
        {
            Touch3DStatus = Status;
            PlayerPrefs.SetInt("is3DTouchEnabled", (Status ? 0 : 1));
            // If there is subscriber event registered, fire touch3D status event
            if (On3DTouchStatusChangedEvent != null)
                On3DTouchStatusChangedEvent(Touch3DStatus);
        }

        public static void Update3DTouchAvailableStatus(bool status)
        {
            PlayerPrefs.SetInt("HasShown3DTouchHelp", 1);
        }
    }
}
