// Stands in for DOTween: every tween reaches its end value at once and is complete.
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public class Tween { }

    public class Tweener : Tween { }

    public static class DOTween
    {
        public static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            setter(endValue);
            return new Tweener();
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Runs the action during this call, before it returns, whereas DOTween only stores it and
        /// runs it when the tween ends.
        /// </summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            action();
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            target.position = endValue;
            return new Tweener();
        }
    }
}
