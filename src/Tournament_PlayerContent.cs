/*
 * While doAnimation is set, checks on each physics step whether objA is at or below 0.4 units
 * above objB. If so, the bottom panel shows and the drag content keeps its first size; otherwise
 * the panel hides and the content grows 100 units taller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tournament_PlayerContent : MonoBehaviour
{
    [SerializeField] Transform objA;
    [SerializeField] Transform objB;
    [SerializeField] Transform BottomPanel;
    [SerializeField] RectTransform DragContent;
    Vector2 initialSize;
    bool initialSizeSaved = false;
    public bool doAnimation = false;

    float disctance = 0.4f;

    private void OnEnable()
    {
        // The size is saved only on the first enable, so a later enable never records the enlarged
        // height as the base.
        if (!initialSizeSaved)
        {
            initialSize = DragContent.sizeDelta;
            initialSizeSaved = true;
        }
        StartCoroutine(CheckVisibility());
    }

    public IEnumerator CheckVisibility()
    {
        while (doAnimation)
        {
            if (objA.position.y <= (objB.position.y + disctance))
            {
                BottomPanel.gameObject.SetActive(true);
                DragContent.sizeDelta = new Vector2(initialSize.x, initialSize.y);
            }
            else
            {
                BottomPanel.gameObject.SetActive(false);
                DragContent.sizeDelta = new Vector2(initialSize.x, initialSize.y + 100);
            }
            yield return new WaitForFixedUpdate();
        }
    }
}
