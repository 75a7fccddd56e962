/*
 * Small helpers for the loader's scene objects: make an object from a prefab in Resources, fade
 * an AudioSource's volume over time, and play an Animation clip as a Task step that ends with it.
 */
using System.Collections;
using UnityEngine;

public static class SimpleUtils
{
	// keep_name: 用资源的名字, 不带(Clone)
	public static T CreateFromResource<T>(string path, bool keep_name = false)
		where T : Component
	{
		GameObject res = Resources.Load(path) as GameObject;
		mygui2.Assert.AssertObj(res, "cant load resource:" + path);

		GameObject go = Object.Instantiate(res) as GameObject;
		if (keep_name)
		{
			go.name = res.name;
		}
		return go.GetComponent<T>();
	}

	// 在Task中运行, 结束时音量正好为to
	public static IEnumerator ChangeVolume(AudioSource source, float from, float to, float duration)
	{
		float time_start = Time.time;
		while (true)
		{
			float rate = Mathf.Clamp01((Time.time - time_start) / duration);
			source.volume = Mathf.Lerp(from, to, rate);
			if (rate >= 1)
			{
				break;
			}
			yield return null;
		}
	}

	// 在Task中运行, 动画播完时结束
	public static IEnumerator PlayAnim(this Animation anim, string name)
	{
		anim.Play(name);
		while (anim.IsPlaying(name))
		{
			yield return null;
		}
	}
}
