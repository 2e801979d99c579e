// Stand-in for DOTween Pro's DOTweenAnimation component: a tween set up on a GameObject (what it animates, the end
// value, duration, delay, ease, loops, id), made at Start when autoPlay is on, or when a script asks for it. The
// game's scripts restart or play it by id (DORestartById/DOPlayById), remake it (CreateTween) and change delay
// and duration before a restart. Its tween is kept after it ends, so it can be restarted from its start value.
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public string id = "";
        public bool isFrom;
        public bool autoPlay = true;
        public float endValueFloat;
        public Vector3 endValueV3;

        Tweener tween;

        // A copy made by Instantiate starts without the original's tween.
        void Awake()
        {
            tween = null;
        }

        void Start()
        {
            if (tween == null && autoPlay) CreateTween();
        }

        void OnDestroy()
        {
            if (tween != null) tween.Kill();
            tween = null;
        }

        // Makes this component's tween afresh from its settings (the previous one is dropped where it stands).
        public void CreateTween()
        {
            if (tween != null) tween.Kill();
            tween = null;
            Tweener t = Make();
            if (t == null) return;
            t.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetId(id);
            t.autoKill = false;
            if (isFrom) t.From();
            if (!autoPlay) t.isPlaying = false;
            tween = t;
        }

        // Restarts, with the current delay and duration, the tweens with this id on this GameObject.
        public void DORestartById(string id)
        {
            foreach (DOTweenAnimation a in GetComponents<DOTweenAnimation>())
                if (a.id == id) a.Restart();
        }

        // Plays the tweens with this id on this GameObject (a paused one goes on; an ended one stays ended).
        public void DOPlayById(string id)
        {
            foreach (DOTweenAnimation a in GetComponents<DOTweenAnimation>())
            {
                if (a.id != id) continue;
                if (a.tween == null || !a.tween.active) a.CreateTween();
                if (a.tween != null) a.tween.Play();
            }
        }

        void Restart()
        {
            if (tween == null || !tween.active) CreateTween();
            if (tween == null) return;
            tween.delay = delay;
            tween.duration = duration;
            tween.Restart();
        }

        Tweener Make()
        {
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    RectTransform rt = GetComponent<RectTransform>();
                    return Plugins.Vec3(rt, () => rt.anchoredPosition3D, v => rt.anchoredPosition3D = v, endValueV3, duration);
                case DOTweenAnimationType.LocalMove:
                    return transform.DOLocalMove(endValueV3, duration);
                case DOTweenAnimationType.Rotate:
                    return transform.DORotate(endValueV3, duration);
                case DOTweenAnimationType.Scale:
                    return transform.DOScale(endValueV3, duration);
                case DOTweenAnimationType.Fade:
                    Image image = GetComponent<Image>();
                    if (image != null) return image.DOFade(endValueFloat, duration);
                    Text text = GetComponent<Text>();
                    if (text != null) return text.DOFade(endValueFloat, duration);
                    SpriteRenderer sprite = GetComponent<SpriteRenderer>();
                    if (sprite != null) return sprite.DOFade(endValueFloat, duration);
                    return null;
            }
            return null;
        }
    }
}

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, Scale, Fade }
}
