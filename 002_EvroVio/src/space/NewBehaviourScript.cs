/*
 * Loads an asset bundle from the streaming assets folder on start, logging the field before and
 * after loading; the private deley method unloads that bundle, frees unused assets and loads the
 * "Test" scene.
 */
using UnityEngine;
using System;



namespace space
{
    public class NewBehaviourScript : MonoBehaviour
    {
        AssetBundle ab;
        // Use this for initialization
        void Start()
        {
            GameObject Cube = new GameObject("test");

            Cube.transform.position = Vector3.one;

            Debug.Log("start");
            Debug.Log(ab);

            ab = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/Windows/Windows");

            Debug.Log(ab);
        }
        private void deley()
        {
            // Passing false releases only the bundle itself; assets already loaded from it remain
            // until UnloadUnusedAssets below.
            ab.Unload(false);
           
            Debug.Log(ab);
            
            Resources.UnloadUnusedAssets();
            GC.Collect();

            UnityEngine.SceneManagement.SceneManager.LoadScene("Test");
        }
        // Update is called once per frame
        void Update()
        {

        }


    }
}
