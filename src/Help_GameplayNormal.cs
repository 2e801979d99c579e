/*
 * Drives a guided step over the gameplay screen. It tweens a character, a board and a text in,
 * then, keyed by a string, sets the text's txtID and lays out a dark backdrop, mask circles, a
 * shine image, a bouncing arrow and an animated hand around one gameplay or UI element, often
 * raising that element's sorting order. It reads and changes shared scene state through the
 * GamePlay.instance and GamePlay_UI.instance singletons and the static GamePlay.isFire flag. Awake
 * must register Instance before callers reach VisiblePopup through it. CalculateHelpPosition
 * supplies a vertical offset for tall screens, ArrowAnimation loops the arrow, and okButtonClick
 * closes the step through GamePlay.DestroyHelp.
 */
using UnityEngine;
using LannoLin.Controllers;
using DG.Tweening;
using UnityEngine.UI;


public class Help_GameplayNormal : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later copy destroys its own GameObject and
    /// leaves this reference unchanged.
    /// </summary>
    public static Help_GameplayNormal Instance;

    /// <summary>
    /// The serialized references below are assigned in the inspector. VisiblePopup uses them
    /// without null checks, so an empty slot throws as soon as a case touches it.
    /// </summary>
    [SerializeField]
    GameObject Girl;
    [SerializeField]
    GameObject Board;
    [SerializeField]
    GameObject Text;
    /// <summary>
    /// MaskObject and MaskObject1 are placed and scaled in the UI's local space, with the z values
    /// the cases set (145 or 155). Cases that have no target to frame turn MaskObject off.
    /// </summary>
    [SerializeField]
    GameObject MaskObject;
    [SerializeField]
    GameObject Arrow;
    [SerializeField]
    GameObject Hand;
    [SerializeField]
    GameObject Button;
    /// <summary>
    /// The dark backdrop. Each case fades its Image alpha to 1 over 0.01 seconds, except
    /// RainbowShootHelp_Last, which uses 0.7. Several cases also move it to z 155 or 243.
    /// </summary>
    [SerializeField]
    GameObject BlackBg;
    [SerializeField]
    GameObject MaskObject1;
    [SerializeField]
    GameObject ShineImage;

    public bool IsHelpFinish;

    void Start()
    {

    }


    /// <summary>
    /// Keeps one instance. The early return matters: without it a duplicate would overwrite
    /// Instance even though Destroy has already been requested for its GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;

    }


    /// <summary>
    /// Starts the shared intro tweens, then applies one layout chosen by HelpDesc. An unknown
    /// string reaches the default branch, so only the intro tweens run and no element is
    /// positioned.
    /// </summary>
    public void VisiblePopup(string HelpDesc)
    {
        // The X scale starts at once and the Y scale 0.1 seconds later, both with OutBack easing.
        // The two axes therefore overshoot and settle at different moments. The board follows
        // after 0.2 seconds.
        Girl.transform.DOScaleX(1f, 0.4f).SetEase(Ease.OutBack);
        Girl.transform.DOScaleY(1f, 0.4f).SetEase(Ease.OutBack).SetDelay(0.1f);
        Board.transform.DOScale(Vector3.one, 0.3f).SetDelay(0.2f);
        // Color is a struct, so this copy is edited and passed to DOColor. Only alpha changes, so
        // the text fades to full opacity over 0.3 seconds after a 0.3 second delay while keeping
        // its RGB.
        Color color = Text.GetComponent<Text>().color;
        color.a = 1.0f;
        Text.transform.GetComponent<Text>().DOColor(color, 0.3f).SetEase(Ease.OutCubic).SetDelay(0.3f);
        // y is 0 on normal screens. On extra-tall screens it is added to the board, mask, shine
        // and arrow positions so they move together with the content.
        float y = CalculateHelpPosition();
        switch (HelpDesc)
        {
            case "TapBubble":
                // Here the backdrop fade is started and then the backdrop is deactivated at once.
                // This step shows no dark layer, only the arrow and text.
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                BlackBg.SetActive(false);
                MaskObject.SetActive(false);
                Arrow.SetActive(true);
                // The arrow has to be placed before ArrowAnimation runs, because that method
                // builds its first target from the anchoredPosition it reads at call time. Here it
                // bounces between y -49 and about -11.
                Arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -49f);
                ArrowAnimation(0f, 38f);
                Girl.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 374f);
                Arrow.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 0f);
                Text.GetComponent<LocaleText_uGUI>().txtID = "HoldAndTapToHit_Desc";
                Text.SetActive(true);
                break;
            case "SwapBubble":
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                Hand.SetActive(true);
                Arrow.SetActive(false);
                ShineImage.SetActive(true);
                ShineImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -246f, 0);
                ShineImage.GetComponent<RectTransform>().localScale = new Vector2(1.7f, 1.7f);
                Hand.SetActive(true);
                Hand.GetComponent<RectTransform>().anchoredPosition = new Vector2(40f, -348f);
                Hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                Hand.GetComponent<Animator>().SetTrigger("OnfireClick");
                // This case clears the static GamePlay.isFire flag and CollectCake sets it. Other
                // cases leave whatever value the last step left.
                GamePlay.isFire = false;
                Text.GetComponent<LocaleText_uGUI>().txtID = "SwapBubble_Desc";
                Text.SetActive(true);
                break;
            case "CollectCake":
                // Raises the bomb tracker to sorting order 3 and the ball, its shine and the
                // trajectory line to 4. Among renderers in the same sorting layer, they then draw
                // in front of those with lower orders.
                GamePlay.instance.bomb_tracker.GetComponent<SpriteRenderer>().sortingOrder = 3;
                GamePlay.instance.transform.Find("Walls/Ball1").GetComponent<SpriteRenderer>().sortingOrder = 4;
                GamePlay.instance.transform.Find("Walls/Ball1/ball_shine").GetComponent<SpriteRenderer>().sortingOrder = 4;
                GamePlay.instance.transform.Find("Trejectory/GameObject").GetComponent<LineRenderer>().sortingOrder = 4;
                BlackBg.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 155);
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                // The offset shifts the board, mask and shine by the same amount. For example, y =
                // 72 puts the board parent at 379, the mask at local y 147 and the shine at 147.6.
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 307f + y);
                // A Vector2 assigned to anchoredPosition3D converts with z set to 0, so this also
                // resets the grandparent's z.
                Board.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition3D = new Vector2(0f, 41f);
                MaskObject.transform.localPosition = new Vector3(0, 75f + y, 145);
                MaskObject.transform.localScale = new Vector3(135f, 135f);
                Text.GetComponent<LocaleText_uGUI>().txtID = "ColorCakeCollect_Desc";
                Arrow.SetActive(true);
                Arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(81f, -122f, 00f);
                ArrowAnimation(15f, 27f);
                ShineImage.SetActive(true);
                ShineImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 75.6f + y, 0);
                ShineImage.GetComponent<RectTransform>().localScale = new Vector2(1.13f, 1.13f);
                GamePlay.isFire = true;
                Text.SetActive(true);
                break;
            case "FirePowerMold":
                // The three FirePower cases differ only in the txtID they set. Each raises the
                // canvas that parents FillBarNew to order 3 and aims the hand at that canvas.
                GamePlay_UI.instance.FillBarNew.transform.parent.GetComponent<Canvas>().sortingOrder = 3;
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 156f);
                MaskObject.SetActive(false);
                Text.GetComponent<LocaleText_uGUI>().txtID = "OnfireMoldTap_Desc";
                Hand.SetActive(true);
                // The hand is placed in world space, 0.79 to the right of and 0.46 above the fill
                // bar's parent, at z -1. Its rotation is fixed to 90 degrees.
                Hand.GetComponent<RectTransform>().position = new Vector3(GamePlay_UI.instance.FillBarNew.transform.parent.position.x + 0.79f, GamePlay_UI.instance.FillBarNew.transform.parent.position.y + 0.46f, -1.0f);
                Hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                Hand.GetComponent<Animator>().SetTrigger("OnfireClick");
                Button.SetActive(false);
                ArrowAnimation(0f, 57f);
                Text.SetActive(true);
                break;
            case "FirePowerStripe":
                GamePlay_UI.instance.FillBarNew.transform.parent.GetComponent<Canvas>().sortingOrder = 3;
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 156f);
                MaskObject.SetActive(false);
                Text.GetComponent<LocaleText_uGUI>().txtID = "OnfireStripeTap_Desc";
                Hand.SetActive(true);
                Hand.GetComponent<RectTransform>().position = new Vector3(GamePlay_UI.instance.FillBarNew.transform.parent.position.x + 0.79f, GamePlay_UI.instance.FillBarNew.transform.parent.position.y + 0.46f, -1.0f);
                Hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                Hand.GetComponent<Animator>().SetTrigger("OnfireClick");
                Button.SetActive(false);
                ArrowAnimation(0f, 57f);
                Text.SetActive(true);
                break;
            case "FirePowerFireBall":
                GamePlay_UI.instance.FillBarNew.transform.parent.GetComponent<Canvas>().sortingOrder = 3;
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 156f);
                MaskObject.SetActive(false);
                Text.GetComponent<LocaleText_uGUI>().txtID = "OnfireFireBallTap_Desc";
                Hand.SetActive(true);
                Hand.GetComponent<RectTransform>().position = new Vector3(GamePlay_UI.instance.FillBarNew.transform.parent.position.x + 0.79f, GamePlay_UI.instance.FillBarNew.transform.parent.position.y + 0.46f, -1.0f);
                Hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                Hand.GetComponent<Animator>().SetTrigger("OnfireClick");
                Button.SetActive(false);
                ArrowAnimation(0f, 57f);
                Text.SetActive(true);
                break;
            // Unlike CollectCake, this lowers the ball and its shine to order 2 and the trajectory
            // line to 3. The boss mesh and the Boss2Health canvas are raised to 3. Two masks are
            // used: a large one over the boss and a small one at y -210.
            case "Boss":
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                GamePlay.instance.transform.Find("Walls/Ball1").GetComponent<SpriteRenderer>().sortingOrder = 2;
                GamePlay.instance.transform.Find("Walls/Ball1/ball_shine").GetComponent<SpriteRenderer>().sortingOrder = 2;
                GamePlay.instance.transform.Find("Trejectory/GameObject").GetComponent<LineRenderer>().sortingOrder = 3;
                // Moves the boss to a fixed local position so the mask and shine framing it line
                // up. BossImageHelp_Last sets the same position.
                GamePlay.instance.transform.Find("BG/MiddlePanel/BossSpineVillan/Boss").GetComponent<Transform>().localPosition = new Vector3(2.15f, -3.41f, -1);
                BlackBg.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 243);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 339 + y);
                MaskObject.transform.localScale = new Vector2(235f, 235f);
                MaskObject.transform.localPosition = new Vector3(0, 113.4f + y, 155);
                MaskObject1.SetActive(true);
                MaskObject1.transform.localPosition = new Vector3(0, -210, 145);
                MaskObject1.transform.localScale = new Vector2(55, 55);

                ShineImage.SetActive(true);
                ShineImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 113.4f + y, 0);
                ShineImage.GetComponent<RectTransform>().localScale = new Vector2(2, 2);

                GamePlay.instance.transform.Find("BG/MiddlePanel/BossSpineVillan/Boss").GetComponent<MeshRenderer>().sortingOrder = 3;
                GamePlay_UI.instance.transform.Find("Boss2Health").GetComponent<Canvas>().sortingOrder = 3;
                Board.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition3D = new Vector2(0f, 41f);

                Text.GetComponent<LocaleText_uGUI>().txtID = "BossInGame_Desc";
                Arrow.SetActive(true);
                Arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -125, 0);
                Arrow.transform.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                ArrowAnimation(0f, 27f);
                Text.SetActive(true);
                // Invoke finds the method by its name string 1 second later. Renaming
                // oncompleteBoss2HealthSliderMove without changing this string means the call is
                // simply never made.
                Invoke("oncompleteBoss2HealthSliderMove", 1.0f);
                break;
            // Hides the mask and frames nothing. The board goes low (55 + y) and the grandparent
            // moves to y -93, while the boss and its health canvas are raised to order 3.
            case "BossImageHelp_Last":

                MaskObject.SetActive(false);
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                BlackBg.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 243);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 55 + y);
                GamePlay.instance.transform.Find("BG/MiddlePanel/BossSpineVillan/Boss").GetComponent<Transform>().localPosition = new Vector3(2.15f, -3.41f, -1);
                GamePlay.instance.transform.Find("BG/MiddlePanel/BossSpineVillan/Boss").GetComponent<MeshRenderer>().sortingOrder = 3;
                GamePlay_UI.instance.transform.Find("Boss2Health").GetComponent<Canvas>().sortingOrder = 3;
                Board.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition3D = new Vector2(0f, -93f);
                Text.GetComponent<LocaleText_uGUI>().txtID = "txtSplatBoss";
                GamePlay.instance.transform.Find("BG/MiddlePanel/BossSpineVillan/Boss").GetComponent<MeshRenderer>().sortingOrder = 3;
                GamePlay_UI.instance.transform.Find("Boss2Health").GetComponent<Canvas>().sortingOrder = 3;

                Arrow.SetActive(true);
                // With the arrow rotated -88 degrees, ArrowAnimation(27, 0) moves it sideways
                // only. It goes from x 135 to x 108 and then back by 27.
                Arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(135, -348, 0);
                Arrow.transform.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0f, 0f, -88f));
                ArrowAnimation(27f, 0f);
                Text.SetActive(true);
                Invoke("oncompleteBoss2HealthSliderMove", 1.0f);
                break;

            // The rainbow, swap and big-blast purchase cases differ only in the power slot
            // (Power_4, Power_5, Power_7) and the txtID.
            case "RainbowHelp":

                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 91 + y);
                MaskObject.SetActive(false);
                GameObject rainbowObject = GamePlay_UI.instance.transform.Find("BottomContent/PowerContent/PowerContent/Power_4").gameObject;
                // Adding a Canvas with overrideSorting lets this one button sort at order 3 apart
                // from its parent canvas. The GraphicRaycaster added with it lets that nested
                // canvas receive UI pointer events. AddComponent runs each time the case is
                // called.
                rainbowObject.AddComponent<Canvas>();
                rainbowObject.GetComponent<Canvas>().overrideSorting = true;
                rainbowObject.GetComponent<Canvas>().sortingOrder = 3;
                rainbowObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
                // Expects a Canvas already present on Enable/Img-PowerCountBg. If that child or
                // component is missing, the chain throws before the text is set.
                rainbowObject.transform.Find("Enable/Img-PowerCountBg").GetComponent<Canvas>().sortingOrder = 3;
                Text.GetComponent<LocaleText_uGUI>().txtID = "RainbowPowerPurchaseClick_Desc";
                Hand.SetActive(true);
                // The hand sits 0.72 world units up and to the right of the power button and keeps
                // the button's z.
                Hand.GetComponent<RectTransform>().position = new Vector3(rainbowObject.transform.position.x + 0.72f, rainbowObject.transform.position.y + 0.72f, rainbowObject.transform.position.z);
                Hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                Hand.GetComponent<Animator>().SetTrigger("OnfireClick");
                Button.SetActive(false);
                Text.SetActive(true);
                break;
            case "RainbowShootHelp_Last":
                // The only case that fades the backdrop to 0.7 alpha, so the play area stays
                // partly visible behind the mask.
                BlackBg.GetComponent<Image>().DOFade(0.7f, 0.01f);
                GamePlay.instance.transform.Find("Walls/Power").GetComponent<SpriteRenderer>().sortingOrder = 3;
                GamePlay.instance.transform.Find("Trejectory/GameObject").GetComponent<LineRenderer>().sortingOrder = 2;
                BlackBg.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 243);
                // The board parent is positioned and then deactivated, so this step shows no
                // board. Because the text's active state is still set, the text only appears if it
                // is not under that parent.
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 156f);
                Board.transform.parent.gameObject.SetActive(false);
                MaskObject.SetActive(true);
                MaskObject.transform.localPosition = new Vector3(0, 344f + y, 145);
                MaskObject.transform.localScale = new Vector3(165f, 165f);
                Text.GetComponent<LocaleText_uGUI>().txtID = "RainbowPowerPurchaseShoot_Desc";
                Button.SetActive(false);
                Arrow.SetActive(true);
                Arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 145f);
                Arrow.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                ArrowAnimation(0f, 45f);
                Text.SetActive(true);
                break;
            case "Swappower":
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 156f);
                MaskObject.SetActive(false);
                GameObject swapObject = GamePlay_UI.instance.transform.Find("BottomContent/PowerContent/PowerContent/Power_5").gameObject;
                swapObject.AddComponent<Canvas>();
                swapObject.GetComponent<Canvas>().overrideSorting = true;
                swapObject.GetComponent<Canvas>().sortingOrder = 3;
                swapObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
                swapObject.transform.Find("Enable/Img-PowerCountBg").GetComponent<Canvas>().sortingOrder = 3;
                Text.GetComponent<LocaleText_uGUI>().txtID = "SwapPowerPurchaseClick_Desc";
                Hand.SetActive(true);
                Hand.GetComponent<RectTransform>().position = new Vector3(swapObject.transform.position.x + 0.72f, swapObject.transform.position.y + 0.72f, swapObject.transform.position.z);
                Hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                Hand.GetComponent<Animator>().SetTrigger("OnfireClick");
                Button.SetActive(false);
                Text.SetActive(true);
                break;
            case "BigBlastPower":
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 156f);
                MaskObject.SetActive(false);
                GameObject bigBlastObject = GamePlay_UI.instance.transform.Find("BottomContent/PowerContent/PowerContent/Power_7").gameObject;
                bigBlastObject.AddComponent<Canvas>();
                bigBlastObject.GetComponent<Canvas>().overrideSorting = true;
                bigBlastObject.GetComponent<Canvas>().sortingOrder = 3;
                bigBlastObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
                bigBlastObject.transform.Find("Enable/Img-PowerCountBg").GetComponent<Canvas>().sortingOrder = 3;
                Text.GetComponent<LocaleText_uGUI>().txtID = "MoldPowerPurchaseClick_Desc";
                Hand.SetActive(true);
                Hand.GetComponent<RectTransform>().position = new Vector3(bigBlastObject.transform.position.x + 0.72f, bigBlastObject.transform.position.y + 0.72f, bigBlastObject.transform.position.z);
                Hand.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                Hand.GetComponent<Animator>().SetTrigger("OnfireClick");
                Button.SetActive(false);
                Text.SetActive(true);
                break;
            case "PhysicsRotate_Last":
                GamePlay.instance.transform.Find("Walls/Ball1").GetComponent<SpriteRenderer>().sortingOrder = 2;
                GamePlay.instance.transform.Find("Walls/Ball1/ball_shine").GetComponent<SpriteRenderer>().sortingOrder = 2;
                GamePlay.instance.transform.Find("Trejectory/GameObject").GetComponent<LineRenderer>().sortingOrder = 3;
                BlackBg.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 243);
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 324f);
                MaskObject.transform.localScale = new Vector2(135f, 135f);
                // This mask is the only one offset sideways (x 171) and is placed before the
                // arrow. ArrowAnimation(20, -20) moves the arrow from (84, -119) toward (64, -139)
                // and then reverses by the same amounts.
                MaskObject.transform.localPosition = new Vector3(171f, 66f + y, 155);
                MaskObject1.SetActive(true);
                MaskObject1.transform.localPosition = new Vector3(0, -210, 145);
                MaskObject1.transform.localScale = new Vector2(55, 55);
                GamePlay.instance.transform.Find("BG/MiddlePanel/BossSpineVillan/Boss").GetComponent<MeshRenderer>().sortingOrder = 3;
                GamePlay_UI.instance.transform.Find("Boss2Health").GetComponent<Canvas>().sortingOrder = 3;
                Board.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition3D = new Vector2(0f, 41f);
                Text.GetComponent<LocaleText_uGUI>().txtID = "PhysicsRotate_Desc";
                Arrow.SetActive(true);
                Arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(84f, -119f, 00f);
                Arrow.transform.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0f, 0f, -34f));
                ArrowAnimation(20f, -20f);
                Text.SetActive(true);
                break;
            // Mirrors PhysicsRotate_Last's sorting changes and second mask, but centres the main
            // mask and shine on x 0. With y = 72 they sit at 283 and 279.7.
            case "BigBlastPowerImageHelp_Last":
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                GamePlay.instance.transform.Find("Walls/Ball1").GetComponent<SpriteRenderer>().sortingOrder = 2;
                GamePlay.instance.transform.Find("Walls/Ball1/ball_shine").GetComponent<SpriteRenderer>().sortingOrder = 2;
                GamePlay.instance.transform.Find("Trejectory/GameObject").GetComponent<LineRenderer>().sortingOrder = 3;
                BlackBg.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 243);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 404f + y);
                MaskObject.SetActive(true);
                MaskObject.transform.localPosition = new Vector3(0, 211f + y, 145);
                MaskObject.transform.localScale = new Vector3(165f, 165f);
                MaskObject1.SetActive(true);
                MaskObject1.transform.localPosition = new Vector3(0, -210, 145);
                MaskObject1.transform.localScale = new Vector2(55, 55);
                ShineImage.SetActive(true);
                ShineImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 207.7f + y, 0);
                ShineImage.GetComponent<RectTransform>().localScale = new Vector3(1.41f, 1.41f, 1.41f);
                Text.GetComponent<LocaleText_uGUI>().txtID = "MoldPowerPurchaseShoot_Desc";
                Button.SetActive(false);
                Arrow.SetActive(true);
                Arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -76f);
                Arrow.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                ArrowAnimation(0f, 25f);
                Text.SetActive(true);
                break;
            // The Intro and Fill cases differ only in txtID. Of the cases that touch Button, these
            // two are the only ones that turn it on; the others turn it off.
            case "FirePowerMoldIntro":
                GamePlay_UI.instance.FillBarNew.transform.parent.GetComponent<Canvas>().sortingOrder = 3;
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 156f);
                MaskObject.SetActive(false);
                Text.GetComponent<LocaleText_uGUI>().txtID = "OnFire_Intro";
                Hand.SetActive(false);
                // A Vector2 is written into anchoredPosition3D, so z becomes 0. For y = 72 the
                // arrow starts at (-111, -488). At 126 degrees of rotation, ArrowAnimation(33,
                // -23) moves it 33 left and 23 down, then back.
                Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector2(-111f, -(416 + y));
                Text.SetActive(true);
                Button.SetActive(true);
                Arrow.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0f, 0f, 126f));
                Arrow.SetActive(true);
                ArrowAnimation(33f, -23f);
                break;
            case "FirePowerMoldFill":
                GamePlay_UI.instance.FillBarNew.transform.parent.GetComponent<Canvas>().sortingOrder = 3;
                BlackBg.GetComponent<Image>().DOFade(1f, 0.01f);
                Board.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 156f);
                MaskObject.SetActive(false);
                Text.GetComponent<LocaleText_uGUI>().txtID = "OnFire_Fill";
                Hand.SetActive(false);
                Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector2(-111f, -(416 + y));
                Text.SetActive(true);
                Button.SetActive(true);
                Arrow.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0f, 0f, 126f));
                Arrow.SetActive(true);
                ArrowAnimation(33f, -23f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Loops the arrow between two points, 0.6 seconds per leg. The first leg targets x - xdiff, y
    /// + ydiff, built from the anchoredPosition read now. When that leg ends, the return target is
    /// rebuilt from the anchoredPosition read at that moment, and the method then calls itself.
    /// Nothing here stops the cycle, and each call from VisiblePopup starts a new chain.
    /// </summary>
    private void ArrowAnimation(float xdiff, float ydiff)
    {
        // The target comes from anchoredPosition but is applied through DOLocalMove, which moves
        // localPosition. A z of 0 is implied by the two-argument Vector3.
        Arrow.GetComponent<RectTransform>().DOLocalMove(new Vector3(Arrow.GetComponent<RectTransform>().anchoredPosition.x - xdiff, Arrow.GetComponent<RectTransform>().anchoredPosition.y + ydiff), 0.6f).OnComplete(() =>
        {
            Arrow.GetComponent<RectTransform>().DOLocalMove(new Vector3(Arrow.GetComponent<RectTransform>().anchoredPosition.x + xdiff, Arrow.GetComponent<RectTransform>().anchoredPosition.y - ydiff), 0.6f).OnComplete(() =>
            {
                ArrowAnimation(xdiff, ydiff);
            });
        });
    }

    /// <summary>
    /// Sets GamePlay_UI.isHelpFinished before anything else, so the flag is already true when the
    /// close tap is routed through GameUIController and when GamePlay.DestroyHelp runs.
    /// </summary>
    public void okButtonClick()
    {
        GamePlay_UI.instance.isHelpFinished = true;
        // Passes this transform with the close_button type and true. How that call animates or
        // closes the popup is decided inside GameUIController.
        GameUIController.instance.OnButtonTap(this.transform, GameUIController.ButtonType.close_button, true);
        GamePlay.instance.DestroyHelp();
    }

    /// <summary>
    /// Called only through Invoke from the Boss and BossImageHelp_Last cases. It shows the bubbles
    /// child of Boss2Health and fires its isHighlight trigger. If that path does not resolve,
    /// Transform.Find returns null and the next access throws.
    /// </summary>
    void oncompleteBoss2HealthSliderMove()
    {
        GamePlay_UI.instance.transform.Find("Boss2Health/bubbles").gameObject.SetActive(true);
        GamePlay_UI.instance.transform.Find("Boss2Health/bubbles").GetComponent<Animator>().SetTrigger("isHighlight");
    }

    /// <summary>
    /// Returns the vertical offset that the layouts add to their y positions. It is nonzero only
    /// when ResolutionManager reports an extra-tall resolution.
    /// </summary>
    float CalculateHelpPosition()
    {
        if (ResolutionManager.Instance.isExtraTallResolutionDetected)
        {
            // 1136 divided by 1.775 is 640, so ratio equals screenAspectRatio times 640. An aspect
            // ratio of 2.0 gives 1280.
            float ratio = ResolutionManager.Instance.screenAspectRatio * 1136 / 1.775f;
            // Half of the amount by which ratio exceeds 1136. For an aspect ratio of 2.0, (1280 -
            // 1136) / 2 = 72. An aspect ratio of exactly 1.775 gives 0, and a smaller one in this
            // branch gives a negative offset.
            float contentScaleFactor = (ratio - 1136) / 2;
            return contentScaleFactor;
        }
        return 0;
    }

}
