// Stand-in for DOTween (DG.Tweening): real tweens over the stand-in's frames, only the members that the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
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
        public static Tween DOMove(this Transform t, Vector3 to, float duration)
        {
            var from = t.position;
            return new Tween(t, duration, k => t.position = Vector3.Lerp(from, to, k));
        }

        public static Tween DOMoveZ(this Transform t, float to, float duration)
        {
            var from = t.position.z;
            return new Tween(t, duration, k => t.position = new Vector3(t.position.x, t.position.y, Mathf.Lerp(from, to, k)));
        }

        public static Tween DOLocalMove(this Transform t, Vector3 to, float duration)
        {
            var from = t.localPosition;
            return new Tween(t, duration, k => t.localPosition = Vector3.Lerp(from, to, k));
        }

        public static Tween DORotateQuaternion(this Transform t, Quaternion to, float duration)
        {
            var from = t.rotation;
            return new Tween(t, duration, k => t.rotation = Quaternion.Slerp(from, to, k));
        }

        public static Tween DOLookAt(this Transform t, Vector3 towards, float duration) =>
            t.DORotateQuaternion(Quaternion.LookRotation(towards - t.position), duration);

        public static Tween DOScale(this Transform t, Vector3 to, float duration)
        {
            var from = t.localScale;
            return new Tween(t, duration, k => t.localScale = Vector3.Lerp(from, to, k));
        }

        public static Tween DOAnchorPos(this RectTransform t, Vector2 to, float duration)
        {
            var from = t.anchoredPosition;
            return new Tween(t, duration, k => t.anchoredPosition = Vector2.Lerp(from, to, k));
        }

        public static Tween DOColor(this Material m, Color to, float duration)
        {
            var from = m.color;
            return new Tween(null, duration, k => m.color = Color.Lerp(from, to, k));
        }

        public static Tween DOColor(this Light l, Color to, float duration)
        {
            var from = l.color;
            return new Tween(l, duration, k => l.color = Color.Lerp(from, to, k));
        }

        public static Tween DOColor(this Graphic g, Color to, float duration)
        {
            var from = g.color;
            return new Tween(g, duration, k => g.color = Color.Lerp(from, to, k));
        }

        public static Tween DOFieldOfView(this Camera c, float to, float duration)
        {
            var from = c.fieldOfView;
            return new Tween(c, duration, k => c.fieldOfView = Mathf.Lerp(from, to, k));
        }

        public static Tween DOFade(this CanvasGroup g, float to, float duration)
        {
            var from = g.alpha;
            return new Tween(g, duration, k => g.alpha = Mathf.Lerp(from, to, k));
        }
    }
}
