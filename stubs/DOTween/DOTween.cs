// Stand-in for the DOTween tweening library (namespace DG.Tweening): tweens and sequences that
// really move their values over the engine's frames, advanced by a behaviour on an object that
// the library makes for itself. Only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutQuad,
        OutExpo,
        InOutBounce
    }

    public abstract class Tween
    {
        internal object _id;
        internal Ease _ease = Ease.OutQuad;
        internal bool _speedBased;
        internal bool _started;
        internal float _duration;
        internal float _elapsed;

        /// <summary>
        /// False once the tween has completed or been killed.
        /// </summary>
        internal bool _active = true;

        /// <summary>
        /// Takes the start values, as the tween starts playing.
        /// </summary>
        internal abstract void Begin();

        /// <summary>
        /// Sets the values for the eased position, from 0 (start) to 1 (end).
        /// </summary>
        internal abstract void Apply(float position);

        internal void GoTo(float elapsed)
        {
            if (!_started)
            {
                _started = true;
                Begin();
            }
            _elapsed = Math.Min(elapsed, _duration);
            Apply(_duration > 0 ? Evaluate(_ease, _elapsed / _duration) : 1);
        }

        private static float Evaluate(Ease ease, float t) => ease switch
        {
            Ease.Linear => t,
            Ease.OutExpo => t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t),
            Ease.InOutBounce => t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2,
            _ => t * (2 - t)
        };

        private static float OutBounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1 / d)
            {
                return n * t * t;
            }
            if (t < 2 / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly Func<(Action<float> set, float distance)> _begin;
        private Action<float> _set;

        /// <param name="begin">Reads the start value and gives how to set each position between
        /// it and the end, and how far apart they are.</param>
        internal Tweener(float duration, Func<(Action<float>, float)> begin)
        {
            _duration = duration;
            _begin = begin;
        }

        internal override void Begin()
        {
            var (set, distance) = _begin();
            _set = set;
            if (_speedBased)
            {
                _duration = distance / _duration;
            }
        }

        internal override void Apply(float position) => _set(position);
    }

    /// <summary>
    /// Plays its parts in order, joined parts together with the part they join.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> _parts = new List<(float, Tween)>();
        private float _lastStart;

        internal Sequence()
        {
            _ease = Ease.Linear;
        }

        public Sequence Append(Tween t) => Insert(_duration, t);

        public Sequence Join(Tween t) => Insert(_lastStart, t);

        public Sequence AppendInterval(float interval)
        {
            _lastStart = _duration;
            _duration += interval;
            return this;
        }

        private Sequence Insert(float start, Tween t)
        {
            DOTween._tweens.Remove(t);
            _parts.Add((start, t));
            _lastStart = start;
            _duration = Math.Max(_duration, start + t._duration);
            return this;
        }

        internal override void Begin()
        {
        }

        internal override void Apply(float position)
        {
            float time = position * _duration;
            foreach (var (start, tween) in _parts.Where(p => p.start <= time))
            {
                tween.GoTo(time - start);
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> _tweens = new List<Tween>();
        private static DOTweenComponent _component;

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>
        /// Kills the tweens with this id; what waits for them ends.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var killed = _tweens.Where(t => Equals(t._id, targetOrId)).ToList();
            killed.ForEach(t => t._active = false);
            _tweens.RemoveAll(killed.Contains);
            return killed.Count;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            Component();
            _tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// The library's own object, made anew once the scene that held it is gone.
        /// </summary>
        internal static DOTweenComponent Component()
        {
            if (!_component)
            {
                _tweens.Clear();
                _component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            return _component;
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in _tweens.ToList())
            {
                tween.GoTo(tween._started ? tween._elapsed + deltaTime : deltaTime);
                if (tween._elapsed >= tween._duration)
                {
                    tween._active = false;
                    _tweens.Remove(tween);
                }
            }
        }

        internal static Tweener To(float duration, Func<(Action<float>, float)> begin) => Add(new Tweener(duration, begin));
    }

    public class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTween.Update(Time.deltaTime);

        internal static IEnumerator WaitFor(Tween t)
        {
            while (t._active)
            {
                yield return null;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t._id = id;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t._ease = ease;
            return t;
        }

        /// <summary>
        /// The duration is then read as units per second.
        /// </summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            t._speedBased = isSpeedBased;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// A yield instruction that ends when the tween completes or is killed.
        /// </summary>
        public static YieldInstruction WaitForCompletion(this Tween t) => DOTween.Component().StartCoroutine(DOTweenComponent.WaitFor(t));
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) => DOTween.To(duration, () =>
        {
            Vector2 from = target.anchoredPosition;
            return (p => target.anchoredPosition = from + (endValue - from) * p, Vector2.Distance(from, endValue));
        });

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) => DOTween.To(duration, () =>
        {
            float from = target.anchoredPosition.x;
            return (p => target.anchoredPosition = new Vector2(from + (endValue - from) * p, target.anchoredPosition.y), Math.Abs(endValue - from));
        });

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) => DOTween.To(duration, () =>
        {
            float from = target.alpha;
            return (p => target.alpha = from + (endValue - from) * p, Math.Abs(endValue - from));
        });
    }
}
