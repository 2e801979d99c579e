/*
 * Small helpers the scripts share: string parsing that falls back to the caller's default,
 * a screen's own despawn, and the AudioSource of a transform.
 */
using System;
using UnityEngine;

public static class ExtentionMethods
{
    // Parses an int; a string that is not a number gives the default.
    public static int TryParseInt(this string value, int defaultValue = 0)
    {
        int result;
        return int.TryParse(value, out result) ? result : defaultValue;
    }

    // Parses a float; a string that is not a number gives the default.
    public static float TryParseFloat(this string value, float defaultValue = 0f)
    {
        float result;
        return float.TryParse(value, out result) ? result : defaultValue;
    }

    // Parses a date and time; a string that is not one gives the fallback.
    public static DateTime TryParseDateTime(this string value, DateTime defaultValue)
    {
        DateTime result;
        return DateTime.TryParse(value, out result) ? result : defaultValue;
    }

    // A screen takes itself off the screen stack at once, without its despawn animation.
    public static void OnUIScreenDespawn(this GameObject screen)
    {
        if (GameController.instance.PeekScreen() == screen)
        {
            GameController.instance.PopScreeen();
        }
        GameController.instance.OnUIScreenScreenDespawnDone(screen);
    }

    // The AudioSource that plays this object's sounds; one is added when the object has none.
    public static AudioSource audioSource(this Transform transform)
    {
        AudioSource source = transform.GetComponent<AudioSource>();
        if (source == null)
        {
            source = transform.gameObject.AddComponent<AudioSource>();
        }
        return source;
    }
}
