/*
 * A fixed-capacity vertex array that effects append to and a CanvasRenderer reads. Count marks the
 * used prefix, and Clear only resets it.
 */
using System;
using UnityEngine;

namespace UnityEngine.UI
{
	public class VertexBuff
	{
		private UIVertex[]	_arr;
		private int			_count;
		
		public VertexBuff(int max_count)
		{
			_arr = new UIVertex[max_count];
			_count = 0;
		}
		
		public UIVertex[]	Buff { get { return _arr; } }
		public int			Count { get { return _count; } }
		public int 			MaxCount { get { return _arr.Length; } }
		
		public void Clear()
		{
			_count = 0;
		}
		
		public void Add(ref UIVertex v)
		{
			_arr[_count++] = v;
		}
		
		public void Add(UIVertex[] arr, bool skip_empty_planes)
		{
			if (skip_empty_planes)
			{
				// Copies only quads whose first vertex has alpha above 0, which drops the quads
				// RT_Builder hid.
				for (int i = 0; i < arr.Length; i += 4)
				{
					if (arr[i].color.a > 0)
					{
						_arr[_count++] = arr[i];
						_arr[_count++] = arr[i+1];
						_arr[_count++] = arr[i+2];
						_arr[_count++] = arr[i+3];
					}
				}
			}
			else
			{
				Array.Copy(arr, 0, _arr, _count, arr.Length);
				_count += arr.Length;
			}
		}
		
		public void ClearPlane(int i)
		{
			// Collapses quad i to a point by moving vertices 1–3 onto vertex 0, so it covers no
			// area.
			int i4 = i * 4;
			Vector3	p = _arr[i4].position;
			_arr[i4+1].position = p;
			_arr[i4+2].position = p;
			_arr[i4+3].position = p;
		}
		
		public void SetVertices(CanvasRenderer cr)
		{
			cr.SetVertices(_arr, _count);
		}
	}
}
