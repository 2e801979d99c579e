/*
 * The cross-promotion images of one other game, of one kind: ImageType "Icon" (the spot-ad button,
 * in "Enabled" and "Disabled" versions) or "Banner" (the try-other-games popup). Filled by
 * CrossPromotionBannerManager.LoadSpotAdSprites from the images saved on disk.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpotAdIconAndBanner
{
    public string GameName;
    public string ImageType;
    public List<Sprite> ImageList = new List<Sprite>();
}
