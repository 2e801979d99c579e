/*
 * Drives a parallax level-select map that reacts to vertical movement of this RectTransform.
 * EnableScroll, invoked 0.2s after OnEnable, resets the reference position, sets the shared
 * isScrollEnable flag and hooks SetActivateSpine to the ScrollRect. Each OnValueChange shifts the
 * background and level containers in y and z by the movement since the previous call. It then runs
 * coroutines that bend each child's height along a curve and fade it by world z. SetActivateSpine
 * broadcasts the scroll value through static events.
 */
using System;
using System.Collections;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class LayerScroll : MonoBehaviour {


    /// <summary>
    /// Receives the scroll's normalized y while it is above 0.68, and 0 otherwise.
    /// </summary>
    public static event Action<float> LayerSpineOpacity;
    public static event Action LayerFlagOpacity;
    public ScrollRect LayerScroller;
    [SerializeField]
    private RectTransform MainTransform;
    public Transform BGLayerContenor;
    public Transform LevelContenors;
    /// <summary>
    /// Static, so it is shared by every instance; it gates OnValueChange and is cleared in
    /// OnDisable.
    /// </summary>
    public static bool isScrollEnable;
    [SerializeField]
    private float Y_MoveFactor = 1f;
    [SerializeField]
    private float Z_MoveFactor = 1f;
    [SerializeField]
    private float LevelSpeed = 1f;
    /// <summary>
    /// StartPos holds MainTransform's y at the last processed change, and DiffPos holds the
    /// movement since then.
    /// </summary>
    private float StartPos = 1f;
    private float DiffPos = 1f;

    private Transform CurrentLevel;
    private GameObject LevelActive;
    private ParticleSystem LevelActiveOpacity;
    float currentLevelAlpha;

    public static LayerScroll instance = null;

    void Awake()
    {
        // The first instance to wake is kept; later ones do not replace it.
        if (instance == null)
        {
            instance = this;
        }
    }

    void OnEnable()
    {
		MainTransform = transform.GetComponent<RectTransform>();
        if (Singleton<ResolutionManager>.Instance.isExtraTallResolutionDetected == true)
        {
            MainTransform.sizeDelta = new Vector2(0, 3050);
        }
		Invoke("EnableScroll",0.2f);
    }
    /// <summary>
    /// Caches the particle marker of the last unlocked level; until this runs, LevelActiveOpacity
    /// stays null and LevelPositionChnage never calls OpacityTest.
    /// </summary>
    void LevelActiveParticle()
    {
        CurrentLevel = LevelContenors.Find("Level_"+ UserProfile.LastUnlokedLevel).transform;
        LevelActive = CurrentLevel.Find("LevelContent/img-Enable/level_active 1").gameObject;
        LevelActiveOpacity = LevelActive.gameObject.GetComponent<ParticleSystem>();
    }

    void OnDisable()
	{
        isScrollEnable = false;
	}

	void Start (){

	}

	public void EnableScroll ()
	{
		// Zeroing StartPos makes the first delta equal MainTransform's whole current y.
		StartPos = 0;
        isScrollEnable = true;
        // Removing before adding keeps repeated enables from registering the listener twice.
        LayerScroller.onValueChanged.RemoveListener(SetActivateSpine);
        LayerScroller.onValueChanged.AddListener(SetActivateSpine);
        OnValueChange(new Vector2(0,0));
	}

    public void SetActivateSpine(Vector2 value)
    {
        // Both branches fire LayerFlagOpacity; only the value passed to LayerSpineOpacity depends
        // on the 0.68 threshold.
        if (value.y > 0.680f)
        {
            if (LayerSpineOpacity != null)
                LayerSpineOpacity(value.y);

            if (LayerFlagOpacity != null)
                LayerFlagOpacity();
        }
        else if (value.y <= 0.680f)
        {
            if (LayerSpineOpacity != null)
                LayerSpineOpacity(0);

            if (LayerFlagOpacity != null)
                LayerFlagOpacity();
        }
    }

	public void OnValueChange(Vector2 pos)
	{
		if (isScrollEnable)
		{
			// Example: MainTransform y goes from 100 to 160, so DiffPos is 60; with both move
			// factors at 1 and LevelSpeed 2, the background moves +60 in y and z and the levels
			// move +120.
			DiffPos = (MainTransform.anchoredPosition3D.y - StartPos);
            if (BGLayerContenor != null)
            {
                BGLayerContenor.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(BGLayerContenor.GetComponent<RectTransform>().anchoredPosition3D.x, BGLayerContenor.GetComponent<RectTransform>().anchoredPosition3D.y + (Y_MoveFactor * DiffPos), BGLayerContenor.GetComponent<RectTransform>().anchoredPosition3D.z + (Z_MoveFactor * DiffPos));
            }
            LevelContenors.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(LevelContenors.GetComponent<RectTransform>().anchoredPosition3D.x, LevelContenors.GetComponent<RectTransform>().anchoredPosition3D.y + (Y_MoveFactor *DiffPos*LevelSpeed), LevelContenors.GetComponent<RectTransform>().anchoredPosition3D.z + (Z_MoveFactor * DiffPos*LevelSpeed));
			// Both coroutines are started again on every change.
			StartCoroutine("LayerPositionChnage");
			StartCoroutine("LevelPositionChnage");
			StartPos = MainTransform.anchoredPosition3D.y;
		}
	}

	/// <summary>
	/// Yields after each child, so the background is reshaped one child per frame.
	/// </summary>
	IEnumerator LayerPositionChnage()
	{
        Transform childTra= null;
        if(BGLayerContenor != null)
        { 
		for (int i = 0; i < BGLayerContenor.childCount; i++)
		{
            childTra = BGLayerContenor.GetChild(i).transform;

            // For z from 275.09 down to 175.09, the factor runs from 0 to 1 and sin(2·factor)
            // arches; at z=225.09 the factor is 0.5, sin(1)≈0.84, and y is about -12.2.
            if (childTra.position.z < 275.09f && childTra.position.z >= 175.09f)
            {
                float DesignFactor = (275.09f - childTra.position.z) / 100f;
                DesignFactor = Mathf.Sin(DesignFactor * 2f);
                childTra.position = new Vector3(childTra.position.x, Mathf.Lerp(-45f, -6f, DesignFactor), childTra.position.z);
            }
            else if (childTra.position.z < 175.09f && childTra.position.z >= 75.09f)
            {
                float DesignFactor1 = (175.09f - childTra.position.z) / 100f;
                childTra.position = new Vector3(childTra.position.x, Mathf.Lerp(-9.3f, -85f, DesignFactor1), childTra.position.z);
            }

            // Alpha goes from 1 at z=175 to 0 at z=230, for example 0.5 at z=202.5; children above
            // 230 or below 50 are hidden, and all others are fully opaque.
            if (childTra.position.z <= 230f && childTra.position.z >= 175f)
            {
                float DesignFactor = (230f - childTra.position.z) / (230f - 175f);
                childTra.transform.GetComponent<CanvasGroup>().alpha = DesignFactor;
            }
            else if (childTra.position.z > 230f)
            {
                childTra.transform.GetComponent<CanvasGroup>().alpha = 0f;
            }
            else if (childTra.position.z < 50f)
            {
                childTra.transform.GetComponent<CanvasGroup>().alpha = 0f;
            }
            else
            {
                childTra.transform.GetComponent<CanvasGroup>().alpha = 1f;
            }
				yield return null;
			}
        }
	}

    /// <summary>
    /// The active marker is shown only when its level is fully opaque; if CurrentLevel is null, the
    /// previously stored alpha is reused.
    /// </summary>
    public void OpacityTest()
    {
        if(CurrentLevel !=null)
        currentLevelAlpha = CurrentLevel.transform.GetComponent<CanvasGroup>().alpha;
        if (currentLevelAlpha == 1)
        {
            LevelActive.gameObject.SetActive(true);
        }
        else
        {
            LevelActive.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Expects children named Level_1 through Level_41 and processes all of them in one frame
	/// before yielding once.
	/// </summary>
	IEnumerator LevelPositionChnage()
	{
		Transform childTra = null;
		for (int i = 1; i <= 41; i++)
		{
            childTra = LevelContenors.Find("Level_" + i).transform;
			if (childTra.position.z < 350f && childTra.position.z >= 250f)
			{
				// Example: z=300 gives factor 0.5, sin(1)≈0.84, and y≈-70+145·0.84≈52.
				float DesignFactor = (350f - childTra.position.z) / 100f;
				DesignFactor = Mathf.Sin(DesignFactor * 2f);
				childTra.position = new Vector3(childTra.position.x, Mathf.Lerp(-70, 75f, DesignFactor), childTra.position.z);
			}
			else if (childTra.position.z < 250f && childTra.position.z >= 80f)
			{
				// Linear from y=62.5 at z=250 to y=-55 at z=80; at z=165 the factor is 0.5 and y
				// is 3.75.
				float DesignFactor = (250f - childTra.position.z) / 170f;
				childTra.position = new Vector3(childTra.position.x, Mathf.Lerp(62.5f, -55f, DesignFactor), childTra.position.z);
			}

			if (childTra.position.z <= 300f && childTra.position.z >= 245f)
			{
				float DesignFactor = (300f - childTra.position.z) / (300f - 245f);
                childTra.transform.GetComponent<CanvasGroup>().alpha = DesignFactor;
            }
            else if (childTra.position.z > 300f)
            {
                childTra.transform.GetComponent<CanvasGroup>().alpha = 0f;
            }
            else if (childTra.position.z < 50f)
            {
                childTra.transform.GetComponent<CanvasGroup>().alpha = 0f;
            }
            else
            {
                // OpacityTest checks the cached CurrentLevel, not this child, so it runs once for
                // every fully visible level.
                childTra.transform.GetComponent<CanvasGroup>().alpha = 1f;
                if (LevelActiveOpacity != null)
                {
                    OpacityTest();
                }
            }
		}
		yield return null;
	}

	/// <summary>
	/// Alternative fade that also switches each level's first-child Animator; the loop covers
	/// Level_1 up to Level_(childCount-1).
	/// </summary>
	private void LevelNoFadeingScroll ()
	{
		Transform childTra = null;
		CanvasGroup childCan = null;
		Animator Childani = null;

		for (int i = 1; i < LevelContenors.childCount; i++)
		{
			childTra = LevelContenors.Find ("Level_" + i).transform;
			childCan = childTra.GetComponent<CanvasGroup> ();
			Childani = childTra.GetChild (0).GetComponent<Animator> ();
			if (childTra.position.z < 260f && childTra.position.z >= 235f) {
				// Alpha runs from 0 at z=260 to 1 at z=235; for example, z=247.5 gives 0.5.
				float DesignFactor = (260f - childTra.position.z) / 25f;
				childCan.alpha = DesignFactor;
				Childani.enabled = true;
			} else if (childTra.position.z >= 260f) {
				childCan.alpha = 0f;
				Childani.enabled = false;
			} else if (childTra.position.z < 70f) {
				childCan.alpha = 0f;
				Childani.enabled = false;
			} else {
				childCan.alpha = 1f;
				Childani.enabled = true;
			}
		}
	}
}
