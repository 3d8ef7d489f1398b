// Stand-in for the iTween tween library: ValueTo tweens a number over frames of game time and calls the target's "onupdate" method with each value.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInQuart,
		easeOutQuart,
		easeInOutQuart,
		spring,
	}

	public enum LoopType
	{
		none,
		pingPong,
	}

	float from, to, time = 1f, delay, elapsed;
	EaseType ease;
	LoopType loop;
	bool back;
	string onUpdate;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	// "from" and "to" may be int, float or double; the tween runs as float, as the onupdate methods take it.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.from = Convert.ToSingle(args["from"]);
		tween.to = Convert.ToSingle(args["to"]);
		if (args.Contains("time")) tween.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) tween.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype")) tween.ease = (EaseType)args["easetype"];
		if (args.Contains("looptype")) tween.loop = (LoopType)args["looptype"];
		tween.onUpdate = args["onupdate"] as string;
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.enabled = false;
			Destroy(tween);
		}
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		float p = time > 0f ? Math.Min(1f, (elapsed - delay) / time) : 1f;
		// frame steps that add up to the time end it, despite float rounding
		if (p > 0.9999f) p = 1f;
		Send(onUpdate, from + (to - from) * Ease(back ? 1f - p : p));
		if (p < 1f) return;
		if (loop == LoopType.none) {
			enabled = false;
			Destroy(this);
			return;
		}
		elapsed -= time;
		if (loop == LoopType.pingPong) back = !back;
	}

	float Ease(float p)
	{
		switch (ease) {
		case EaseType.easeInQuart:
			return p * p * p * p;
		case EaseType.easeOutQuart:
			return 1f - (float)Math.Pow(1f - p, 4);
		case EaseType.easeInOutQuart:
			return p < 0.5f ? 8f * p * p * p * p : 1f - 8f * (float)Math.Pow(1f - p, 4);
		case EaseType.spring:
			// overshoots the end and settles on it
			return 1f - (float)(Math.Cos(p * Math.PI * 2.5) * Math.Pow(1f - p, 2));
		}
		return p;
	}

	// Like SendMessage with one argument: every script on the object that has the method gets the call.
	void Send(string method, float value)
	{
		foreach (MonoBehaviour script in GetComponents<MonoBehaviour>()) {
			MethodInfo m = FindMethod(script.GetType(), method, typeof(float));
			if (m != null) {
				m.Invoke(script, new object[] { value });
			}
		}
	}
}
