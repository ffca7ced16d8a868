/*
 * Runs enumerators unnamed or named; only named runs can be stopped, by name.
 */
using System.Collections;
using UnityEngine;

namespace LanvoRix.QuanoTro
{
    public interface ICoroutine
    {
        // unnamed
        void Run(IEnumerator func);
        // named
        void Run(string name, IEnumerator func);
        // named
        void Stop(string name);
    }
}
