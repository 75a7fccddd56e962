/*
 * A Graphic that draws nothing and has a preferred size of 0, yet still takes raycasts with a
 * settable raycast type, so it works as an invisible click area.
 */
namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Empty Image", 10)]
    public class EmptyImage : Graphic
    {
        private RaycastType _raycast_type;

        public override RaycastType raycastType
        {
            get
            {
                return _raycast_type;
            }

            set
            {
                _raycast_type = value;
            }
        }

        public override void Rebuild(CanvasUpdate update)
        {
        }

        public override float GetBestSize(int axis)
        {
            return 0;
        }
    }
}
