// Stand-in for the iTween animation library (third-party), a small replacement written for this build, not its code.
using UnityEngine;

// One component per running tween, added to the animated object; its Update moves the value over the given time.
// A new tween of the same property (scale or position) first ends the one already running.
public class iTween : MonoBehaviour
{
	enum Kind { Scale, Move, Punch, ShakePosition, ShakeScale }

	Kind kind;
	Vector3 start, end;
	float time, elapsed;
	bool done;

	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
		iTween tween = Add(target, Kind.Scale, time);
		tween.end = target.transform.localScale;
		tween.start = scale;
		target.transform.localScale = scale;
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Add(target, Kind.Scale, time).end = scale;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		Add(target, Kind.Move, time).end = position;
	}

	// end holds the amount: the object swings along it and settles back where it was.
	public static void PunchPosition(GameObject target, Vector3 amount, float time)
	{
		Add(target, Kind.Punch, time).end = amount;
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Add(target, Kind.ShakePosition, time).end = amount;
	}

	public static void ShakeScale(GameObject target, Vector3 amount, float time)
	{
		Add(target, Kind.ShakeScale, time).end = amount;
	}

	static bool IsScale(Kind k) { return k == Kind.Scale || k == Kind.ShakeScale; }

	static iTween Add(GameObject target, Kind kind, float time)
	{
		foreach (iTween other in target.GetComponents<iTween>())
			if (!other.done && IsScale(other.kind) == IsScale(kind))
				other.Finish();
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.time = time;
		Transform t = target.transform;
		tween.start = kind == Kind.Move ? t.position : IsScale(kind) ? t.localScale : t.localPosition;
		return tween;
	}

	void Update()
	{
		if (done)
			return;
		elapsed += Time.deltaTime;
		if (time <= 0f || elapsed >= time)
			Finish();
		else
			Apply(elapsed / time);
	}

	void Finish()
	{
		Apply(1f);
		done = true;
		Destroy(this);
	}

	void Apply(float p)
	{
		float ease = 1f - (1f - p) * (1f - p) * (1f - p);
		float fade = 1f - p;
		Transform t = transform;
		switch (kind)
		{
			case Kind.Scale: t.localScale = Vector3.Lerp(start, end, ease); break;
			case Kind.Move: t.position = Vector3.Lerp(start, end, ease); break;
			case Kind.Punch: t.localPosition = start + end * (Mathf.Sin(p * Mathf.PI * 4f) * fade); break;
			case Kind.ShakePosition: t.localPosition = start + Shake(fade); break;
			case Kind.ShakeScale: t.localScale = start + Shake(fade); break;
		}
	}

	Vector3 Shake(float fade)
	{
		return new Vector3(Random.Range(-end.x, end.x), Random.Range(-end.y, end.y), Random.Range(-end.z, end.z)) * fade;
	}
}
