using System;
using UnityEngine;

namespace EvroVio
{
    /// <summary>
    /// Calls an action every interval until duration has passed; CurrentTime is the time run so far.
    /// </summary>
    public class Timer : MonoBehaviour
    {
        public float CurrentTime { get; private set; }

        private float _duration;
        private float _interval;
        private int _ticks;
        private Action _action;

        public void StartInvokeRepeating(float duration, float interval, Action action)
        {
            CancelInvoke();
            _duration = duration;
            _interval = interval;
            _action = action;
            _ticks = 0;
            CurrentTime = 0;
            InvokeRepeating("Tick", interval, interval);
        }

        private void Tick()
        {
            _ticks++;
            CurrentTime = _ticks * _interval;
            _action();
            if (CurrentTime >= _duration)
                CancelInvoke("Tick");
        }
    }
}
