/*
 * Keeps the cross-promotion images of the other games. DataBaseManager downloads each icon and
 * banner named in the other-games list (UserProfile.SpotAdPriorityList) and hands it to
 * SaveBannerToPath, which writes it under the persistent data path in "Banners", under the image's
 * own name; CheckIfBannerExists looks there before a download. LoadSpotAdSprites turns the saved
 * images into sprites named after their files and groups them by game and kind into
 * spotAdSpriteList. Image names follow "<Kind>_<GameName>_<...>.<ext>", the form SpotAdButton
 * reads the game name from; a name holding "Icon" is an icon, any other a banner. Once loaded,
 * SpotAdsManager is told the banners are there and OnSpotAdBannerDownloaded is raised.
 * CheckForBannerCount says whether every image of the list is on disk and loaded, which the spot
 * ad needs before it is shown. DownloadSpotAdbannerInfoFromFirebase takes, for each game, which of
 * its banners the popup shows (ImageToDisplay, 1-based) from the remote config, the first by default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class CrossPromotionBannerManager : Singleton<CrossPromotionBannerManager>
{
    public List<SpotAdIconAndBanner> spotAdSpriteList = new List<SpotAdIconAndBanner>();

    public static Dictionary<string, int> ImageToDisplay = new Dictionary<string, int>();

    public static event Action OnSpotAdBannerDownloaded;

    const string BannerFolder = "Banners";

    string GetBannerPath(string bannerName)
    {
        return Application.persistentDataPath + "/" + BannerFolder + "/" + bannerName;
    }

    public bool CheckIfBannerExists(string bannerName)
    {
        return File.Exists(GetBannerPath(bannerName));
    }

    public void SaveBannerToPath(Texture2D texture, string bannerName)
    {
        Directory.CreateDirectory(Application.persistentDataPath + "/" + BannerFolder);
        File.WriteAllBytes(GetBannerPath(bannerName), texture.EncodeToPNG());
    }

    public void LoadSpotAdSprites(string folderName)
    {
        spotAdSpriteList = new List<SpotAdIconAndBanner>();
        DirectoryInfo directory = new DirectoryInfo(Application.persistentDataPath + "/" + folderName);
        if (directory.Exists)
        {
            // Icons first, as they are downloaded: SpotAdButton.ChangeImage takes a game's first group for its icons.
            foreach (FileInfo file in directory.GetFiles().OrderBy(f => f.Name.Contains("Icon") ? 0 : 1).ThenBy(f => f.Name))
            {
                string gameName = file.Name.Split('.')[0].Split('_')[1];
                string imageType = file.Name.Contains("Icon") ? "Icon" : "Banner";

                SpotAdIconAndBanner images = spotAdSpriteList.Find(f => f.GameName == gameName && f.ImageType == imageType);
                if (images == null)
                {
                    images = new SpotAdIconAndBanner { GameName = gameName, ImageType = imageType };
                    spotAdSpriteList.Add(images);
                }
                images.ImageList.Add(LoadSprite(file.FullName, file.Name));
            }
        }

        Singleton<SpotAdsManager>.Instance.IsBannerDownloaded = spotAdSpriteList.Count > 0;
        if (OnSpotAdBannerDownloaded != null)
        {
            OnSpotAdBannerDownloaded();
        }
    }

    Sprite LoadSprite(string filePath, string fileName)
    {
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(filePath));
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprite.name = fileName;
        return sprite;
    }

    public bool CheckForBannerCount()
    {
        List<OtherGamesBanner> games = UserProfile.SpotAdPriorityList;
        if (games == null || games.Count == 0 || spotAdSpriteList.Sum(f => f.ImageList.Count) == 0)
        {
            return false;
        }
        foreach (OtherGamesBanner game in games)
        {
            foreach (string imageName in game.IconName.Split(',').Concat(game.BannerName.Split(',')))
            {
                if (!CheckIfBannerExists(imageName))
                {
                    return false;
                }
            }
        }
        return true;
    }

    public void DownloadSpotAdbannerInfoFromFirebase()
    {
        foreach (OtherGamesBanner game in UserProfile.SpotAdPriorityList)
        {
            ImageToDisplay[game.GameName] = (int)FirebaseController.remoteConfig.GetLongValue("spotad_banner_" + game.GameName, 1);
        }
    }
}
