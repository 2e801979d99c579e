/*
 * Flies a star in two DOTween stages: it scales up and moves to a middle point chosen by count,
 * then shrinks and moves on to ePos. A sound plays at the end of each stage, and the object
 * destroys itself when the second stage finishes.
 */
using UnityEngine;
using DG.Tweening;
using LannoLin.Controllers; 

public class SlerpTournamentStar : MonoBehaviour
{
	[SerializeField] AudioClip a_starwhoose;
	[SerializeField] AudioClip a_starCollected;

	public void startAnimation(Vector3 sPos, Vector3 ePos, float delay,float timeTravel  = 0.5f,int count = 0,bool doScaleButton = false)
	{
		
		sPos.z = 0;
		Vector3 posToReachMiddle = Vector3.zero;
        // count 1 sends the star to x = -1 and count 3 to x = 1; any other count uses the origin.
        switch (count)
        {
            case 1:
				posToReachMiddle = new Vector3(-1f, 0, 0);
				break;
			case 3:
				posToReachMiddle = new Vector3(1, 0, 0);
				break;

		}
		

		transform.DOScale(Vector3.one, 1f).SetEase(Ease.InBack);
		
		transform.DOPath(new Vector3[] { sPos ,posToReachMiddle },1f, PathType.CatmullRom, PathMode.Sidescroller2D, 10, null).SetEase(Ease.InBack).OnComplete(()=> { if (AudioManager.isSoundEnabled)
                    GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(a_starwhoose); });

		transform.DOScale(Vector3.one * 0.35f, 1.25f).SetEase(Ease.InBack).SetDelay(1f);
		// The one-second delay equals the first stage's duration, so this leg begins as the first
		// ends, with its first waypoint offset by (0.5, -0.75) from the middle point.
		transform.DOPath(new Vector3[] { posToReachMiddle + new Vector3(0.5f,-0.75f,0), ePos }, 1.25f, PathType.CatmullRom, PathMode.Sidescroller2D, 10, null).SetDelay(1f).SetEase(Ease.InBack).OnComplete(() => {
			if (doScaleButton)
			   EpisodeScreenManager.instance.StarButtonAnimation();
            if (AudioManager.isSoundEnabled)
				GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(a_starCollected);

			Destroy(gameObject);

		});
	}
}
