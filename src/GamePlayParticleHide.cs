/*
 * Hides the particle container while the gameplay screen status event reports true and shows it
 * again when it reports false; it subscribes only while enabled, and does nothing if no container
 * is assigned.
 */
using UnityEngine;

public class GamePlayParticleHide : MonoBehaviour
{
	public Transform ParticleContainer;

	private void OnEnable()
	{
		GameController.GameplayScreenStatusUpdateEvent += GameController_GameplayScreenStatusUpdateEvent;
	}

	private void GameController_GameplayScreenStatusUpdateEvent(bool arg1, string arg2)
	{
		if (ParticleContainer != null)
		{
			if (arg1)
			{
				ParticleContainer.gameObject.SetActive(value: false);
			}
			else
			{
				ParticleContainer.gameObject.SetActive(value: true);
			}
		}
	}

	private void OnDisable()
	{
		GameController.GameplayScreenStatusUpdateEvent -= GameController_GameplayScreenStatusUpdateEvent;
	}
}
