// Stand-in for the Hourglass timer library: Timer.DelayToDo runs an action once, that many seconds later,
// on its owner's coroutines (so it stops with the owner).
using System;
using UnityEngine;

namespace Shadow.Hourglass
{
    public static class Timer
    {
        public static Coroutine DelayToDo(MonoBehaviour owner, Action action, float seconds)
        {
            return owner.StartCoroutine(MyFunction.DelayDo(action, seconds));
        }
    }
}
