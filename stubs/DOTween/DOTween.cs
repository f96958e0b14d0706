// Stand-in for DOTween (DG.Tweening): real tweens over the stand-in's frames, only the members that the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only five eases exist in this stub, against DOTween's full set.
    /// </summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }

    public delegate void TweenCallback();

    public class Tween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;
        readonly UnityEngine.Object target;
        readonly Action<float> apply;
        readonly float duration;
        float elapsed;
        bool playing = true;
        Ease ease = DOTween.defaultEaseType;
        TweenCallback complete;

        internal Tween(UnityEngine.Object target, float duration, Action<float> apply)
        {
            (this.target, this.duration, this.apply) = (target, duration, apply);
            if (!runner)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            tweens.Add(this);
        }

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        public Tween OnComplete(TweenCallback action) { complete = action; return this; }
        public bool IsPlaying() => playing && tweens.Contains(this);
        /// <summary>
        /// This stub has no Play, so, unlike DOTween, a paused tween never resumes.
        /// </summary>
        public void Pause() => playing = false;
        public void Kill() => tweens.Remove(this);

        float Eased(float t) => ease switch
        {
            Ease.InQuad => t * t,
            Ease.OutQuad => t * (2 - t),
            Ease.InOutQuad => t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t),
            _ => t
        };

        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (var tw in tweens.ToArray())
                {
                    if (!tw.playing) continue;
                    if (tw.target is not null && !tw.target) { tw.Kill(); continue; }
                    tw.elapsed += Time.deltaTime;
                    var t = tw.duration > 0 ? Mathf.Clamp01(tw.elapsed / tw.duration) : 1;
                    tw.apply(tw.Eased(t));
                    if (t < 1) continue;
                    tw.Kill();
                    tw.complete?.Invoke();
                }
            }
        }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
    }

    public static class DOVirtual
    {
        public static Tween Float(float from, float to, float duration, Action<float> onVirtualUpdate) =>
            new Tween(null, duration, t => onVirtualUpdate(Mathf.Lerp(from, to, t)));
    }

    public static class ShortcutExtensions
    {
        static Tween To<T>(UnityEngine.Object target, T from, T to, Func<T, T, float, T> lerp, Action<T> set, float duration) =>
            new Tween(target, duration, k => set(lerp(from, to, k)));

        public static Tween DOMove(this Transform t, Vector3 to, float duration) => To(t, t.position, to, Vector3.Lerp, v => t.position = v, duration);
        public static Tween DOMoveZ(this Transform t, float to, float duration) =>
            To(t, t.position.z, to, Mathf.Lerp, z => t.position = new Vector3(t.position.x, t.position.y, z), duration);
        public static Tween DOLocalMove(this Transform t, Vector3 to, float duration) => To(t, t.localPosition, to, Vector3.Lerp, v => t.localPosition = v, duration);
        public static Tween DORotateQuaternion(this Transform t, Quaternion to, float duration) => To(t, t.rotation, to, Quaternion.Slerp, q => t.rotation = q, duration);
        public static Tween DOLookAt(this Transform t, Vector3 towards, float duration) => t.DORotateQuaternion(Quaternion.LookRotation(towards - t.position), duration);
        public static Tween DOScale(this Transform t, Vector3 to, float duration) => To(t, t.localScale, to, Vector3.Lerp, v => t.localScale = v, duration);
        public static Tween DOAnchorPos(this RectTransform t, Vector2 to, float duration) => To(t, t.anchoredPosition, to, Vector2.Lerp, v => t.anchoredPosition = v, duration);
        public static Tween DOColor(this Material m, Color to, float duration) => To(null, m.color, to, Color.Lerp, c => m.color = c, duration);
        public static Tween DOColor(this Light l, Color to, float duration) => To(l, l.color, to, Color.Lerp, c => l.color = c, duration);
        public static Tween DOColor(this Graphic g, Color to, float duration) => To(g, g.color, to, Color.Lerp, c => g.color = c, duration);
        public static Tween DOFieldOfView(this Camera c, float to, float duration) => To(c, c.fieldOfView, to, Mathf.Lerp, f => c.fieldOfView = f, duration);
        public static Tween DOFade(this CanvasGroup g, float to, float duration) => To(g, g.alpha, to, Mathf.Lerp, a => g.alpha = a, duration);
    }
}
