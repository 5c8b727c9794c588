/*
 * Starts and stops a car's MoveController from trigger contacts: entering any collider resumes it,
 * and it stops when the last tracked collider leaves. Separately, it stops the car every three
 * seconds from the first frame on, so the car moves again only after a new entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Com.AlnoDex.Hole
{
    namespace PathTools
    {
        public class CarTrigger : MonoBehaviour
        {
            public MoveController Controller;
            public bool IsTrigger = false;
            public List<Transform> TrColliders = new List<Transform>();

            void Awake()
            {
                InvokeRepeating("TryMove", 0, 3);
            }

            void TryMove()
            {
                Controller.Stop();
            }

            protected void OnTriggerEnter(Collider col)
            {
                Controller.Move();
            }
            protected void OnTriggerStay(Collider col)
            {
                // Colliders are tracked from Stay, not Enter, and duplicates are not added.
                if (!TrColliders.Contains(col.transform))
                {
                    TrColliders.Add(col.transform);
                }
            }

            protected void OnTriggerExit(Collider col)
            {
                if (TrColliders.Contains(col.transform))
                {
                    TrColliders.Remove(col.transform);
                }
                // This also runs for a collider that left before any Stay call recorded it.
                if (TrColliders.Count <= 0)
                    Controller.Stop();
            }
        }
    }
}
