// Stands in for the Android host: Android.Animation and Android.Views.Animations of Mono.Android.
// An animator runs on the main looper: it starts, and after its duration sets the end values and
// tells its listeners; there are no intermediate frames beyond the start and end update.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject { float GetInterpolation(float input); }

    public abstract class Animator : Java.Lang.Object
    {
        readonly List<IAnimatorListener> listeners = new();
        protected int Generation;

        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;
        public event EventHandler AnimationRepeat;

        public virtual long Duration { get; set; } = 300;
        public virtual long StartDelay { get; set; }
        public virtual bool IsRunning { get; protected set; }
        public virtual bool IsStarted => IsRunning;
        /// <summary>
        /// The interpolator is stored but never consulted, since the stub only sets fractions 0 and
        /// 1. Android maps each frame's elapsed fraction through it.
        /// </summary>
        public virtual ITimeInterpolator Interpolator { get; set; }
        public virtual Animator SetDuration(long duration) { Duration = duration; return this; }
        public virtual void SetInterpolator(ITimeInterpolator value) => Interpolator = value;
        public virtual void SetTarget(Java.Lang.Object target) { }

        public virtual void Start()
        {
            int g = ++Generation;
            IsRunning = true;
            OnStarted();
            foreach (var l in listeners.ToArray()) l.OnAnimationStart(this);
            AnimationStart?.Invoke(this, EventArgs.Empty);
            new Android.OS.Handler(Android.OS.Looper.MainLooper).PostDelayed(() => { if (g == Generation && IsRunning) End(); }, StartDelay + Duration);
        }

        protected virtual void OnStarted() { }
        protected virtual void OnEnded() { }

        public virtual void End()
        {
            if (!IsRunning) return;
            IsRunning = false;
            OnEnded();
            foreach (var l in listeners.ToArray()) l.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            if (!IsRunning) return;
            Generation++;
            foreach (var l in listeners.ToArray()) l.OnAnimationCancel(this);
            AnimationCancel?.Invoke(this, EventArgs.Empty);
            End();
        }

        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationStart(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationCancel(Animator animation);
            void OnAnimationRepeat(Animator animation);
        }
    }

    public class ValueAnimator : Animator
    {
        float[] floats;
        int[] ints;
        readonly List<IAnimatorUpdateListener> updateListeners = new();
        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { floats = values };
        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { ints = values };

        public void SetFloatValues(params float[] values) { floats = values; ints = null; }
        public void SetIntValues(params int[] values) { ints = values; floats = null; }
        public float AnimatedFraction { get; private set; }
        public Java.Lang.Object AnimatedValue { get; private set; }
        /// <summary>
        /// RepeatCount and RepeatMode are stored but never acted on. Unlike Android, the animator
        /// ends once, and repeat callbacks never fire.
        /// </summary>
        public int RepeatCount { get; set; }
        public ValueAnimatorRepeatMode RepeatMode { get; set; }
        public new ValueAnimator SetDuration(long duration) { Duration = duration; return this; }

        protected void SetFraction(float fraction)
        {
            AnimatedFraction = fraction;
            if (floats != null && floats.Length > 0) AnimatedValue = new Java.Lang.Float(floats.Length == 1 ? floats[0] : floats[0] + (floats[^1] - floats[0]) * fraction);
            else if (ints != null && ints.Length > 0) AnimatedValue = new Java.Lang.Integer(ints.Length == 1 ? ints[0] : fraction >= 1 ? ints[^1] : ints[0]);
            OnAnimatedValue();
            foreach (var l in updateListeners.ToArray()) l.OnAnimationUpdate(this);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        protected virtual void OnAnimatedValue() { }
        protected override void OnStarted() => SetFraction(0);
        protected override void OnEnded() => SetFraction(1);

        public interface IAnimatorUpdateListener : IJavaObject { void OnAnimationUpdate(ValueAnimator animation); }
        public class AnimatorUpdateEventArgs : EventArgs { public AnimatorUpdateEventArgs(ValueAnimator a) { Animation = a; } public ValueAnimator Animation { get; } }
    }

    public enum ValueAnimatorRepeatMode { Restart = 1, Reverse = 2 }

    /// <summary>Sets a named float/int property of its target through reflection at each update.</summary>
    public sealed class ObjectAnimator : ValueAnimator
    {
        Java.Lang.Object target;
        string property;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            var a = new ObjectAnimator { target = target, property = propertyName };
            a.SetFloatValues(values);
            return a;
        }

        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values)
        {
            var a = new ObjectAnimator { target = target, property = propertyName };
            a.SetIntValues(values);
            return a;
        }

        public override void SetTarget(Java.Lang.Object target) => this.target = target;
        public new ObjectAnimator SetDuration(long duration) { Duration = duration; return this; }

        /// <summary>
        /// Android looks for a setter method named set plus the property and logs when none exists.
        /// This stub looks for a writable .NET property with the capitalized name and silently does
        /// nothing if there is none.
        /// </summary>
        protected override void OnAnimatedValue()
        {
            if (target == null || property == null || AnimatedValue is not Java.Lang.Number n) return;
            var name = char.ToUpperInvariant(property[0]) + property.Substring(1);
            var p = target.GetType().GetProperty(name);
            if (p != null && p.CanWrite) p.SetValue(target, Convert.ChangeType(n.Value, p.PropertyType));
        }
    }

    /// <summary>
    /// This set has no Play, PlayTogether or PlaySequentially, so its child list stays empty and
    /// starting it runs no child, unlike Android's AnimatorSet.
    /// </summary>
    public sealed class AnimatorSet : Animator
    {
        readonly List<Animator> children = new();
        public new AnimatorSet SetDuration(long duration) { Duration = duration; foreach (var c in children) c.Duration = duration; return this; }
        protected override void OnStarted() { foreach (var c in children) c.Start(); }
        protected override void OnEnded() { foreach (var c in children) c.End(); }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator { }

    public abstract class BaseInterpolator : Java.Lang.Object, IInterpolator { public abstract float GetInterpolation(float input); }
    public class LinearInterpolator : BaseInterpolator { public override float GetInterpolation(float input) => input; }
    /// <summary>
    /// The factor is ignored, so the curve is always t squared; in Android a factor f gives t to
    /// the power 2f.
    /// </summary>
    public class AccelerateInterpolator : BaseInterpolator { public AccelerateInterpolator() { } public AccelerateInterpolator(float factor) { } public override float GetInterpolation(float t) => t * t; }
    public class DecelerateInterpolator : BaseInterpolator { public DecelerateInterpolator() { } public DecelerateInterpolator(float factor) { } public override float GetInterpolation(float t) => 1 - (1 - t) * (1 - t); }
    public class AccelerateDecelerateInterpolator : BaseInterpolator { public override float GetInterpolation(float t) => (float)(Math.Cos((t + 1) * Math.PI) / 2 + 0.5); }
    public class OvershootInterpolator : BaseInterpolator { public OvershootInterpolator() { } public OvershootInterpolator(float tension) { } public override float GetInterpolation(float t) { t -= 1; return t * t * (3 * t + 2) + 1; } }

    /// <summary>A view animation: runs on the main looper for its duration and reports start and end.</summary>
    public abstract class Animation : Java.Lang.Object
    {
        int generation;
        /// <summary>
        /// Nothing sets this listener, so only the events report start and end, unlike Android's
        /// SetAnimationListener.
        /// </summary>
        IAnimationListener listener;
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

        public long Duration { get; set; }
        public long StartOffset { get; set; }
        public bool FillAfter { get; set; }
        public int RepeatCount { get; set; }
        public RepeatMode RepeatMode { get; set; }
        public IInterpolator Interpolator { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }

        public void Start()
        {
            int g = ++generation; HasStarted = true; HasEnded = false;
            listener?.OnAnimationStart(this); AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            new Android.OS.Handler(Android.OS.Looper.MainLooper).PostDelayed(() =>
            {
                if (g != generation) return;
                HasEnded = true; listener?.OnAnimationEnd(this); AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            }, StartOffset + Duration);
        }

        public void Cancel() { if (HasStarted && !HasEnded) { generation++; HasEnded = true; listener?.OnAnimationEnd(this); AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this)); } }
        public void Reset() { generation++; HasStarted = HasEnded = false; }

        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationStart(Animation animation);
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
        }

        public class AnimationStartEventArgs : EventArgs { public AnimationStartEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationRepeatEventArgs : EventArgs { public AnimationRepeatEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
    }

    public enum RepeatMode { Restart = 1, Reverse = 2 }
    public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }

    /// <summary>
    /// The constructors ignore their arguments, and no transformation reaches any view, unlike
    /// Android, where the animation changes how the view is drawn.
    /// </summary>
    public class AlphaAnimation : Animation { public AlphaAnimation(float fromAlpha, float toAlpha) { } }
    public class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
        public TranslateAnimation(Dimension fromXType, float fromXValue, Dimension toXType, float toXValue, Dimension fromYType, float fromYValue, Dimension toYType, float toYValue) { }
    }
    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY) { }
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }
    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees) { }
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }
    public class AnimationSet : Animation
    {
        readonly List<Animation> animations = new();
        public AnimationSet(bool shareInterpolator) { }
    }

    public static class AnimationUtils
    {
        /// <summary>Animation resources are not read: a plain animation of the default length.</summary>
        public static Animation LoadAnimation(Android.Content.Context context, int id) => new AlphaAnimation(1, 1) { Duration = 300 };
        /// <summary>
        /// Ignores the id and always returns a linear interpolator, unlike Android, which loads the
        /// interpolator resource.
        /// </summary>
        public static IInterpolator LoadInterpolator(Android.Content.Context context, int id) => new LinearInterpolator();
        public static long CurrentAnimationTimeMillis() => Android.OS.SystemClock.UptimeMillis();
    }
}
