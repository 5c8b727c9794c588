/*
 * Spawns pedestrians on a path from nine prefabs, Npc_0 to Npc_8, using a chain of coroutines
 * started in Awake. Each link waits, creates a random NPC with an NPCController and a
 * BaseBuilding, and records it in Npcs before starting the next link.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using EvroVio;
using UnityEngine;

namespace Com.AlnoDex.Hole
{
    namespace PathTools
    {
        public class NpcSpawner : MonoBehaviour
        {
            public PathNodes Path;
            public List<GameObject> Prefabs = new List<GameObject>();
            public float JianTime = 0.5f;
            public int MaxCount = 10;
            public List<GameObject> Npcs = new List<GameObject>();
            // Use this for initialization
            void Awake()
            {
                // Overrides the inspector value and the field default of 10.
                MaxCount = 30;

                for (int i = 0; i < 9; i++)
                {
                    GameObject tmpObj = SResources.Load<GameObject>("Prefabs/Npcs/Npc_" + i);
                    Prefabs.Add(tmpObj);
                }
                StartCoroutine(Spawner());
            }

            IEnumerator Spawner()
            {
                // The integer Range excludes the upper bound, so the wait is 3 to 7 whole seconds.
                JianTime = UnityEngine.Random.Range(3, 8);
                yield return new WaitForSeconds(JianTime);
                GameObject obj = Prefabs[UnityEngine.Random.Range(0, Prefabs.Count)];
                GameObject tmpObj = gameObject.CreateLocalChild(obj);
                NPCController npcController = tmpObj.AddComponent<NPCController>();
                // Range(0, 2) returns 0 or 1, so walkers and runners are equally likely.
                npcController.State = UnityEngine.Random.Range(0, 2) <= 0 ? NPCController.ActionState.walk : NPCController.ActionState.run;

                tmpObj.AddComponent<BaseBuilding>();
                // Path is set after AddComponent but before the controller's Start reads it.
                npcController.Path = Path;
                Npcs.Add(tmpObj);
                // Each coroutine starts the next one. At 30 NPCs the chain waits until swallowed ones,
                // which are only disabled, have left the list.
                while (Npcs.Count >= MaxCount)
                {
                    yield return null;
                    Npcs.RemoveAll(npc => !npc.activeSelf);
                }
                StartCoroutine(Spawner());
            }
        }
    }
}
