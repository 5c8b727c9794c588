/*
 * Turns the attached particle system's start color red when the component starts.
 */
using UnityEngine;


namespace space
{
    public class TestPS : MonoBehaviour
    {
       
        void Start()
        {
            ParticleSystem.MinMaxGradient mmg;
            mmg = new ParticleSystem.MinMaxGradient();
            mmg.color = Color.red;
            // The main module writes its property changes straight to the particle system, so no
            // reassignment is needed.
            ParticleSystem.MainModule mainModule = GetComponent<ParticleSystem>().main;
            mainModule.startColor = Color.red;
        }

        // Update is called once per frame
        void Update()
        {

        }


    }
}
