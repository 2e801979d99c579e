/*
 * Uniformly enlarges a sprite background when the screen aspect ratio exceeds 1.77, both on enable
 * and whenever ResolutionManager raises OnResolutionInit.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BGAspect : MonoBehaviour
{
	Vector3 currentScale = Vector3.one;
	
	void Awake()
	{
		currentScale = transform.localScale;
	}
	
	void OnEnable()
	{
        Debug.LogError("GameObject name " + gameObject.name);
		OnResolutionInit(Singleton<ResolutionManager>.Instance.screenAspectRatio);
		ResolutionManager.OnResolutionInit += OnResolutionInit;
	}
	
	void OnDisable()
	{
		ResolutionManager.OnResolutionInit -= OnResolutionInit;
	}

	void OnResolutionInit(float aspectRatio)
	{
		if(aspectRatio > 1.77f)
		{
			// The factor scales the scale captured in Awake, so repeated calls don't compound; an
			// aspect of 2.0 gives about 1.13 on x and y, and z is unchanged.
			float scaleRatio = aspectRatio/1.77f;
			transform.localScale = new Vector3(currentScale.x * scaleRatio,currentScale.y * scaleRatio,currentScale.z);
		}
		else
		{
			transform.localScale = currentScale;
		}
	}
}
