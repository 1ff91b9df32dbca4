// Stand-in for the DOTween tweening library (DG.Tweening, DG.Tweening.Core, DG.Tweening.Plugins.Options): written
// from the game's calls. A small working tweener advanced once per frame by the player loop (EngineLoop.OnLateTick).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
	public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack }
	public enum LoopType { Restart, Yoyo }

	/// <summary>The easing curves: t in [0,1] to eased progress.</summary>
	internal static class EaseCurves
	{
		const float k_Back = 1.70158f;

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
				case Ease.InCubic: return t * t * t;
				case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
				case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
				case Ease.InBack: return (k_Back + 1f) * t * t * t - k_Back * t * t;
				case Ease.OutBack: { float u = t - 1f; return 1f + (k_Back + 1f) * u * u * u + k_Back * u * u; }
				case Ease.InOutBack:
				{
					const float c = k_Back * 1.525f;
					return t < 0.5f
						? (2f * t) * (2f * t) * ((c + 1f) * 2f * t - c) / 2f
						: ((2f * t - 2f) * (2f * t - 2f) * ((c + 1f) * (t * 2f - 2f) + c) + 2f) / 2f;
				}
				default: { float u = 1f - t; return 1f - u * u; } // OutQuad, the default ease
			}
		}
	}

	/// <summary>A running animation: timing (delay, loops, ease), state and its place in the tween list.</summary>
	public abstract class Tween
	{
		internal object m_Target;
		internal object m_Id;
		internal float m_Duration;
		internal float m_Delay;
		internal float m_DelayLeft;
		internal int m_Loops = 1;
		internal LoopType m_LoopType;
		internal Ease m_Ease = Ease.OutQuad;
		internal bool m_AutoKill = true;
		internal bool m_Active = true;
		internal bool m_Playing = true;
		internal bool m_Complete;
		internal bool m_Started;
		internal float m_Elapsed;
		internal Action m_OnComplete;

		/// <summary>Reads the start value (on the first update, after the delay).</summary>
		internal abstract void Startup();
		/// <summary>Writes the value at eased progress e.</summary>
		internal abstract void Apply(float e);

		internal bool TargetGone { get { return m_Target is UnityEngine.Object o && o == null; } }
		float EndTime { get { return m_Duration * m_Loops; } }

		void EnsureStarted()
		{
			if (m_Started) return;
			m_Started = true;
			Startup();
		}

		/// <summary>Moves to the given elapsed time (excluding the delay) and writes the value there.</summary>
		internal void Goto(float elapsed)
		{
			m_Elapsed = elapsed;
			float t = 1f;
			if (m_Duration > 0)
			{
				int loop = (int)Math.Floor(elapsed / m_Duration);
				float within = elapsed - loop * m_Duration;
				if (m_Loops > 0 && loop >= m_Loops) { loop = m_Loops - 1; within = m_Duration; }
				t = Mathf.Clamp01(within / m_Duration);
				if (m_LoopType == LoopType.Yoyo && (loop & 1) == 1) t = 1f - t;
			}
			Apply(EaseCurves.Evaluate(m_Ease, t));
		}

		internal void Update(float dt)
		{
			if (!m_Active || !m_Playing || m_Complete) return;
			if (m_DelayLeft > 0)
			{
				m_DelayLeft -= dt;
				if (m_DelayLeft > 0) return;
				dt = -m_DelayLeft;
				m_DelayLeft = 0;
			}
			EnsureStarted();
			Goto(m_Elapsed + dt);
			if (m_Loops > 0 && m_Elapsed >= EndTime) Finish();
		}

		void Finish()
		{
			m_Complete = true;
			m_Playing = false;
			DOTween.Call(m_OnComplete);
			if (m_AutoKill) Kill(false);
		}

		internal void Play() { if (m_Active && !m_Complete) m_Playing = true; }

		/// <summary>Back to the start value, paused, with the delay to wait again.</summary>
		internal void Rewind()
		{
			if (!m_Active) return;
			m_Playing = false;
			m_Complete = false;
			m_DelayLeft = m_Delay;
			if (m_Started) Goto(0);
			m_Elapsed = 0;
		}

		/// <summary>Plays again from the start value, or (fromHere) from the value the target has now.</summary>
		internal void Restart(bool fromHere)
		{
			if (!m_Active) return;
			if (fromHere)
			{
				m_Started = false;
				m_Complete = false;
				m_DelayLeft = m_Delay;
				m_Elapsed = 0;
			}
			else Rewind();
			m_Playing = true;
		}

		internal void Kill(bool complete)
		{
			if (!m_Active) return;
			if (complete && !m_Complete)
			{
				EnsureStarted();
				Goto(m_Loops > 0 ? EndTime : m_Duration);
				m_Complete = true;
				DOTween.Call(m_OnComplete);
			}
			m_Active = false;
			m_Playing = false;
			DOTween.Remove(this);
		}

		internal bool Matches(object target, object id)
		{
			return (target == null || Equals(m_Target, target)) && (id == null || Equals(m_Id, id));
		}
	}

	/// <summary>A tween of one value from its start to an end value.</summary>
	public abstract class Tweener : Tween { }

	/// <summary>The tween list and the calls on tweens by target and id.</summary>
	public static class DOTween
	{
		static readonly List<Tween> s_Tweens = new List<Tween>();

		static DOTween() { EngineLoop.OnLateTick += Tick; }

		internal static T Add<T>(T tween) where T : Tween
		{
			s_Tweens.Add(tween);
			return tween;
		}

		internal static void Remove(Tween tween) { s_Tweens.Remove(tween); }

		static void Tick()
		{
			float dt = Time.deltaTime;
			foreach (var t in s_Tweens.ToArray())
			{
				if (!t.m_Active) continue;
				if (t.TargetGone) { t.Kill(false); continue; }
				try { t.Update(dt); }
				catch (Exception e) { Debug.LogException(e); t.Kill(false); }
			}
		}

		internal static void Call(Action a)
		{
			if (a == null) return;
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		static int Each(Func<Tween, bool> match, Action<Tween> action)
		{
			var found = s_Tweens.Where(t => t.m_Active && match(t)).ToArray();
			foreach (var t in found) action(t);
			return found.Length;
		}

		/// <summary>Restarts the tweens whose target or id is targetOrId.</summary>
		public static int Restart(object targetOrId) { return Each(t => Equals(t.m_Target, targetOrId) || Equals(t.m_Id, targetOrId), t => t.Restart(false)); }
		/// <summary>Restarts the tweens of target that have this id.</summary>
		public static int Restart(object target, object id) { return Each(t => t.Matches(target, id), t => t.Restart(false)); }
		/// <summary>Plays the paused tweens of target that have this id (completed ones stay complete).</summary>
		public static int Play(object target, object id) { return Each(t => t.Matches(target, id), t => t.Play()); }
		/// <summary>Whether a tween whose target or id is targetOrId is still running.</summary>
		public static bool IsTweening(object targetOrId)
		{
			return s_Tweens.Any(t => t.m_Active && t.m_Playing && !t.m_Complete && (Equals(t.m_Target, targetOrId) || Equals(t.m_Id, targetOrId)));
		}
	}

	/// <summary>Settings chained on a new tween.</summary>
	public static class TweenSettingsExtensions
	{
		/// <summary>Plays the tween loops times (-1: forever).</summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween { return t.SetLoops(loops, t.m_LoopType); }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t.m_Active && !t.m_Started)
			{
				t.m_Loops = loops < 0 ? -1 : Math.Max(1, loops);
				t.m_LoopType = loopType;
			}
			return t;
		}
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t.m_Active) t.m_Ease = ease == Ease.Unset ? Ease.OutQuad : ease;
			return t;
		}
	}

	/// <summary>Control calls on a tween.</summary>
	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween { t.Play(); return t; }
		public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
	}

	/// <summary>The shortcuts on engine objects that the game calls.</summary>
	public static class ShortcutExtensions
	{
		public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return Tweens.Make(target, () => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b);
		}
		public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Tweens.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b);
		}
	}

	/// <summary>Creates and registers tweens.</summary>
	internal static class Tweens
	{
		internal static TweenerCore<T> Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			return DOTween.Add(new TweenerCore<T>(getter, setter, endValue, lerp, add) { m_Target = target, m_Duration = Math.Max(0, duration) });
		}
	}

	/// <summary>A tween set up on a GameObject by the scene (its fields); tweens the GameObject's transform or its
	/// alpha/colour holder. Its tween has the GameObject as target and the id field as id.</summary>
	public class DOTweenAnimation : MonoBehaviour
	{
		public DOTweenAnimationType animationType = DOTweenAnimationType.Move;
		public string id = "";
		public float duration = 1f;
		public float delay;
		public Ease easeType = Ease.OutQuad;
		public int loops = 1;
		public LoopType loopType = LoopType.Restart;
		public bool isRelative;
		public bool isFrom;
		public bool autoPlay = true;
		public bool autoKill = true;
		public Vector3 endValueV3;
		public float endValueFloat;
		public Color endValueColor = Color.white;
		public UnityEvent onComplete = new UnityEvent();
		[NonSerialized] Tween m_Tween;

		void Awake() { CreateTween(); }
		void OnDestroy() { if (m_Tween != null) m_Tween.Kill(false); }

		public void DOPlay() { Live().Play(); }
		public void DORestart() { DORestart(false); }
		public void DORestart(bool fromHere) { Live().Restart(fromHere); }
		public void DORewind() { Live().Rewind(); }
		/// <summary>Rewinds the GameObject's tweens, then plays this one from its start.</summary>
		public void DORewindAndPlayNext()
		{
			foreach (var a in GetComponents<DOTweenAnimation>()) a.Live().Rewind();
			Live().Play();
		}

		Tween Live()
		{
			if (m_Tween == null || !m_Tween.m_Active) CreateTween();
			return m_Tween;
		}

		void CreateTween()
		{
			Tween t = Build();
			t.m_Target = gameObject;
			t.m_Id = string.IsNullOrEmpty(id) ? null : id;
			t.m_Duration = Math.Max(0, duration);
			t.m_Delay = t.m_DelayLeft = Math.Max(0, delay);
			t.m_Ease = easeType == Ease.Unset ? Ease.OutQuad : easeType;
			t.m_Loops = loops < 0 ? -1 : Math.Max(1, loops);
			t.m_LoopType = loopType;
			t.m_AutoKill = autoKill;
			t.m_Playing = autoPlay;
			t.m_OnComplete = () => onComplete?.Invoke();
			m_Tween = DOTween.Add(t);
			if (isFrom && t.m_Started == false) { t.m_Started = true; t.Startup(); t.Goto(0); }
		}

		Tween Build()
		{
			Transform tr = transform;
			Func<Vector3, Vector3, Vector3> add = (a, b) => a + b;
			switch (animationType)
			{
				case DOTweenAnimationType.LocalMove: return V3(() => tr.localPosition, v => tr.localPosition = v, endValueV3, Vector3.LerpUnclamped, add);
				case DOTweenAnimationType.Rotate: return V3(() => tr.eulerAngles, v => tr.eulerAngles = v, endValueV3, Vector3.LerpUnclamped, add);
				case DOTweenAnimationType.LocalRotate: return V3(() => tr.localEulerAngles, v => tr.localEulerAngles = v, endValueV3, Vector3.LerpUnclamped, add);
				case DOTweenAnimationType.Scale: return V3(() => tr.localScale, v => tr.localScale = v, endValueV3, Vector3.LerpUnclamped, add);
				case DOTweenAnimationType.PunchScale: return Wave(() => tr.localScale, v => tr.localScale = v);
				case DOTweenAnimationType.ShakePosition: return Wave(() => tr.localPosition, v => tr.localPosition = v);
				case DOTweenAnimationType.Fade:
				case DOTweenAnimationType.Color: return ColourTween();
				default: return V3(() => tr.position, v => tr.position = v, endValueV3, Vector3.LerpUnclamped, add);
			}
		}

		TweenerCore<Vector3> V3(DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, Func<Vector3, Vector3, float, Vector3> lerp, Func<Vector3, Vector3, Vector3> add)
		{
			return new TweenerCore<Vector3>(get, set, end, lerp, add) { m_Relative = isRelative, m_From = isFrom };
		}

		/// <summary>Punch/shake: an oscillation of strength endValueV3 around the start value, dying out by the end.</summary>
		TweenerCore<Vector3> Wave(DOGetter<Vector3> get, DOSetter<Vector3> set)
		{
			bool shake = animationType == DOTweenAnimationType.ShakePosition;
			return new TweenerCore<Vector3>(get, set, endValueV3, (s, strength, t) =>
			{
				float fade = 1f - t, a = t * Mathf.PI * 2f * 5f;
				Vector3 wave = shake ? new Vector3((float)Math.Sin(a), (float)Math.Sin(a * 1.3f + 1f), 0) : Vector3.one * (float)Math.Sin(a);
				return s + Vector3.Scale(strength, wave) * fade;
			}, null) { m_Wave = true };
		}

		/// <summary>Fade/Color: the first other component with a writable float "alpha" (fade only) or Color "color" property.</summary>
		Tween ColourTween()
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
			bool fade = animationType == DOTweenAnimationType.Fade;
			foreach (var c in GetComponents<Component>())
			{
				if (c is Transform || c is DOTweenAnimation) continue;
				var alpha = fade ? c.GetType().GetProperty("alpha", flags) : null;
				if (alpha != null && alpha.PropertyType == typeof(float) && alpha.CanWrite)
				{
					return new TweenerCore<float>(() => (float)alpha.GetValue(c), v => alpha.SetValue(c, v), endValueFloat, Mathf.LerpUnclamped, (a, b) => a + b) { m_Relative = isRelative, m_From = isFrom };
				}
				var color = c.GetType().GetProperty("color", flags);
				if (color != null && color.PropertyType == typeof(Color) && color.CanWrite)
				{
					DOGetter<Color> get = () => (Color)color.GetValue(c);
					DOSetter<Color> set = v => color.SetValue(c, v);
					if (fade)
					{
						return new TweenerCore<float>(() => get().a, v => { var col = get(); col.a = v; set(col); }, endValueFloat, Mathf.LerpUnclamped, (a, b) => a + b) { m_Relative = isRelative, m_From = isFrom };
					}
					return new TweenerCore<Color>(get, set, endValueColor, (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t), (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a)) { m_Relative = isRelative, m_From = isFrom };
				}
			}
			Debug.LogWarning("DOTweenAnimation " + name + ": no " + (fade ? "alpha" : "color") + " to tween");
			return new TweenerCore<float>(() => 0f, v => { }, 0f, Mathf.LerpUnclamped, (a, b) => a + b);
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>What a DOTweenAnimation animates.</summary>
	public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Fade, Color, PunchScale, ShakePosition }

	/// <summary>A tween of a value of type T through a getter and a setter.</summary>
	public class TweenerCore<T> : Tweener
	{
		readonly DOGetter<T> m_Getter;
		readonly DOSetter<T> m_Setter;
		readonly Func<T, T, float, T> m_Lerp;
		readonly Func<T, T, T> m_Add;
		readonly T m_EndSetting;
		T m_Start, m_End;
		internal bool m_Relative, m_From, m_Wave;

		internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			m_Getter = getter;
			m_Setter = setter;
			m_EndSetting = endValue;
			m_Lerp = lerp;
			m_Add = add;
		}

		internal override void Startup()
		{
			T now = m_Getter();
			T other = m_Relative && !m_Wave ? m_Add(now, m_EndSetting) : m_EndSetting;
			if (m_From && !m_Wave) { m_Start = other; m_End = now; }
			else { m_Start = now; m_End = other; }
		}

		internal override void Apply(float e) { m_Setter(m_Lerp(m_Start, m_End, e)); }
	}
}

namespace DG.Tweening.Plugins.Options
{
	/// <summary>Options of a plain tween (the game imports this namespace without naming a type from it).</summary>
	public struct NoOptions { }
}
