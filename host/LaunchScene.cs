// The launch scene's objects, as the engine would load them: each is built inactive, given its components and
// their inspector references, then activated, which runs Awake and OnEnable; Start follows on the first frame.
// The creator panel is on the canvas in the build made with the level designer, whose scene is built when loaded.
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LaunchScene
{
    public static void Build()
    {
        SceneManager.Builders["LevelCreator"] = LevelCreatorScene.Build;
        // The canvas is built as an inactive root, and its children become active only with it.
        // None of them runs Awake until every reference below is set.
        GameObject canvas = Inactive("UICanvas");
        Canvas uiCanvas = canvas.AddComponent<Canvas>();
        GameObject uiCameraObject = Child(canvas, "UICamera");
        Camera uiCamera = uiCameraObject.AddComponent<Camera>();
        uiCanvas.worldCamera = uiCamera;
        // The loading screen is set inactive on itself, so turning on the canvas at the end leaves
        // it hidden. GameUIController gets it as its loadingScreen.
        GameObject loading = Child(canvas, "LoadingEpisode");
        loading.AddComponent<CanvasGroup>();
        loading.AddComponent<LoadingEpisode>();
        loading.SetActive(false);
        // These panels only need to exist at their paths under the canvas. They stay inactive when
        // the canvas is activated.
        foreach (string name in new[] { "CommonSync", "Facebook-Sync", "Facebook-Sync-Successful", "Facebook-Sync-Unsuccessful" })
            Child(canvas, name).SetActive(false);
        // The creator panel is added to every build. Constants.withCreator, which Program sets
        // from --creator, decides only whether it starts active. The rename removes the "(Clone)"
        // suffix that Instantiate adds, so paths like "CreatorUI/…" resolve.
        GameObject creatorPanel = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Creator/CreatorUI"), canvas.transform);
        creatorPanel.name = "CreatorUI";
        creatorPanel.SetActive(Constants.withCreator);

        GameObject controller = Inactive("GameController");
        GameController game = controller.AddComponent<GameController>();
        // The inspector references are filled in while the object is still inactive, so
        // GameController's Awake already sees its canvas and UI camera.
        game.UICanvas = uiCanvas;
        game.UICamera = uiCamera;

        GameObject ui = Inactive("GameUIController");
        GameUIController gameUI = ui.AddComponent<GameUIController>();
        gameUI.loadingScreen = loading;
        gameUI.UIBGMusic = ui.AddComponent<AudioSource>();
        gameUI.BGMusic = new[] { new AudioClip(), new AudioClip(), new AudioClip() }; // its music (sounds are not shipped)

        GameObject camera = Inactive("Main Camera");
        // The tag lets Camera.main find this camera once it is active.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<MainMenuDataLoadAsync>();

        GameObject profile = Inactive("UserProfile");
        UserProfile user = profile.AddComponent<UserProfile>();
        user.AvatarDetails = Resources.Load<UserAvatar>("UserAvatar");
        user.levelSequenceScriptable = Resources.Load<LevelSequenceManager>("LevelSequenceManager");

        GameObject firebase = Inactive("FirebaseController");
        firebase.AddComponent<RemoteConfig>();
        firebase.AddComponent<Analytics>();
        firebase.AddComponent<Messaging>();
        firebase.AddComponent<FirebaseController>();

        GameObject input = Inactive("InputController");
        input.AddComponent<InputController>();

        GameObject hardLevels = Inactive("SetHardLevelData");
        SetHardLevelData hard = hardLevels.AddComponent<SetHardLevelData>();
        hard.episodehardlevelinfo = Resources.Load<EpidoseHardLevel>("EpidoseHardLevel");

        GameObject levelData = Inactive("LevelData");
        LevelSymbolGetter symbols = levelData.AddComponent<LevelSymbolGetter>();
        symbols.levelSymbolsInfo = Resources.Load<LevelSymbols>("LevelSymbols");
        symbols.themelevelSymbolsInfo = Resources.Load<LevelSymbols>("ThemeLevelSymbols");
        levelData.AddComponent<LevelDifficultiesGetter>().levelDifficultiesInfo = Resources.Load<LevelDifficulties>("LevelDifficulties");

        GameObject leaderBoard = Inactive("LeaderBoardManager_LC");
        leaderBoard.AddComponent<LeaderBoardManager_LC>();

        GameObject inApp = Inactive("InAppDataManager");
        inApp.AddComponent<InAppDataManager>();

        GameObject subscription = Inactive("SubscriptionController");
        subscription.AddComponent<SubscriptionController>();

        GameObject update = Inactive("UpdateManager");
        update.AddComponent<UpdateManager>();

        // Roots are activated in this order, and each one runs Awake and OnEnable as it turns on.
        // For example, GameController wakes before GameUIController, and both wake before
        // UpdateManager. Start runs later, on the first frame.
        foreach (GameObject root in new[] { canvas, controller, ui, camera, profile, firebase, input, hardLevels, levelData, leaderBoard, inApp, subscription, update })
            root.SetActive(true);
    }

    /// <summary>
    /// AddComponent on an object made here does not run Awake or OnEnable. They run only when
    /// Build's last loop activates the root.
    /// </summary>
    static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// With worldPositionStays false, the child sits at its parent's local origin. It is active
    /// itself but inactive in the hierarchy while its root is.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
