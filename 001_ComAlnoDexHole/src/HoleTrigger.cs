/*
 * Detects objects inside a hole's trigger volume and decides whether they fall in, or are released
 * when they leave.
 */
using UnityEngine;
using EvroVio;
using System;

namespace Com.AlnoDex.Hole
{
    public class HoleTrigger : MonoBehaviour
    {
        public BaseHole Hole;

        private Action<BaseBuilding> _onTriggerExitCallBack;
        private BaseBuilding _script;
        private void OnTriggerEnter(Collider c)
        {

        }
        private void OnTriggerStay(Collider c)
        {
            // While the hole is dead, anything still on its layer is put back on the Building
            // layer.
            if (Hole.IsDead)
            {
                if (c.gameObject.layer == Hole.gameObject.layer)
                {
                    c.gameObject.layer = LayerMgr.Building;
                }
            }
            else
            {
                _script = c.gameObject.GetComponent<BaseBuilding>();
                if (_script != null)
                {
                    // Any building touched gets this hole as the one its OnDisable will credit, is
                    // pushed down each physics step and leaves kinematic mode, even when it is too
                    // big to fall in.
                    _script.Hole = Hole;
                    _script.Rigbody.AddForce(Vector3.down * 100 * _script.Rigbody.mass);
                    _script.Rigbody.isKinematic = false;

                    // Swallowing needs a radius at least the building's EatedSize: a level 2 hole
                    // with radius 4 takes a 3-wide building but not a 6-wide one. Swallowed
                    // objects stop moving and join the hole's layer.
                    if (Hole.HoleRadius >= _script.EatedSize)
                    {
                        PathTools.MoveController tmpController = c.gameObject.GetComponent<PathTools.MoveController>();
                        if (tmpController != null)
                            tmpController.Stop();
                        c.gameObject.layer = Hole.gameObject.layer;
                    }
                }
            }
        }


        void OnTriggerExit(Collider c)
        {
            PathTools.MoveController tmpController = c.gameObject.GetComponent<PathTools.MoveController>();

            // Only objects on this hole's stored Layer are released, and none that is already
            // below -0.5, since it is then falling in.
            if (c.gameObject.layer != Hole.Layer)
                return;
            if (c.transform.position.y < -0.5f)
            {
                return;
            }
            c.gameObject.layer = LayerMgr.Building;
            if (tmpController != null)
            {
                tmpController.Rigidbody.isKinematic = true;
                tmpController.Move();
            }
        }
    }
}
