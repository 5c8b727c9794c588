/*
 * Drives one hole: its level, radius, score and experience, its kills and deaths, and keeping it
 * inside the arena. Awake finds the child objects and adds a HoleTrigger that reports back to this
 * hole. AddSkin must supply HoleSkin, and ModeObj must be set before Start, since SetHole scales
 * ModeObj and scoring, death and revival all use the skin. Buildings credit the hole through
 * AddScore, which can call UpLevel and SetHole to grow the radius from the level config. Each
 * frame Update compares this hole with every live hole in PlayerPool, and the larger one kills the
 * smaller when it covers it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using EvroVio;
using DG.Tweening;
using System.Globalization;

namespace Com.AlnoDex.Hole
{
    public class BaseHole : MonoBehaviour
    {
        public HoleSkin HoleSkin;

        public string UserName;
        public Color SkinColor;
        public string ColorStr;
        public int Score = 0;

        public int HoleLevel;
        public int Layer = 0;
        public float MoveSpeed = CommonData.MinMoveSpeed;

        private Transform TrHuangguan;
        public int KillCount = 0;
        /// <summary>
        /// KillFlag counts kills since the last death and IsKilled resets it, while KillCount keeps
        /// counting.
        /// </summary>
        public int KillFlag = 0;
        public GameObject ModeObj;

        /// <summary>
        /// Set to HoleLevel * 2 by Awake and SetHole; MoveLimit and the kill test use half of it as
        /// the hole's reach.
        /// </summary>
        public float HoleRadius = 1;

        public int UpLevelExp;
        public int CurLevelExp;
        public HoleTrigger HoleTrigger;
        private Transform _trTongzi = null;

        public GameObject HuangguanObj;
        public GameObject BlackHole;
        public Text PlayerNameLab;

        public Vector3 ScreenPoint;
        public BaseHole AttackPlayer;
        //被本玩家击杀的玩家
        public BaseHole DeadPlayer;

        public Action UpLevelAction;
        public Action<int> AddScoreAction;
        public Action KillAction;
        public Action IsKilledAction;
        private float _tmpDistance;
        public bool IsDead = false;

        public int Number = 0;

        protected virtual void Awake()
        {
            HoleLevel = 1;
            HoleRadius = 1 * 2;
            IsDead = false;

            _trTongzi = gameObject.transform.GetChildByName("Tongzi");
            HuangguanObj = gameObject.transform.GetChildByName("Huangguan").gameObject;
            BlackHole = gameObject.transform.GetChildByName("BlackHole").gameObject;
            PlayerNameLab = gameObject.transform.GetTextByName("PlayerName");
            TrHuangguan = gameObject.transform.GetChildByName("Huangguan");
            HoleTrigger = gameObject.transform.GetChildByName("ColliderTrigger").gameObject.AddComponent<HoleTrigger>();
            HoleTrigger.Hole = this;

        }
        // Use this for initialization
        protected virtual void Start()
        {
            SetHole(HoleLevel);
        }
        private int _addScore = 0;

        // Update is called once per frame
        protected virtual void Update()
        {
            if (IsDead == false)
            {
                ScreenPoint = SceneMgr.Instance.FollowCamera.SceneCamera.WorldToScreenPoint(transform.position);
                foreach (BaseHole player in PlayerPool.GetPlayers())
                {
                    if (player == this || player.IsDead)
                    {
                        continue;
                    }
                    // The distance is measured on the horizontal plane only, because the other
                    // hole's y is replaced by this one's.
                    _tmpDistance = Vector3.Distance(new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z), transform.position);
                    // The other hole dies when its centre lies within half the radius difference
                    // and this hole is larger, e.g. radii 6 and 2 allow a gap under 2. Equal radii
                    // never kill, and dead holes are skipped above, so a victim is taken once
                    // until it revives.
                    if (_tmpDistance < Math.Abs(player.HoleRadius - HoleRadius) / 2)
                    {
                        if (HoleRadius > player.HoleRadius)
                        {
                            Kill(player);
                            player.IsKilled(this);
                        }
                    }
                }
            }
            MoveLimit();
        }
        /// <summary>
        /// 移动限制
        /// </summary>
        private void MoveLimit()
        {
            // Clamps x and z to BoundaryDistance - HoleRadius/2 less 0.05 from the centre, keeping
            // the sign; with radius 4 an x of 123 becomes 122.45, and y is forced to 0.
            if (Math.Abs(transform.position.x) >= CommonData.BoundaryDistance - HoleRadius / 2)
            {
                float tmpX = (CommonData.BoundaryDistance - HoleRadius / 2 - 0.05f) * transform.position.x / Math.Abs(transform.position.x);
                transform.position = new Vector3(tmpX, 0, transform.position.z);
            }
            if (Math.Abs(transform.position.z) >= CommonData.BoundaryDistance - HoleRadius / 2)
            {
                float tmpZ = (CommonData.BoundaryDistance - HoleRadius / 2 - 0.05f) * transform.position.z / Math.Abs(transform.position.z);
                transform.position = new Vector3(transform.position.x, 0, tmpZ);
            }
        }


        /// <summary>
        /// 击杀玩家
        /// </summary>  
        public virtual void Kill(BaseHole player)
        {
            KillFlag++;
            KillCount++;
            DeadPlayer = player;
        }
        /// <summary>
        /// 被击杀的玩家
        /// </summary>
        public virtual void IsKilled(BaseHole player)
        {
            KillFlag = 0;
            AttackPlayer = player;
            IsDead = true;
            BlackHole.SetActive(false);

            HoleSkin.SkinObj.SetActive(false);
            PlayerNameLab.gameObject.SetActive(false);
            // The killer earns 5 per level of the victim plus 5, e.g. 20 for a level 3 hole. This
            // goes straight into Score without AddScore, so no level-up check or bar update runs.
            _addScore = HoleLevel * 5 + 5;
            player.Score += _addScore;

            // Invoke calls by method name, so renaming Resurrection stops revival; the hole stays
            // dead for ResurrectionTime seconds.
            Invoke("Resurrection", CommonData.ResurrectionTime);
        }

        public virtual void Resurrection()
        {
            IsDead = false;
            BlackHole.SetActive(true);
            HoleSkin.SkinObj.SetActive(true);
            PlayerNameLab.gameObject.SetActive(true);
        }

        public void SetLayer(int layer)
        {
            // HoleTrigger.OnTriggerExit compares swallowed objects against this stored value.
            Layer = layer;
            Transform[] tmpTrs = transform.GetComponentsInChildren<Transform>();
            foreach (Transform tmpTr in tmpTrs)
            {
                // The trigger child is kept on LayerMgr.Trigger, whatever layer the rest of the hole
                // uses.
                tmpTr.gameObject.layer = tmpTr.name == "ColliderTrigger" ? LayerMgr.Trigger : layer;
            }
        }
        public void AddScore(BaseBuilding building)
        {
            Score += building.Score;
            // The bar shows progress within the current level: with CurLevelExp 10, UpLevelExp 30
            // and Score 25 it fills to 0.75, and a full bar resets to 0.
            HoleSkin.CurExpImage.fillAmount = ((Score - CurLevelExp) * 1.0f) / (UpLevelExp - CurLevelExp);
            if(HoleSkin.CurExpImage.fillAmount >= 1)
                HoleSkin.CurExpImage.fillAmount = 0;
            // At most one level is gained per call and never above 20. The CurLevelExp <
            // UpLevelExp test stops growth when SetHole found no row for the new level, because
            // UpLevelExp then stays equal to CurLevelExp.
            if (Score >= UpLevelExp && CurLevelExp < UpLevelExp && HoleLevel < 20)
            {
                UpLevel();
            }

            if (AddScoreAction != null)
                AddScoreAction(building.Score);
        }

        protected virtual void UpLevel()
        {
            HoleLevel += 1;
            // The old threshold becomes the base of the new level's progress bar.
            CurLevelExp = UpLevelExp;
            SetHole(HoleLevel);
            // Level 3 gives 10 + 2 * 0.5 = 11.
            MoveSpeed = CommonData.MinMoveSpeed + (HoleLevel - 1) * CommonData.AddMoveSpeed;
            if (_trTongzi != null)
                _trTongzi.transform.position = new Vector3(transform.position.x, -0.1f, transform.position.z);
        }

        /// <summary>
        /// 设置名称
        /// </summary>
        public void SetPlayerName(string playerName)
        {
            UserName = playerName;
            PlayerNameLab.text = playerName;
            PlayerNameLab.color = SkinColor;
        }

        /// <summary>
        /// 设置皮肤
        /// </summary>
        public void AddSkin(string skinName, string skinColor)
        {
            ColorStr = skinColor;
            HoleSkin = gameObject.AddComponent<HoleSkin>();
            HoleSkin.Change(this, skinName);
            SkinColor = ConvertToColor(skinColor);
        }
        public void SetHole(int level)
        {
            string tmpKey = level.ToString();
            // A missing level row leaves radius, scale and UpLevelExp unchanged.
            if (ConfigMgr.HoleLevelConfig.ContainsKey(tmpKey) == false)
                return;

            string[] tmpArr = ConfigMgr.HoleLevelConfig[tmpKey];

            // Column 1 is the total score needed to leave this level, compared in AddScore against
            // the running Score.
            UpLevelExp = int.Parse(tmpArr[1]);

            HoleRadius = level * 2;
            // The model, and the skin created under it, grow over 0.2 seconds; level 3 gives
            // radius and scale 6.
            ModeObj.transform.DOScale(Vector3.one * HoleRadius, 0.2f);
        }

        private Color ConvertToColor(string colorString)
        {
            // Parses an RRGGBB hex string; e.g. FF8000 yields r 255, g 128, b 0, and the division
            // by 255 gives about (1, 0.5, 0) with alpha 1.
            int r = int.Parse(colorString, NumberStyles.HexNumber);
            Color col = new Color();
            col.a = 255;
            col.r = Convert.ToByte((r >> 16) & 255);
            col.g = Convert.ToByte((r >> 8) & 255);
            col.b = Convert.ToByte((r >> 0) & 255);
            return col / 255;
        }

        public void ActiveHuangguan(bool state)
        {
            TrHuangguan.gameObject.SetActive(state);
        }

        protected virtual void OnDestroy()
        {

        }
    }
}
