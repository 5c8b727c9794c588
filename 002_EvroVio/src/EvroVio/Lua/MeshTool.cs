using System.Collections.Generic;
using UnityEngine;

namespace EvroVio.Lua
{
    public static class MeshTool
    {
        /// <summary>
        /// Each part stays its own sub-mesh, so the target's materials line up with the parts; no
        /// matrices are applied, as the bones place the skinned parts.
        /// </summary>
        public static void CombineSkinnedMesh(SkinnedMeshRenderer target, SkinnedMeshRenderer[] parts, Transform rootBone)
        {
            var combine = new List<CombineInstance>();
            var bones = new List<Transform>();
            var materials = new List<Material>();
            foreach (SkinnedMeshRenderer part in parts)
            {
                combine.Add(new CombineInstance { mesh = part.sharedMesh });
                bones.AddRange(part.bones);
                materials.AddRange(part.sharedMaterials);
            }
            Mesh mesh = new Mesh();
            mesh.CombineMeshes(combine.ToArray(), false, false);
            target.sharedMesh = mesh;
            target.bones = bones.ToArray();
            target.sharedMaterials = materials.ToArray();
            target.rootBone = rootBone;
        }
    }
}
