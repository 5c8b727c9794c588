/*
 * Adds animation and speed to path walking for pedestrians. Stopping plays the idle clip, and
 * moving plays run at speed 4 or walk at speed 2 according to State, which the spawner sets before
 * Start. The Animator must have states named idle, run and walk.
 */
using EvroVio;
using UnityEngine;

namespace Com.AlnoDex.Hole
{
    namespace PathTools
    {
        public class NPCController : MoveController
        {
            public enum ActionState
            {
                idle, run, walk
            }

            public Animator Animator;
            public ActionState State = ActionState.idle;

            void Awake()
            {
                Animator = gameObject.GetComponent<Animator>();
            }

            protected override void Start()
            {
                base.Start();
                // Move runs after base Start so the state's animation and speed are applied. An
                // idle state keeps the speed it was given.
                Move();
            }
            public override void Stop()
            {
                base.Stop();
                Animator.Play("idle");
            }
            public override void Move()
            {
                base.Move();
                if (State == ActionState.run)
                {
                    Animator.Play("run");
                    Speed = 4;
                }
                else if (State == ActionState.walk)
                {
                    Animator.Play("walk");
                    Speed = 2;
                }
            }
        }
    }
}
