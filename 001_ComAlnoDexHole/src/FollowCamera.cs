/*
 * Positions the camera rig: Set parents the rig object to a target, while one of three presets
 * tilts and zooms its child camera. DefaultSetting and PlaySetting give fixed views, and
 * ChangeScale widens the view as a level grows and also raises the global shadow distance. On
 * Android and iPhone, Awake replaces the transparency shader of the camera's SCameraTransparent
 * with a mobile one.
 */
using EvroVio;
using UnityEngine;
using DG.Tweening;
using System;

namespace Com.AlnoDex.Hole
{
    public class FollowCamera : MonoBehaviour
    {
        public static Transform TrTarget = null;
        public Camera SceneCamera;

        void Awake()
        {
            SceneCamera = gameObject.GetComponentInChildren<Camera>();
            SCameraTransparent tmpTransparent = SceneCamera.GetComponent<SCameraTransparent>();
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                tmpTransparent.TranShader = SResources.Load<Shader>("Shaders/Mobile-Diffuse-Alpha");
            }
        }

        public void DefaultSetting()
        {
            transform.localEulerAngles = Vector3.zero;
            transform.position = new Vector3(55, 0, 39);
            transform.localScale = Vector3.one;
            QualitySettings.shadowDistance = 100;
            SceneCamera.transform.localPosition = new Vector3(0, 25, -25);
            SceneCamera.fieldOfView = 60;
            SceneCamera.transform.localEulerAngles = new Vector3(45, 0, 0);
        }
        public void PlaySetting()
        {
            transform.localScale = Vector3.one * 0.75f;
            transform.localEulerAngles = new Vector3(-10, 0, 0);
            SceneCamera.fieldOfView = 30;
            SceneCamera.transform.localPosition = new Vector3(0, 45.9f, -32.7f);
            SceneCamera.transform.localEulerAngles = new Vector3(55, 0, 0);
            QualitySettings.shadowDistance = 60;
        }

        public void ChangeScale(int level)
        {
            Log.Info(" --- ChangeDistance --: " + level);
            // Level 1 gives scale 0.77, rig tilt -10, field of view 31.5 and shadow distance 68;
            // level 20 gives about 3.08, -14.75, 60 and 220. The scale tweens over 0.3 seconds
            // while the others change at once.
            transform.DOScale(Vector3.one * ((float)Math.Sqrt(level) / 1.5f + 0.1f), 0.3f).SetEase(Ease.OutExpo);
            transform.localEulerAngles = new Vector3(-10 - 5 * (level - 1) / 20f, 0, 0);
            SceneCamera.fieldOfView = 30 + 30 * level * 1.0f / 20f;
            QualitySettings.shadowDistance = 8 * level + 60;
        }

        public void Set(Transform tr)
        {
            // Only the local position is reset; rotation and scale keep what the last preset set.
            transform.SetParent(tr);
            transform.localPosition = Vector3.zero;
        }
    }
}
