// Stand-in for DOTween (DG.Tweening): the tweens that the scripts start, moved linearly each frame by a behaviour on
// a kept object, with loops, ids, OnComplete, KillAll and Complete.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Linear }
    public enum LoopType { Restart }
    public enum RotateMode { FastBeyond360 }

    public class Tween
    {
        internal Object target;
        internal Action<float> apply;
        internal float duration, elapsed;
        internal int loops = 1;
        internal object id;
        internal Action onComplete;

        /// <summary>
        /// The ease is ignored and every tween here moves linearly, unlike DOTween, which shapes
        /// the motion by the ease that is set.
        /// </summary>
        public Tween SetEase(Ease ease) => this;

        public Tween SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            return this;
        }

        public Tween SetId(object id)
        {
            this.id = id;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        // Moves on by dt; true once the last loop has ended.
        internal bool step(float dt)
        {
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * loops) return true;
            apply(elapsed % duration / duration);
            return false;
        }

        internal void complete()
        {
            apply(1);
            onComplete?.Invoke();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        /// <summary>Drops every tween but those with the given ids, without running their OnComplete.</summary>
        public static void KillAll(bool complete, params object[] idsOrTargetsToExclude) =>
            tweens.RemoveAll(t => Array.IndexOf(idsOrTargetsToExclude, t.id) < 0);

        /// <summary>Jumps the tweens with this id to their end and runs their OnComplete.</summary>
        public static void Complete(object id)
        {
            foreach (var t in tweens.ToArray())
                if (Equals(t.id, id) && tweens.Remove(t)) t.complete();
        }

        internal static Tween add(Object target, float duration, Action<float> apply)
        {
            if (!component)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                component = go.AddComponent<DOTweenComponent>();
            }
            var tween = new Tween { target = target, duration = duration, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        internal static float lerp(float from, float to, float t) => t >= 1 ? to : from + (to - from) * t;
    }

    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            foreach (var t in DOTween.tweens.ToArray())
            {
                if (!DOTween.tweens.Contains(t)) continue;
                if (!t.target) DOTween.tweens.Remove(t);
                else if (t.step(Time.deltaTime) && DOTween.tweens.Remove(t)) t.complete();
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            var from = target.localEulerAngles;
            return DOTween.add(target, duration, t => target.localEulerAngles = new Vector3(
                DOTween.lerp(from.x, endValue.x, t), DOTween.lerp(from.y, endValue.y, t), DOTween.lerp(from.z, endValue.z, t)));
        }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var from = target.alpha;
            return DOTween.add(target, duration, t => target.alpha = DOTween.lerp(from, endValue, t));
        }

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            var from = target.localPosition.x;
            return DOTween.add(target, duration, t => target.localPosition.x = DOTween.lerp(from, endValue, t));
        }
    }
}
