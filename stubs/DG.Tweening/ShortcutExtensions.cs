// Stands in for DOTween's shortcut extensions (DG.Tweening): the DO... tweens on transforms, UI and sprites.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Each tween reads its start value when it starts (for a nested one, when its sequence reaches it).
        private static Tweener Float(UnityEngine.Object argTarget, Func<float> argGet, Action<float> argSet, float argEnd, float argDuration)
        {
            float from = 0;
            return DOTween.Make(argTarget, argDuration, () => from = argGet(), p => argSet(from + (argEnd - from) * p));
        }

        private static Tweener Vector(UnityEngine.Object argTarget, Func<Vector3> argGet, Action<Vector3> argSet, Func<Vector3, float, Vector3> argAt, float argDuration)
        {
            Vector3 from = default(Vector3);
            return DOTween.Make(argTarget, argDuration, () => from = argGet(), p => argSet(argAt(from, p)));
        }

        private static float Lerp(float argFrom, float argTo, float argP) { return argFrom + (argTo - argFrom) * argP; }

        private static Vector3 Lerp(Vector3 argFrom, Vector3 argTo, float argP)
        {
            return new Vector3(Lerp(argFrom.x, argTo.x, argP), Lerp(argFrom.y, argTo.y, argP), Lerp(argFrom.z, argTo.z, argP));
        }

        // The shortest way round on each axis.
        private static float Angle(float argFrom, float argTo, float argP)
        {
            if (argP >= 1f) return argTo;
            float delta = ((argTo - argFrom) % 360f + 540f) % 360f - 180f;
            return argFrom + delta * argP;
        }

        // A punch shakes about the start and comes back to it: vibrato swings that die down.
        private static Vector3 Punch(Vector3 argFrom, Vector3 argPunch, float argP, int argVibrato)
        {
            float k = (1f - argP) * (float)Math.Sin(argP * Math.PI * Math.Max(1, argVibrato));
            return new Vector3(argFrom.x + argPunch.x * k, argFrom.y + argPunch.y * k, argFrom.z + argPunch.z * k);
        }

        private static Color Fade(Color argColor, float argAlpha) { argColor.a = argAlpha; return argColor; }

        private static Tweener Colour(UnityEngine.Object argTarget, Func<Color> argGet, Action<Color> argSet, Color argEnd, float argDuration)
        {
            Color from = default(Color);
            return DOTween.Make(argTarget, argDuration, () => from = argGet(), p => argSet(new Color(
                Lerp(from.r, argEnd.r, p), Lerp(from.g, argEnd.g, p), Lerp(from.b, argEnd.b, p), Lerp(from.a, argEnd.a, p))));
        }

        public static Tweener DOScale(this Transform argTarget, Vector3 argEndValue, float argDuration)
        {
            return Vector(argTarget, () => argTarget.localScale, v => argTarget.localScale = v, (f, p) => Lerp(f, argEndValue, p), argDuration);
        }

        public static Tweener DOMove(this Transform argTarget, Vector3 argEndValue, float argDuration)
        {
            return Vector(argTarget, () => argTarget.position, v => argTarget.position = v, (f, p) => Lerp(f, argEndValue, p), argDuration);
        }

        public static Tweener DOLocalMove(this Transform argTarget, Vector3 argEndValue, float argDuration)
        {
            return Vector(argTarget, () => argTarget.localPosition, v => argTarget.localPosition = v, (f, p) => Lerp(f, argEndValue, p), argDuration);
        }

        public static Tweener DOLocalMoveY(this Transform argTarget, float argEndValue, float argDuration)
        {
            return Float(argTarget, () => argTarget.localPosition.y, y => { Vector3 v = argTarget.localPosition; v.y = y; argTarget.localPosition = v; }, argEndValue, argDuration);
        }

        public static Tweener DORotate(this Transform argTarget, Vector3 argEndValue, float argDuration)
        {
            return Vector(argTarget, () => argTarget.eulerAngles, v => argTarget.eulerAngles = v,
                (f, p) => new Vector3(Angle(f.x, argEndValue.x, p), Angle(f.y, argEndValue.y, p), Angle(f.z, argEndValue.z, p)), argDuration);
        }

        /// <summary>
        /// argElasticity is ignored here, unlike in DOTween, where it sets how far the swings go
        /// past the start. In this stub, Punch swings the scale as far to the opposite side of the
        /// start as toward the punch, shrinking with (1 - p).
        /// </summary>
        public static Tweener DOPunchScale(this Transform argTarget, Vector3 argPunch, float argDuration, int argVibrato = 10, float argElasticity = 1)
        {
            return Vector(argTarget, () => argTarget.localScale, v => argTarget.localScale = v, (f, p) => Punch(f, argPunch, p, argVibrato), argDuration);
        }

        public static Tweener DOAnchorPos(this RectTransform argTarget, Vector2 argEndValue, float argDuration)
        {
            Vector3 end = new Vector3(argEndValue.x, argEndValue.y, 0);
            return Vector(argTarget, () => { Vector2 v = argTarget.anchoredPosition; return new Vector3(v.x, v.y, 0); },
                v => argTarget.anchoredPosition = new Vector2(v.x, v.y), (f, p) => Lerp(f, end, p), argDuration);
        }

        public static Tweener DOAnchorPosX(this RectTransform argTarget, float argEndValue, float argDuration)
        {
            return Float(argTarget, () => argTarget.anchoredPosition.x, x => { Vector2 v = argTarget.anchoredPosition; v.x = x; argTarget.anchoredPosition = v; }, argEndValue, argDuration);
        }

        public static Tweener DOAnchorPosY(this RectTransform argTarget, float argEndValue, float argDuration)
        {
            return Float(argTarget, () => argTarget.anchoredPosition.y, y => { Vector2 v = argTarget.anchoredPosition; v.y = y; argTarget.anchoredPosition = v; }, argEndValue, argDuration);
        }

        public static Tweener DOSizeDelta(this RectTransform argTarget, Vector2 argEndValue, float argDuration)
        {
            Vector3 end = new Vector3(argEndValue.x, argEndValue.y, 0);
            return Vector(argTarget, () => { Vector2 v = argTarget.sizeDelta; return new Vector3(v.x, v.y, 0); },
                v => argTarget.sizeDelta = new Vector2(v.x, v.y), (f, p) => Lerp(f, end, p), argDuration);
        }

        // Image, Text and TextMeshProUGUI share these through Graphic.
        public static Tweener DOFade(this Graphic argTarget, float argEndValue, float argDuration)
        {
            return Float(argTarget, () => argTarget.color.a, a => argTarget.color = Fade(argTarget.color, a), argEndValue, argDuration);
        }

        public static Tweener DOColor(this Graphic argTarget, Color argEndValue, float argDuration)
        {
            return Colour(argTarget, () => argTarget.color, c => argTarget.color = c, argEndValue, argDuration);
        }

        public static Tweener DOFade(this SpriteRenderer argTarget, float argEndValue, float argDuration)
        {
            return Float(argTarget, () => argTarget.color.a, a => argTarget.color = Fade(argTarget.color, a), argEndValue, argDuration);
        }

        public static Tweener DOColor(this SpriteRenderer argTarget, Color argEndValue, float argDuration)
        {
            return Colour(argTarget, () => argTarget.color, c => argTarget.color = c, argEndValue, argDuration);
        }

        public static Tweener DOFade(this CanvasGroup argTarget, float argEndValue, float argDuration)
        {
            return Float(argTarget, () => argTarget.alpha, a => argTarget.alpha = a, argEndValue, argDuration);
        }

        // Kills the tweens whose target is this component.
        public static int DOKill(this Component argTarget, bool argComplete = false)
        {
            return DOTween.Kill(argTarget, argComplete);
        }
    }
}
