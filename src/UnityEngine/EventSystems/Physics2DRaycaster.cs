/*
 * Finds the 2D colliders under a pointer by casting the event camera's screen ray through
 * Physics2D, and appends one RaycastResult per hit to the caller's list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
	[AddComponentMenu("Event/Physics 2D Raycaster")]
	[RequireComponent(typeof(Camera))]
	public class Physics2DRaycaster : PhysicsRaycaster
	{
        protected Physics2DRaycaster()
		{	
		}

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			if (eventCamera == null)
				return;

			var ray = eventCamera.ScreenPointToRay(eventData.position);
			// The cast length is the gap between the clip planes; for example, a near plane of 0.3
			// and a far plane of 1000 give 999.7.
			float dist = eventCamera.farClipPlane - eventCamera.nearClipPlane;

			var hits = Physics2D.GetRayIntersectionAll(ray, dist, finalEventMask);
			
			if (hits.Length > 0)
			{
				// The pointer's world position and normal come from the first hit only.
				eventData.worldPosition = hits[0].point;
				eventData.worldNormal = hits[0].normal;

				for (int i = 0, imax = hits.Length; i < imax; ++i)
				{
                    // Distance is measured from the camera to the hit object's transform, not to
                    // the hit point. Index is the list count before the add, so results appended
                    // earlier keep lower indexes.
                    RaycastResult result = new RaycastResult
					{
						gameObject = hits[i].collider.gameObject,
						module = this,
						distance = Vector3.Distance(eventCamera.transform.position, hits[i].transform.position),
						index = resultAppendList.Count,
					};
					resultAppendList.Add(result);
				}
			}
		}
	}
}
