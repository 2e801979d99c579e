/*
 * Drives the background's look: it swaps the renderer's material and tweens named shader colours
 * and brightness for night and evening, fades the child overlay "black_bg" in and out from
 * coroutines, and toggles the power-up atmospheres "rainbow_atmos" and "bomb_atmos" with DOTween
 * fades. The first instance to wake becomes the static instance that other code calls. The
 * IEnumerator methods run only when started with StartCoroutine. DisablePowerBacklay waits for
 * GamePlay.isFire, then fades out, resets GamePlay_UI.instance.PowerUsed and hands control back to
 * GamePlay and GamePlay_UI.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class BackgroundUpdator : MonoBehaviour {

	delegate void AddToList(BubbleManager i); 
	/// <summary>
	/// Set only by the first instance to run Awake; any later instance leaves it pointing at the
	/// first.
	/// </summary>
	public static BackgroundUpdator instance;

	public Material m_night;
	public Material m_day;

	void Awake()
	{
		if(BackgroundUpdator.instance == null)
		{
			BackgroundUpdator.instance = this;
		}
		
	}

	public void DayBackground()
	{
	}
	public void NightBackground()
	{
		// The material is swapped before the tweens start, so the colour tweens act on the night
		// material.
		transform.GetComponent<Renderer>().material = m_night;
		iTween.ColorTo(gameObject,iTween.Hash("a", 0.3f,"time",1,"namedcolorvalue","_GreenColor","easeType","easeInOutQuad", "includeChildren", false));
		iTween.ColorTo(gameObject,iTween.Hash("r", 0.1015625f,"time",1,"namedcolorvalue","_RedColor","easeType","easeInOutQuad", "includeChildren", false));
		iTween.ColorTo(gameObject,iTween.Hash("g", 0.3359375f,"time",1,"namedcolorvalue","_GreenColor","easeType","easeInOutQuad", "includeChildren", false));
		iTween.ColorTo(gameObject,iTween.Hash("b", 0.50390625f,"r", 0.1171875f,"g", 0.12109375f,"time",1,"namedcolorvalue","_BlueColor","easeType","easeInOutQuad", "includeChildren", false));
	}	
	public void EveBackground()
	{
		iTween.ColorTo(gameObject,iTween.Hash("a", 0.3f,"time",1,"namedcolorvalue","_GreenColor","easeType","easeInOutQuad", "includeChildren", false));
		iTween.ColorTo(gameObject,iTween.Hash("r", 0.1015625f,"time",1,"namedcolorvalue","_RedColor","easeType","easeInOutQuad", "includeChildren", false));
		iTween.ColorTo(gameObject,iTween.Hash("g", 0.3359375f,"time",1,"namedcolorvalue","_GreenColor","easeType","easeInOutQuad", "includeChildren", false));
		iTween.ColorTo(gameObject,iTween.Hash("b", 0,"r", 0.50390625f,"g", 0.12109375f,"time",1,"namedcolorvalue","_BlueColor","easeType","easeInOutQuad", "includeChildren", false));

		// Tweens a value from 1 to 1.81 over 1 second and passes each step to updateBrightness, so
		// _Brightness ends at 1.81.
		iTween.ValueTo(gameObject,iTween.Hash("from",1, "to", 1.81f,"time",1,"onupdate","updateBrightness","easeType","easeInOutQuad"));
	}	
	void updateMat()
	{
		transform.GetComponent<Renderer>().material = m_day;
	}

	/// <summary>
	/// Called by name from the ValueTo "onupdate" in EveBackground.
	/// </summary>
	void updateBrightness(float val)
	{
		GetComponent<Renderer>().material.SetFloat("_Brightness",val);
	}

	/// <summary>
	/// Every 0.05 s it raises _Brightness by 0.1 and restarts itself while the value is below 5;
	/// from 1 that takes about 40 steps, roughly 2 seconds.
	/// </summary>
	IEnumerator change()
	{
		yield return new WaitForSeconds(0.05f);
		float brt = GetComponent<Renderer>().material.GetFloat("_Brightness");
		if (brt < 5) 
		{
			GetComponent<Renderer>().material.SetFloat("_Brightness",brt+0.1f);
			StartCoroutine("change");
		}
	}	


	IEnumerator PowerBacklay()
	{
		GameObject obj_black = transform.Find("black_bg").gameObject;
		// An iTween left on the overlay is destroyed first, and the 0.1 s wait lets the deferred
		// Destroy finish before a new tween is added.
		if(obj_black.GetComponent<iTween>() != null)
		{
			Destroy(obj_black.GetComponent<iTween>());
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(0f);
		// The overlay is set fully transparent, then ColorFrom animates from alpha 0.8 back to it
		// over 1 s, giving a dark flash that fades out.
		Color c = new Color(0,0,0,0);
		obj_black.GetComponent<SpriteRenderer>().material.color = c;
		iTween.ColorFrom(obj_black,iTween.Hash("name","PowerBacklay","a", 0.8f,"time",1f,"easetype",iTween.EaseType.easeInQuad));
	}

	IEnumerator PowerBacklayBig()
	{
		GameObject obj_black = transform.Find("black_bg").gameObject;
		if(obj_black.GetComponent<iTween>() != null)
		{
			Destroy(obj_black.GetComponent<iTween>());
			yield return new WaitForSeconds(0.1f);
		}

		// The overlay shows at alpha 0.8 at once, holds for 1.4 s, then fades to 0 over 1 s.
		Color c = new Color(0,0,0,0.8f);
		obj_black.GetComponent<SpriteRenderer>().material.color = c;
		yield return new WaitForSeconds(1.4f);
		iTween.ColorTo(obj_black,iTween.Hash("name","PowerBacklayBig","a",0f,"time",1f,"easetype",iTween.EaseType.easeInQuad));
	}

	/// <summary>
	/// Works like PowerBacklayBig but holds for the caller's delay, and the tween carries the same
	/// name.
	/// </summary>
	public IEnumerator PowerBacklayDelay(float delay)
	{
		GameObject obj_black = transform.Find("black_bg").gameObject;
		if(obj_black.GetComponent<iTween>() != null)
		{
			Destroy(obj_black.GetComponent<iTween>());
			yield return new WaitForSeconds(0.1f);
		}

		Color c = new Color(0,0,0,0.8f);
		obj_black.GetComponent<SpriteRenderer>().material.color = c;
		yield return new WaitForSeconds(delay);
		iTween.ColorTo(obj_black,iTween.Hash("name","PowerBacklayBig","a",0f,"time",1f,"easetype",iTween.EaseType.easeInQuad));
	}

	public IEnumerator EnablePowerBacklay(int id)
	{
		GameObject powerAtmos = null;
		GameObject otherAtmos = null;
		// An id of 1 picks the rainbow atmosphere and any other id picks the bomb one; the one not
		// picked is hidden.
		if(id== 1)
		{
			powerAtmos = transform.Find("rainbow_atmos").gameObject;
			otherAtmos = transform.Find("bomb_atmos").gameObject;
		}
		else
		{
			powerAtmos = transform.Find("bomb_atmos").gameObject;
			otherAtmos = transform.Find("rainbow_atmos").gameObject;
		}
		// Kills tweens whose target is the black child without completing them, before the 0.2 s
		// fade to alpha 0.8 starts.
		DOTween.Kill(powerAtmos.transform.Find("black").gameObject,false);
		powerAtmos.SetActive(true);
		DG.Tweening.ShortcutExtensions43.DOFade(powerAtmos.transform.Find("black").GetComponent<SpriteRenderer>(),0.8f,0.2f); 
		otherAtmos.SetActive(false);
		yield return new WaitForSeconds(0f);
	}

	public IEnumerator DisablePowerBacklay(int id)
	{
		// Polls every 0.1 s until GamePlay.isFire is true, or stops early once the level is
		// complete.
		while(GamePlay.isFire == false)
		{
			yield return new WaitForSeconds(0.1f);
			if(GamePlay.IsLevelComplete == true)
				break;
		}
		GameObject powerAtmos = null;
		GameObject otherAtmos = null;
		if(id== 1)
		{
			powerAtmos = transform.Find("rainbow_atmos").gameObject;
			otherAtmos = transform.Find("bomb_atmos").gameObject;
		}
		else
		{
			powerAtmos = transform.Find("bomb_atmos").gameObject;
			otherAtmos = transform.Find("rainbow_atmos").gameObject;
		}
		DG.Tweening.ShortcutExtensions43.DOFade(powerAtmos.transform.Find("black").GetComponent<SpriteRenderer>(),0f,0.3f); 
		GamePlay_UI.instance.PowerUsed=0;
		// The wait matches the 0.3 s fade, so the atmospheres are hidden only after the fade
		// finishes.
		yield return new WaitForSeconds(0.3f);
		powerAtmos.SetActive(false);
		otherAtmos.SetActive(false);
		GamePlay.instance.StartGameplayBGAfterPower();
		GamePlay_UI.instance.DeactivateBottomPower();
	}

	public void DisablePower(int id)
	{		
		GameObject power = null;
		if(id== 1)
		{
			power = transform.Find("rainbow_atmos").gameObject;
		}
		else
		{
			power = transform.Find("bomb_atmos").gameObject;
		}			
		StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.onfire_power_rev_sound,0));
		power.SetActive(false);					
		// A scene-wide lookup by name, not limited to this object's children.
		GameObject power1 = GameObject.Find ("Power");
		Destroy (power1);
	}
}
