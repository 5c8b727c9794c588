using System;
using UnityEngine;

namespace EvroVio
{
    public class JoystickData
    {
        public float angle360;
        public float radians;
        public float power;
    }

    /// <summary>
    /// Turns a touch drag into a direction and a power from 0 to 1, each frame the touch is held.
    /// </summary>
    public class Joystick : MonoBehaviour
    {
        public static Action<JoystickData> OnTouchMove;

        /// <summary>
        /// The drag, in pixels, that gives full power.
        /// </summary>
        public float Radius = 150;

        private Vector2 _origin;

        void Update()
        {
            if (Input.touchCount == 0)
                return;
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
                _origin = touch.position;
            Vector2 drag = touch.position - _origin;
            if (touch.phase == TouchPhase.Ended || drag.magnitude == 0 || OnTouchMove == null)
                return;
            float radians = Mathf.Atan2(drag.y, drag.x);
            OnTouchMove(new JoystickData
            {
                radians = radians,
                angle360 = (radians * Mathf.Rad2Deg + 360) % 360,
                power = Mathf.Clamp01(drag.magnitude / Radius)
            });
        }
    }
}
