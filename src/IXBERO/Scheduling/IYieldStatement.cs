using System;
using Object = UnityEngine.Object;
using UnityEngine;

namespace IXBERO.Scheduling
{
    public interface IYieldStatement
    {
        /// <summary>
        /// Gives an object a Unity coroutine can yield; the overload lets a given MonoBehaviour run
        /// it.
        /// </summary>
        object UnityYieldable();
        object UnityYieldable(MonoBehaviour runner);
        /// <summary>
        /// The counterpart for the IXBERO scheduler instead of Unity.
        /// </summary>
        object IXBEROYieldable();
    }
}
