// Stands in for DOTween (DG.Tweening): tweens and sequences that the engine stand-in advances each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T argNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Kept on the tween; the stand-in interpolates linearly whatever the ease.
    public enum Ease { Linear, InSine, OutSine, InQuad, OutQuad, InOutQuad, OutCubic, InQuart, InQuint, OutQuint, InOutQuint, InBack, OutBack, InOutBack, OutBounce, Flash, InFlash, OutFlash, InOutFlash }

    public enum LoopType { Restart, Yoyo }

    // A tween's time is a loop index (Cycle) and a position inside that loop (Pos). Update mode is the
    // frame's advance: callbacks and OnStart run. Goto mode (complete, rewind) only places values and
    // runs OnComplete, as DOTween does.
    public abstract class Tween
    {
        internal object Id, Target;
        internal float Duration;
        internal int Loops = 1;
        internal LoopType LoopKind;
        internal Ease EaseKind = Ease.OutQuad;
        internal bool Active = true, Playing = true, Nested, Started, PlayedOnce, Complete, Begun;
        internal int Cycle;
        internal float Pos;
        internal TweenCallback OnStartCall, OnCompleteCall, OnKillCall;
        private double _elapsed;

        internal abstract bool Startup();
        // Places the tween at (argCycle, argPos); true when the tween must be killed.
        internal abstract bool Advance(int argCycle, float argPos, bool argUpdate);

        internal bool IsDestroyed => Target is UnityEngine.Object obj && obj == null;

        // Runs a game callback; an exception is logged and the caller kills the tween.
        internal static bool Call(TweenCallback argCall)
        {
            if (argCall == null) return true;
            try { argCall(); return true; }
            catch (Exception e) { Debug.LogException(e); return false; }
        }

        // A frame's advance of a top-level tween; a tween of no duration runs one loop a frame.
        internal bool Step(float argDelta)
        {
            int cycle;
            float pos = 0;
            if (Duration > 0)
            {
                _elapsed += argDelta;
                // The small lead keeps float sums of frame times from missing an end by a rounding error.
                double t = _elapsed + 1e-5;
                cycle = (int)Math.Min(int.MaxValue - 1, Math.Floor(t / Duration));
                pos = (float)(t - (double)cycle * Duration);
            }
            else cycle = Begun ? Cycle + 1 : 0;
            if (Loops >= 0 && cycle >= Loops) { cycle = Loops - 1; pos = Duration; }
            return GotoCycle(cycle, pos, true);
        }

        // Places a nested tween at a time of its own, as its sequence reaches it.
        internal bool GotoTime(float argTime, bool argUpdate)
        {
            if (Duration <= 0 || argTime >= Duration * Loops) return GotoCycle(Loops - 1, Duration, argUpdate);
            int cycle = Math.Min((int)(argTime / Duration), Loops - 1);
            return GotoCycle(cycle, Math.Max(argTime - cycle * Duration, 0), argUpdate);
        }

        internal bool GotoCycle(int argCycle, float argPos, bool argUpdate)
        {
            if (!Started)
            {
                Started = true;
                if (!Startup()) return true;
            }
            if (!PlayedOnce && argUpdate)
            {
                PlayedOnce = true;
                if (!Call(OnStartCall) || !Active) return true;
            }
            if (Advance(argCycle, argPos, argUpdate) || !Active) return true;
            Cycle = argCycle;
            Pos = argPos;
            Begun = true;
            bool done = Loops >= 0 && argCycle >= Loops - 1 && argPos >= Duration;
            if (!done) Complete = false;
            else if (!Complete)
            {
                Complete = true;
                Playing = false;
                if (!Call(OnCompleteCall) || !Active) return true;
            }
            return false;
        }

        // Kill(true) first sends the tween to its end (not for endless loops), then kills it.
        internal void DoKill(bool argComplete)
        {
            if (!Active) return;
            if (argComplete && Loops >= 0 && !Complete)
            {
                Playing = false;
                GotoCycle(Loops - 1, Duration, false);
                if (!Active) return;
            }
            Active = false;
            Playing = false;
            Call(OnKillCall);
        }

        internal void DoRestart()
        {
            if (!Active) return;
            if (Started && GotoCycle(0, 0, false)) { DoKill(false); return; }
            _elapsed = 0;
            Begun = false;
            Complete = false;
            Playing = true;
        }
    }

    public class Tweener : Tween
    {
        internal Action Capture;
        internal Action<float> Apply;

        internal override bool Startup()
        {
            if (IsDestroyed) return false;
            try { Capture(); return true; }
            catch (Exception e) { Debug.LogException(e); return false; }
        }

        internal override bool Advance(int argCycle, float argPos, bool argUpdate)
        {
            // A tween whose target was destroyed stops quietly.
            if (IsDestroyed) return true;
            float p = Duration > 0 ? Math.Max(0f, Math.Min(1f, argPos / Duration)) : 1f;
            if (LoopKind == LoopType.Yoyo && argCycle % 2 == 1) p = 1f - p;
            try { Apply(p); return false; }
            catch (Exception e) { Debug.LogException(e); return true; }
        }
    }

    public sealed class Sequence : Tween
    {
        private struct Item
        {
            public float Start, End;
            public Tween Tween;
            public TweenCallback Call;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastInsert;
        private bool _fresh = true;

        internal Sequence() { EaseKind = Ease.Linear; }

        // Items stay ordered by start; equal starts keep the order they were added in.
        private void Add(Item argItem)
        {
            int i = _items.Count;
            while (i > 0 && _items[i - 1].Start > argItem.Start) i--;
            _items.Insert(i, argItem);
            if (argItem.End > Duration) Duration = argItem.End;
        }

        // A started sequence is locked, as DOTween's is; a tween already running or nested is not taken.
        internal Sequence Insert(float argAt, Tween argTween)
        {
            if (Started || argTween == null || argTween.Started || argTween.Nested || !argTween.Active) return this;
            argTween.Nested = true;
            argTween.Playing = false;
            if (argTween.Loops < 0) argTween.Loops = 1;
            _lastInsert = argAt;
            Add(new Item { Start = argAt, End = argAt + argTween.Duration * argTween.Loops, Tween = argTween });
            return this;
        }

        internal Sequence InsertCallback(float argAt, TweenCallback argCall)
        {
            if (!Started) Add(new Item { Start = argAt, End = argAt, Call = argCall });
            return this;
        }

        internal Sequence AddInterval(float argInterval)
        {
            if (!Started) Duration += argInterval;
            return this;
        }

        internal float LastInsert => _lastInsert;

        // An empty sequence with no callback at all is killed on its first frame, as in DOTween.
        internal override bool Startup()
        {
            return _items.Count > 0 || OnStartCall != null || OnCompleteCall != null || OnKillCall != null;
        }

        internal override bool Advance(int argCycle, float argPos, bool argUpdate)
        {
            if (argCycle < Cycle || (argCycle == Cycle && argPos < Pos) || (!argUpdate && argCycle == 0 && argPos <= 0))
            {
                // A jump back (a rewind, a restart): nested tweens are placed, no callback runs.
                bool inverse = LoopKind == LoopType.Yoyo && argCycle % 2 == 1;
                float head = inverse ? Duration - argPos : argPos;
                for (int i = _items.Count - 1; i >= 0; i--)
                {
                    Item item = _items[i];
                    if (item.Tween != null && item.Tween.Started && item.Tween.GotoTime(Local(item, head), false)) return true;
                }
                Cycle = argCycle;
                Pos = argPos;
                _fresh = argCycle == 0 && argPos <= 0;
                return false;
            }
            while (true)
            {
                bool last = Cycle >= argCycle;
                float to = last ? argPos : Duration;
                if (RunCycle(Cycle, Pos, to, argUpdate)) return true;
                Pos = to;
                _fresh = false;
                if (last) return false;
                Cycle++;
                Pos = 0;
                if (LoopKind == LoopType.Restart)
                {
                    for (int i = _items.Count - 1; i >= 0; i--)
                    {
                        Tween nested = _items[i].Tween;
                        if (nested != null && nested.Started && nested.GotoTime(0, false)) return true;
                    }
                    _fresh = true;
                }
            }
        }

        // A nested tween's own time for a playhead position; past its end it gets its exact full time.
        private static float Local(Item argItem, float argHead)
        {
            if (argHead >= argItem.End) return argItem.Tween.Duration * argItem.Tween.Loops;
            return Math.Max(argHead - argItem.Start, 0);
        }

        // Moves the playhead through one loop from argFrom to argTo (backwards in the odd loops of a yoyo).
        private bool RunCycle(int argCycle, float argFrom, float argTo, bool argUpdate)
        {
            bool inverse = LoopKind == LoopType.Yoyo && argCycle % 2 == 1;
            float a = inverse ? Duration - argFrom : argFrom;
            float b = inverse ? Duration - argTo : argTo;
            int count = _items.Count;
            for (int n = 0; n < count; n++)
            {
                if (!Active) return true;
                Item item = _items[inverse ? count - 1 - n : n];
                if (!inverse)
                {
                    if (item.Start > b || (!_fresh && item.End < a)) continue;
                    if (item.Tween != null)
                    {
                        if (item.Tween.GotoTime(Local(item, b), argUpdate)) return true;
                    }
                    else if (argUpdate && (_fresh || item.Start > a) && !Call(item.Call)) return true;
                }
                else
                {
                    if (item.End < b || item.Start > a) continue;
                    if (item.Tween != null)
                    {
                        if (item.Tween.Started && item.Tween.GotoTime(Local(item, b), argUpdate)) return true;
                    }
                    else if (argUpdate && item.Start < a && !Call(item.Call)) return true;
                }
            }
            return !Active;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        internal static T Add<T>(T argTween) where T : Tween
        {
            // Hooked again on each new tween, so an engine reset that clears the frame event loses nothing.
            Engine.FrameTick -= Update;
            Engine.FrameTick += Update;
            _tweens.Add(argTween);
            return argTween;
        }

        internal static Tweener Make(UnityEngine.Object argTarget, float argDuration, Action argCapture, Action<float> argApply)
        {
            return Add(new Tweener { Target = argTarget, Duration = argDuration, Capture = argCapture, Apply = argApply });
        }

        // Tweens made during the frame's pass (by a callback) start on the next frame.
        private static void Update(float argScaledDelta, float argUnscaledDelta)
        {
            int count = _tweens.Count;
            for (int i = 0; i < count; i++)
            {
                Tween tween = _tweens[i];
                if (!tween.Active || tween.Nested || !tween.Playing) continue;
                if (tween.IsDestroyed || tween.Step(argScaledDelta) || tween.Complete) tween.DoKill(false);
            }
            _tweens.RemoveAll(t => !t.Active || t.Nested);
        }

        private static List<Tween> Matching(object argTargetOrId)
        {
            List<Tween> found = new List<Tween>();
            if (argTargetOrId == null) return found;
            for (int i = _tweens.Count - 1; i >= 0; i--)
            {
                Tween tween = _tweens[i];
                if (tween.Active && !tween.Nested && (argTargetOrId.Equals(tween.Id) || argTargetOrId.Equals(tween.Target))) found.Add(tween);
            }
            return found;
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(Core.DOGetter<float> argGetter, Core.DOSetter<float> argSetter, float argEndValue, float argDuration)
        {
            float from = 0;
            return Make(null, argDuration, () => from = argGetter(), p => argSetter(from + (argEndValue - from) * p));
        }

        // Kills the running top-level tweens with this id or target (nested tweens belong to their sequence).
        public static int Kill(object argTargetOrId, bool argComplete = false)
        {
            List<Tween> found = Matching(argTargetOrId);
            foreach (Tween tween in found) tween.DoKill(argComplete);
            return found.Count;
        }

        public static bool IsTweening(object argTargetOrId) { return Matching(argTargetOrId).Count > 0; }

        // For the engine stand-in's reset: drops every tween without running its callbacks.
        public static void Clear()
        {
            foreach (Tween tween in _tweens) tween.Active = false;
            _tweens.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T argTween, object argId) where T : Tween { argTween.Id = argId; return argTween; }
        public static T SetEase<T>(this T argTween, Ease argEase) where T : Tween { argTween.EaseKind = argEase; return argTween; }
        public static T SetLoops<T>(this T argTween, int argLoops) where T : Tween { return argTween.SetLoops(argLoops, argTween.LoopKind); }

        // Loops can be set until the tween starts or joins a sequence; -1 loops forever.
        public static T SetLoops<T>(this T argTween, int argLoops, LoopType argLoopType) where T : Tween
        {
            if (argTween.Started || argTween.Nested) return argTween;
            argTween.Loops = argLoops < 0 ? -1 : Math.Max(argLoops, 1);
            argTween.LoopKind = argLoopType;
            return argTween;
        }

        public static T OnStart<T>(this T argTween, TweenCallback argAction) where T : Tween { argTween.OnStartCall = argAction; return argTween; }
        public static T OnComplete<T>(this T argTween, TweenCallback argAction) where T : Tween { argTween.OnCompleteCall = argAction; return argTween; }
        public static T OnKill<T>(this T argTween, TweenCallback argAction) where T : Tween { argTween.OnKillCall = argAction; return argTween; }

        public static Sequence Append(this Sequence argSequence, Tween argTween) { return argSequence.Insert(argSequence.Duration, argTween); }
        public static Sequence Join(this Sequence argSequence, Tween argTween) { return argSequence.Insert(argSequence.LastInsert, argTween); }
        public static Sequence AppendInterval(this Sequence argSequence, float argInterval) { return argSequence.AddInterval(argInterval); }
        public static Sequence AppendCallback(this Sequence argSequence, TweenCallback argCallback) { return argSequence.InsertCallback(argSequence.Duration, argCallback); }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween argTween, bool argComplete = false) { argTween.DoKill(argComplete); }
        public static bool IsPlaying(this Tween argTween) { return argTween.Active && argTween.Playing; }
        public static T Pause<T>(this T argTween) where T : Tween { if (argTween.Active) argTween.Playing = false; return argTween; }
        public static void Restart(this Tween argTween) { argTween.DoRestart(); }
    }
}
