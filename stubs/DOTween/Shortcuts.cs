// Stand-in for DOTween (DG.Tweening): a small tween library written for this project from what the scripts call.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Transform and Camera shortcuts. Each reads its start value when it begins (after its delay).</summary>
    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is never read, here or in any other shortcut of this stub that takes it, so
        /// values are never rounded; in DOTween, passing true makes the tween snap its values to
        /// whole numbers.
        /// </summary>
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = default;
            return new Tweener(target, true, duration, () => from = target.position,
                k => target.position = Vector3.LerpUnclamped(from, endValue, k));
        }

        public static Tween DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, true, duration, () => from = target.position.x, k =>
            {
                Vector3 p = target.position;
                p.x = TweenMath.Lerp(from, endValue, k);
                target.position = p;
            });
        }

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = default;
            return new Tweener(target, true, duration, () => from = target.localPosition,
                k => target.localPosition = Vector3.LerpUnclamped(from, endValue, k));
        }

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return LocalMoveAxis(target, 0, endValue, duration);
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return LocalMoveAxis(target, 1, endValue, duration);
        }

        public static Tween DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return LocalMoveAxis(target, 2, endValue, duration);
        }

        private static Tween LocalMoveAxis(Transform target, int axis, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, true, duration, () =>
            {
                Vector3 p = target.localPosition;
                from = axis == 0 ? p.x : axis == 1 ? p.y : p.z;
            }, k =>
            {
                Vector3 p = target.localPosition;
                float v = TweenMath.Lerp(from, endValue, k);
                if (axis == 0)
                {
                    p.x = v;
                }
                else if (axis == 1)
                {
                    p.y = v;
                }
                else
                {
                    p.z = v;
                }
                target.localPosition = p;
            });
        }

        /// <summary>Moves by byValue relative to wherever the object is, so several can run on it at once.</summary>
        public static Tween DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            Vector3 applied = default;
            return new Tweener(target, true, duration, null, k =>
            {
                Vector3 now = byValue * k;
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x + now.x - applied.x, p.y + now.y - applied.y, p.z + now.z - applied.z);
                applied = now;
            });
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return new Tweener(target, true, duration, () => from = target.localScale,
                k => target.localScale = Vector3.LerpUnclamped(from, endValue, k));
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// Bounces the scale by punch and back: vibrato swings that shrink each time; swings against the
        /// punch direction are scaled by elasticity. Ends at the start scale.
        /// </summary>
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 from = default;
            int swings = Math.Max(1, vibrato);
            var tween = new Tweener(target, true, duration, () => from = target.localScale, k =>
            {
                float f = 0f;
                if (k < 1f)
                {
                    float x = k * swings;
                    f = (float)Math.Sin(Math.PI * x) * (1f - (float)Math.Floor(x) / swings);
                    if (f < 0f)
                    {
                        f *= elasticity;
                    }
                }
                target.localScale = from + punch * f;
            });
            tween.plainTime = true;
            return tween;
        }

        public static Tween DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion from = default;
            return new Tweener(target, true, duration, () => from = target.localRotation,
                k => target.localRotation = TweenMath.Lerp(from, endValue, k));
        }

        public static Tween DOOrthoSize(this Camera target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, true, duration, () => from = target.orthographicSize,
                k => target.orthographicSize = TweenMath.Lerp(from, endValue, k));
        }

        /// <summary>
        /// Shakes the camera's local position in its x/y plane through random points (about vibrato per
        /// second, up to strength away; shrinking over time when fadeOut) and puts it back at the end.
        /// </summary>
        public static Tween DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Transform transform = null;
            Vector3 from = default;
            Vector3[] points = null;
            var tween = new Tweener(target, true, duration, () =>
            {
                transform = target.transform;
                from = transform.localPosition;
                int n = Math.Max(2, (int)Math.Round(Math.Max(1, vibrato) * duration));
                points = new Vector3[n + 1];
                for (int i = 1; i < n; i++)
                {
                    float amplitude = fadeOut ? strength * (1f - (float)i / n) : strength;
                    // randomness is never read in this stub, so every shake point gets an angle
                    // picked from the full circle, while in DOTween randomness (0 to 180) limits
                    // how much the shake's direction is randomised.
                    float angle = UnityEngine.Random.Range(0f, (float)(2 * Math.PI));
                    float radius = UnityEngine.Random.Range(0.5f, 1f) * amplitude;
                    points[i] = new Vector3((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius, 0f);
                }
                points[0] = new Vector3(0f, 0f, 0f);
                points[n] = new Vector3(0f, 0f, 0f);
            }, k =>
            {
                float f = Math.Clamp(k, 0f, 1f) * (points.Length - 1);
                int i = Math.Min((int)f, points.Length - 2);
                transform.localPosition = from + Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
            });
            tween.plainTime = true;
            return tween;
        }
    }

    /// <summary>UI shortcuts: RectTransform, Graphic (Image, Text), Image fill, CanvasGroup.</summary>
    public static class DOTweenModuleUI
    {
        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 from = default;
            return new Tweener(target, true, duration, () => from = target.anchoredPosition,
                k => target.anchoredPosition = Vector2.LerpUnclamped(from, endValue, k));
        }

        public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, true, duration, () => from = target.anchoredPosition.x, k =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = TweenMath.Lerp(from, endValue, k);
                target.anchoredPosition = p;
            });
        }

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, true, duration, () => from = target.anchoredPosition.y, k =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = TweenMath.Lerp(from, endValue, k);
                target.anchoredPosition = p;
            });
        }

        public static Tween DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 from = default;
            return new Tweener(target, true, duration, () => from = target.sizeDelta,
                k => target.sizeDelta = Vector2.LerpUnclamped(from, endValue, k));
        }

        public static Tween DOColor(this Graphic target, Color endValue, float duration)
        {
            Color from = default;
            return new Tweener(target, true, duration, () => from = target.color,
                k => target.color = Color.LerpUnclamped(from, endValue, k));
        }

        public static Tween DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, true, duration, () => from = target.color.a, k =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, TweenMath.Lerp(from, endValue, k));
            });
        }

        public static Tween DOFillAmount(this Image target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, true, duration, () => from = target.fillAmount,
                k => target.fillAmount = TweenMath.Lerp(from, endValue, k));
        }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, true, duration, () => from = target.alpha,
                k => target.alpha = TweenMath.Lerp(from, endValue, k));
        }
    }

    public static class DOTweenModuleAudio
    {
        public static Tween DOFade(this AudioSource target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, true, duration, () => from = target.volume,
                k => target.volume = TweenMath.Lerp(from, endValue, k));
        }

        public static Tween DOPitch(this AudioSource target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, true, duration, () => from = target.pitch,
                k => target.pitch = TweenMath.Lerp(from, endValue, k));
        }
    }

    public static class DOTweenModuleSprite
    {
        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, true, duration, () => from = target.color.a, k =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, TweenMath.Lerp(from, endValue, k));
            });
        }
    }
}
