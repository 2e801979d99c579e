/*
 * Pairs a user id with an image URL, both stored exactly as passed in.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ImageUrlDownload
{
    public string uid;
    public string userUrl;

    public ImageUrlDownload(string _uid, string _userUrl)
    {
        uid = _uid;
        userUrl = _userUrl;
    }
}
