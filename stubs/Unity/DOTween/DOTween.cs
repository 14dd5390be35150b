// Stand-in for DOTween (DG.Tweening): each tween moves its value to the end value over the duration, frame by frame
// in the player loop (linear; a zero duration sets it at once).
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public class Tween { }
    public class Tweener : Tween { }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The Tweener returned has no link to the running ticker, so DOTween's controls such as
        /// Kill, SetEase or OnComplete have no effect here. The value keeps moving until the
        /// duration ends or the target is destroyed.
        /// </summary>
        static Tweener To<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            if (duration <= 0) { set(end); return new Tweener(); }
            T start = get();
            float elapsed = 0;
            Host.AddTicker(() =>
            {
                if (!target) return false;
                elapsed += Time.deltaTime;
                set(lerp(start, end, elapsed / duration));
                return elapsed < duration;
            });
            return new Tweener();
        }

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            To(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Mathf.Lerp);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.Lerp);
        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.position, v => target.position = v, endValue, duration, Vector3.Lerp);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.Lerp);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            To(target, () => target.localPosition.y, y => target.localPosition.y = y, endValue, duration, Mathf.Lerp);
        public static Tweener DOColor(this Material target, Color endValue, float duration) =>
            To(target, () => target.color, c => target.color = c, endValue, duration, Color.Lerp);
        public static Tweener DOValue(this Slider target, float endValue, float duration) =>
            To(target, () => target.value, v => target.value = v, endValue, duration, Mathf.Lerp);
    }
}
