/*
 * Turns a scene object into something a hole can swallow. On wake it measures its box collider,
 * looks up its score and sets up a kinematic rigidbody. A hole's trigger later assigns Hole and
 * lets the object fall. Once it drops more than its own height below zero it disables itself, and
 * disabling credits that hole through AddScore.
 */
using UnityEngine;
using System;
using EvroVio;

namespace Com.AlnoDex.Hole
{
    public class BaseBuilding : MonoBehaviour
    {
        public string Key;
        public float Mass;
        public int Score = 1;
        public Vector3 StartPosition;
        public Vector3 StartEulerAngles;
        //碰撞刚体
        public Rigidbody Rigbody;
        public BaseHole Hole = null;
        public bool IsEated = false;
        public Action<BaseBuilding> EatedAction = null;
        public float EatedSize = 0.0f;
        public float High = 0.0f;
        void Awake()
        {
            gameObject.tag = "Building";
            BoxCollider tmpCollider = gameObject.GetComponent<BoxCollider>();
            High = tmpCollider.size.y;
            // EatedSize is the smaller horizontal side of the box collider, e.g. a 3 x 5 footprint
            // gives 3; a hole swallows the object only when its radius is at least this. A
            // BoxCollider must be on the same object.
            EatedSize = tmpCollider.size.x < tmpCollider.size.z ? tmpCollider.size.x : tmpCollider.size.z;

            SetLayer(LayerMgr.Building);
            // The first four characters of the object name are the config key; a name shorter than
            // four characters throws here.
            Key = gameObject.name.Substring(0, 4);

            if (ConfigMgr.ScoreConfig.ContainsKey(Key))
            {
                string[] tmpKV = ConfigMgr.ScoreConfig[Key];
                // Column 3 of the score row counts the key as column 0; without a row the score
                // stays 1.
                Score = int.Parse(tmpKV[3]);
            }

            Mass = EatedSize;

            Rigbody = gameObject.GetComponent<Rigidbody>();
            if (Rigbody == null)
                Rigbody = gameObject.AddComponent<Rigidbody>();

            //开始kinematic必须为true，否则气球会飘起来
            Rigbody.isKinematic = true;
            Rigbody.mass = EatedSize;

            StartPosition = transform.localPosition;
            StartEulerAngles = transform.localEulerAngles;
        }

        void Update()
        {
            // Falling below the ground is what ends the object: one with High 2 is turned off once
            // its world y goes below -2.
            if (transform.position.y < -1 * High)
            {
                gameObject.SetActive(false);
            }
        }
        void OnDisable()
        {
            // This runs on every disable, so whichever hole last touched the object receives its
            // Score, whatever disabled it.
            if (Hole != null)
                Hole.AddScore(this);
        }
        public void SetLayer(int layer)
        {
            Transform[] tmpTrs = transform.GetComponentsInChildren<Transform>();
            foreach (Transform tmpTr in tmpTrs)
            {
                tmpTr.gameObject.layer = layer;
            }
        }
    }
}
