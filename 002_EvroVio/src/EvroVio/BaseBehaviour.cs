/*
 * Gives MonoBehaviour's usual messages as empty protected virtual methods. Subclasses such as
 * LuaScriptBehaviour and UiPanel override them and can call base, as UiPanel.Awake does.
 */
using UnityEngine;

namespace EvroVio
{
    public class BaseBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void FixedUpdate()
        {
        }

        protected virtual void LateUpdate()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
