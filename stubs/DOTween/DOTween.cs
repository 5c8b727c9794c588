// Stand-in for the DOTween plug-in: Transform.DOScale with SetEase, tweened over the engine's frames.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only OutQuad and OutExpo exist here, unlike DOTween's Ease, which has many more curves.
    /// </summary>
    public enum Ease { OutQuad, OutExpo }

    public class Tweener
    {
        private readonly Transform _target;
        private readonly Vector3 _from, _to;
        private readonly float _duration;
        private float _elapsed;
        private Ease _ease = Ease.OutQuad;

        internal Tweener(Transform target, Vector3 to, float duration)
        {
            _target = target;
            _from = target.localScale;
            _to = to;
            _duration = duration;
            Engine.LateTick += Update;
        }

        public Tweener SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        private void Update()
        {
            _elapsed += Time.deltaTime;
            float t = _duration > 0 ? System.Math.Min(_elapsed / _duration, 1) : 1;
            float eased = _ease == Ease.OutExpo ? (t >= 1 ? 1 : 1 - (float)System.Math.Pow(2, -10 * t)) : t * (2 - t);
            if (_target != null)
                _target.localScale = Vector3.Lerp(_from, _to, eased);
            if (t >= 1 || _target == null)
                Engine.LateTick -= Update;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => new Tweener(target, endValue, duration);
    }
}
