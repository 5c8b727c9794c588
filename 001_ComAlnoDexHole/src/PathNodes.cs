/*
 * Holds a looping route made of this object's direct children in hierarchy order. The first child
 * is the start node, so at least one child is required.
 */
using EvroVio;
using UnityEngine;
using System.Collections.Generic;

namespace Com.AlnoDex.Hole
{
    namespace PathTools
    {
        public class PathNodes : MonoBehaviour
        {
            public List<Transform> Nodes = new List<Transform>();
            public Transform TrStartNode = null;

            void Awake()
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    Nodes.Add(transform.GetChild(i));
                }
                TrStartNode = Nodes[0];
            }

            public Transform GetNextNode(Transform trCurNode)
            {
                int tmpIndex = Nodes.IndexOf(trCurNode);
                tmpIndex++;
                // Past the last node the route wraps to the first; with four nodes, index 3 leads
                // to 0. A node not in the list gives index -1 and so also leads to node 0.
                if (tmpIndex >= Nodes.Count)
                    tmpIndex = 0;
                return Nodes[tmpIndex];
            }
        }
    }
}
