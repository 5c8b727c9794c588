/*
 * Turns joystick input into movement for the player's hole and mirrors the hole's kill, death and
 * level-up events to the scene and UI. Start subscribes OnJoystickMove to the joystick, and
 * OnDestroy clears that handler. Each move rotates the skin's arrow, then translates the hole and
 * snaps the follow camera onto it if movement is allowed. In the KillAnotherOne mode, a death
 * shows a resurrection countdown driven by the Timer that Awake adds.
 */
using DG.Tweening;
using EvroVio;
using UnityEngine;
namespace Com.AlnoDex.Hole
{
    public class Player : BaseHole
    {
        public FollowCamera FollowCamera { get; private set; }

        private Timer _downTimer;

        private float radians;

        protected override void Awake()
        {
            base.Awake();
            _downTimer = gameObject.AddComponent<Timer>();
        }

        protected override void Start()
        {
            base.Start();

            Joystick.OnTouchMove += OnJoystickMove;
        }

        /// <summary>
        /// 控制游戏玩家移动
        /// </summary>
        private void OnJoystickMove(JoystickData joystickData)
        {
            //角色偏移朝向
            if (HoleSkin.TrRotate != null)
            {
                // The arrow turns even while SceneMgr.IsCanMove is false; the angle is negated so
                // it points the same way as the cos/sin step in the x-z plane.
                HoleSkin.TrJiantou.gameObject.SetActive(true);
                HoleSkin.TrRotate.localEulerAngles = new Vector3(0, -joystickData.angle360, 0);
            }

            if (!SceneMgr.IsCanMove)
                return;
            // The step scales with MoveSpeed, frame time and stick power, e.g. radians 0 and power
            // 1 give (MoveSpeed*deltaTime, 0, 0).
            float mx = Mathf.Cos(joystickData.radians) * MoveSpeed * Time.deltaTime * joystickData.power;
            float mz = Mathf.Sin(joystickData.radians) * MoveSpeed * Time.deltaTime * joystickData.power;
            Vector3 displacement = new Vector3(mx, 0, mz);
            transform.Translate(displacement);

            if (FollowCamera != null)
                FollowCamera.transform.position = transform.position;
        }


        public override void Kill(BaseHole player)
        {
            base.Kill(player);
            if (KillAction != null)
                KillAction();
        }

        public override void IsKilled(BaseHole player)
        {
            base.IsKilled(player);
            
            if (IsKilledAction != null)
                IsKilledAction();
            
            Log.Warning("---IsKilled---");
            
            if (CommonData.GameMode == (int) GameMode.KillAnotherOne)
            {
                var tr = transform.GetChildByName("Resurrection");
                tr.gameObject.SetActive(true);
                _downTimer.StartInvokeRepeating(CommonData.ResurrectionTime, .1f, () =>
                {
                    var image = tr.GetImageByName("DownTime");
                    // The fill grows from 0 to 1 as time passes, while the label counts down, e.g.
                    // with ResurrectionTime 5 and CurrentTime 1.3 it shows (int)3.7+1 = 4.
                    image.fillAmount = _downTimer.CurrentTime / CommonData.ResurrectionTime;
                    var label = tr.GetTextByName("DownTimeLabel");
                    label.text = (int) (CommonData.ResurrectionTime - _downTimer.CurrentTime) + 1 + "";
                    // Once the full time has elapsed, repeating stops and the panel hides.
                    if (_downTimer.CurrentTime >= CommonData.ResurrectionTime)
                    {
                        _downTimer.CancelInvoke();
                        tr.gameObject.SetActive(false);
                    }
                });
            }
        }


        protected override void UpLevel()
        {
            if (!SceneMgr.IsCanMove)
                return;

            base.UpLevel();

            // The camera scale is updated only after base.UpLevel, so it reads the new HoleLevel.
            UnitySingleton<SceneMgr>.Instance.FollowCamera.ChangeScale(HoleLevel);

            if (UpLevelAction != null)
                UpLevelAction();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Joystick.OnTouchMove = null;
        }
    }
}
