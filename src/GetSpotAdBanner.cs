/*
 * Resizes the attached Image to its sprite's native size 0.1 seconds after each enable, through
 * Invoke by method name.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetSpotAdBanner : MonoBehaviour
{
	public bool doGetBigBanner;

	private Image img_banner;

	private void OnEnable()
	{
		img_banner = GetComponent<Image>();
		Invoke("GetBanner", 0.1f);
	}

	private void GetBanner()
	{
		img_banner.SetNativeSize();
	}
}
