using UnityEngine;

namespace EvroVio
{
    /// <summary>
    /// Holds the shader the camera draws see-through objects with; FollowCamera sets the mobile one.
    /// </summary>
    public class SCameraTransparent : MonoBehaviour
    {
        public Shader TranShader;
    }
}
