// Stand-in for the iTween animation library: a small working replacement written from the game's calls.
// A tween is a component on the object it changes, so it runs while that object is active and ends
// with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only these two ease types exist in this stub, while iTween's own EaseType has many more.
	/// </summary>
	public enum EaseType { linear, easeInExpo }

	static readonly List<iTween> running = new List<iTween>();

	string kind, tweenName;
	Hashtable args;
	Vector3 from, to;
	float duration, elapsed;
	bool ignoreTimeScale, loop, easeInExpo, ended;

	/// <summary>Keys are case-blind.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }

	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, "moveby", args); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }

	public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }

	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, "shake", args); }

	public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, "punch", Hash("amount", amount, "time", time)); }

	/// <summary>Ends the object's tweens where they are, without completing them.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in running.Where(t => t.gameObject == target).ToList())
			tween.End();
	}

	public static void StopByName(string name)
	{
		foreach (iTween tween in running.Where(t => t.tweenName == name).ToList())
			tween.End();
	}

	static void Launch(GameObject target, string kind, Hashtable args)
	{
		if (!target)
			return;
		string group = kind == "moveby" ? "move" : kind;
		running.RemoveAll(t => !t);
		foreach (iTween old in running.Where(t => t.gameObject == target && (t.kind == "moveby" ? "move" : t.kind) == group).ToList())
			old.End();
		// The tween starts on the call itself: this stub never reads a delay key, whereas iTween
		// waits out the given delay before it moves anything.
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.tweenName = args["name"] as string;
		tween.duration = Number(args, "time", 1f);
		tween.ignoreTimeScale = args["ignoretimescale"] is bool ignore && ignore;
		tween.loop = args["looptype"] as string == "loop";
		// With no easetype, or any other one, motion here is linear, while iTween's own default
		// ease is easeOutExpo.
		tween.easeInExpo = args["easetype"] is EaseType ease && ease == EaseType.easeInExpo;
		Transform transform = target.transform;
		tween.from = kind == "scale" || kind == "punch" ? transform.localScale : transform.position;
		if (kind == "moveby")
			tween.to = tween.from + Axes(args, new Vector3());
		else if (kind == "scale" && args["scale"] is Vector3 scale)
			tween.to = scale;
		else
			tween.to = Axes(args, kind == "shake" || kind == "punch" ? (args["amount"] is Vector3 amount ? amount : new Vector3()) : tween.from);
		running.Add(tween);
	}

	static Vector3 Axes(Hashtable args, Vector3 v)
	{
		return new Vector3(Number(args, "x", v.x), Number(args, "y", v.y), Number(args, "z", v.z));
	}

	static float Number(Hashtable args, string key, float otherwise)
	{
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;
	}

	void Update()
	{
		if (ended)
			return;
		elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
		float eased = easeInExpo ? (t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1))) : t;
		Vector3 value = from + (to - from) * eased;
		if (kind == "shake")
			transform.position = t < 1 ? from + new Vector3(UnityEngine.Random.Range(-1f, 1f) * to.x, UnityEngine.Random.Range(-1f, 1f) * to.y, UnityEngine.Random.Range(-1f, 1f) * to.z) * (1 - t) : from;
		else if (kind == "punch")
			transform.localScale = from + to * (float)(Math.Sin(t * Math.PI * 4) * (1 - t));
		else if (kind == "scale")
			transform.localScale = value;
		else
			transform.position = value;
		if (t < 1)
			return;
		if (loop)
		{
			elapsed = 0;
			return;
		}
		End();
		if (args["oncomplete"] is string method)
		{
			GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
			if (args.ContainsKey("oncompleteparams"))
				target.SendMessage(method, args["oncompleteparams"]);
			else
				target.SendMessage(method);
		}
	}

	/// <summary>Shake and punch put the object back where they found it.</summary>
	void End()
	{
		ended = true;
		running.Remove(this);
		if (kind == "shake")
			transform.position = from;
		else if (kind == "punch")
			transform.localScale = from;
		Destroy(this);
	}
}
