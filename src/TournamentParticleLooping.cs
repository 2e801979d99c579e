/*
 * Replays the assigned particle system, children included, every RepeatRate seconds after
 * StartDelay while the object is enabled; disabling cancels the repeat.
 */
using UnityEngine;

public class TournamentParticleLooping : MonoBehaviour
{
    public ParticleSystem thisParticle;
    public float RepeatRate = 4f;
    public float StartDelay = 1f;

    private void OnEnable()
    {
        InvokeRepeating("AniminateParticle", StartDelay, RepeatRate);
    }

    private void OnDisable()
    {
        CancelInvoke("AniminateParticle");
    }

    void AniminateParticle()
    {
        thisParticle.Play(true);
    }
}
