/*
 * Builds and tracks a hole's visual skin. Change creates the named prefab under the hole's
 * ModeObj, so it scales with the hole, then finds its rotating part, arrow and experience bar;
 * BaseHole fills that bar. Update pins the skin to the hole's x and z at a fixed height.
 */
using UnityEngine;
using UnityEngine.UI;
using EvroVio;

namespace Com.AlnoDex.Hole
{
    public class HoleSkin : MonoBehaviour
    {
        public Transform TrRotate;
        public Transform TrJiantou;
        public Image CurExpImage;

        public GameObject SkinObj = null;

        void Update()
        {
            if(SkinObj != null){
                SkinObj.transform.position = new Vector3(transform.position.x, 0.08f, transform.position.z);
            }
        }


        public void Change(BaseHole hole, string skinName)
        {
            SkinObj = hole.ModeObj.CreateLocalChild(SResources.Load<GameObject>("Prefabs/Skins/" + skinName));
            if (SkinObj != null)
            {
                TrRotate = SkinObj.transform.GetChildByName("Tr_Rotate");
                TrRotate.localEulerAngles = new Vector3(0, -90, 0);

                TrJiantou = SkinObj.transform.GetChildByName("Tr_Jiantou");
                TrJiantou.gameObject.SetActive(false);

                CurExpImage = SkinObj.GetImageByName("CurExpImage");
                CurExpImage.fillAmount = 0;

            }
        }

    }
}
