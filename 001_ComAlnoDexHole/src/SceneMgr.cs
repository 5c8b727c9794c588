using System.Collections.Generic;
using EvroVio;
using UnityEngine;

namespace Com.AlnoDex.Hole
{
    /// <summary>
    /// Starts a match: the player and one AI hole per row of the ai table, the camera rig on the player
    /// and the joystick. Starting again replaces the previous match.
    /// </summary>
    public class SceneMgr : UnitySingleton<SceneMgr>
    {
        public static bool IsCanMove = false;

        public FollowCamera FollowCamera;

        public void StartGame()
        {
            IsCanMove = false;
            if (FollowCamera == null)
                FollowCamera = FindObjectOfType<FollowCamera>();
            // The rig hangs under the old player, so it is taken off before the old holes go.
            FollowCamera.transform.SetParent(null);
            foreach (BaseHole hole in PlayerPool.GetPlayers())
                Destroy(hole.gameObject);
            PlayerPool.Clear();

            List<string[]> ais = new List<string[]>(ConfigMgr.AiConfig.Values);
            CommonData.MatchData = new HoleMatchData();
            for (int i = 0; i <= ais.Count; i++)
            {
                string[] skin = ConfigMgr.SkinConfig[i == 0 ? "1" : ais[i - 1][1]];
                CommonData.MatchData.List.Add(new HoleInfoVo
                {
                    HoleName = ConfigMgr.Names[i % ConfigMgr.Names.Length].Trim(),
                    SkinName = skin[1],
                    SkinColor = skin[2].Trim()
                });
            }

            for (int i = 0; i < CommonData.MatchData.List.Count; i++)
            {
                HoleInfoVo info = CommonData.MatchData.List[i];
                GameObject obj = Instantiate(SResources.Load<GameObject>("Prefabs/Holes/" + info.HoleType));
                BaseHole hole = i == 0 ? obj.AddComponent<Player>() : obj.AddComponent<BaseHole>();
                if (i > 0)
                    obj.transform.position = new Vector3(float.Parse(ais[i - 1][2]), 0, float.Parse(ais[i - 1][3]));
                hole.ModeObj = obj.transform.GetChildByName("Mode").gameObject;
                hole.SetLayer(LayerMgr.Player + i);
                // What stands on the hole's layer falls through the ground, which is on the Default layer 0.
                Physics.IgnoreLayerCollision(LayerMgr.Player + i, 0);
                hole.AddSkin(info.SkinName, info.SkinColor);
                hole.SetPlayerName(info.HoleName);
                PlayerPool.Add(hole);
            }

            FollowCamera.DefaultSetting();
            FollowCamera.PlaySetting();
            FollowCamera.Set(PlayerPool.GetPlayers()[0].transform);
            if (GetComponent<Joystick>() == null)
                gameObject.AddComponent<Joystick>();
            IsCanMove = true;
            CommonData.GameStart = true;
        }
    }
}
