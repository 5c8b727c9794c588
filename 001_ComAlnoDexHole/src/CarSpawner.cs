/*
 * Spawns cars onto a path. Awake loads one prefab per code in CarStrs and schedules Spawner every
 * six seconds from the start. Each spawn picks a random prefab, adds a MoveController and a
 * BaseBuilding to it and keeps it in Cars, which caps live cars at ten.
 */
using EvroVio;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Com.AlnoDex.Hole {
    namespace PathTools
    {
        public class CarSpawner : MonoBehaviour
        {
            public PathNodes Path;
            public List<GameObject> Prefabs = new List<GameObject>();
            public string[] CarStrs = new string[] { "3004", "3005", "3006", "3007", "4011", "4012" };
            public float JianTime = 3.0f;
            public int MaxCount = 10;
            public List<GameObject> Cars = new List<GameObject>();
            // Use this for initialization
            void Awake()
            {
                // These override any values set in the inspector.
                JianTime = 6.0f; 
                MaxCount = 10;

                //加载汽车预制体
                foreach (string kv in CarStrs)
                {
                    GameObject tmpObj = SResources.Load<GameObject>("Prefabs/Cars/" + kv);
                    Prefabs.Add(tmpObj);
                }
                InvokeRepeating("Spawner", 0, JianTime);

            }

            void Spawner()
            {
                // Swallowed cars are only disabled, so they leave the list here and free their place.
                Cars.RemoveAll(tmpCar => !tmpCar.activeSelf);
                if (Cars.Count >= MaxCount)
                    return;
                GameObject car = Prefabs[UnityEngine.Random.Range(0, Prefabs.Count)];
                GameObject tmpCarObj = gameObject.CreateLocalChild(car);
                MoveController carController = tmpCarObj.AddComponent<MoveController>();

                // BaseBuilding's Awake runs here and adds the kinematic rigidbody that
                // MoveController.Start then picks up.
                tmpCarObj.AddComponent<BaseBuilding>();
                // Path is assigned after AddComponent but still in time, since MoveController
                // reads it in Start, which runs after this call returns.
                carController.Path = Path;

                Cars.Add(tmpCarObj);
            }

            void OnDestroy()
            {
                CancelInvoke();
            }
        }
    }
}
