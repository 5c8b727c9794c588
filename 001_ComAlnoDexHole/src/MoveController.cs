/*
 * Moves an object along a PathNodes loop. Start gets or adds a Rigidbody and aims at the node
 * after the start node. Update walks toward the target at Speed units per second and moves on to
 * the next node within 0.5 units. Stop and Move only toggle a flag that freezes or resumes this
 * walking, and Path must be set before Start runs.
 */
using UnityEngine;
using EvroVio;

namespace Com.AlnoDex.Hole
{
    namespace PathTools
    {
        public class MoveController : MonoBehaviour
        {
            public PathNodes Path;
            public Rigidbody Rigidbody;

            public float Speed = 10;
            public Transform TrTarget = null;
            private bool isStop = false;

            protected virtual void Start()
            {
                Rigidbody = gameObject.GetComponent<Rigidbody>();
                if (Rigidbody == null)
                    Rigidbody = gameObject.AddComponent<Rigidbody>();
                TrTarget = Path.GetNextNode(Path.TrStartNode);
            }

            void Update()
            {
                if (isStop)
                    return;
                float tmpDistanced = Vector3.Distance(TrTarget.position, transform.position);
                // The frame that switches target does not move, so the object pauses one frame at
                // each node.
                if (tmpDistanced < 0.5f)
                {
                    TrTarget = Path.GetNextNode(TrTarget);
                }
                else
                {
                    transform.LookAt(TrTarget);
                    transform.Translate(Vector3.forward * Time.deltaTime * Speed, Space.Self);
                }
            }

            public virtual void Stop()
            {
                isStop = true;
            }

            public virtual void Move()
            {
                isStop = false;
            }

            //寻找就近目标
            private Transform GetNearNode()
            {
                Transform nearNode = null;
                float minDis = 10000;
                // A linear scan for the closest node; if every node is 10000 or more away, the
                // result is null.
                foreach (Transform item in Path.Nodes)
                {
                    float tmpDistanced = Vector3.Distance(transform.position, item.position);
                    if (tmpDistanced < minDis)
                    {
                        minDis = tmpDistanced;
                        nearNode = item;
                    }
                }
                Log.Debug("nearNode: " + nearNode);
                return nearNode;
            }
        }
    }
}
