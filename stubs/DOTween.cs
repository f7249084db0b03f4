// Stand-in for the DOTween library: only the camera shake the scripts call, run as a coroutine
// of the engine stand-in.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
    }

    public static class ShortcutExtensions
    {
        static readonly System.Random random = new System.Random();

        /// <summary>Turns the camera by vibrato random angles within +-strength, fading out over duration, then back.</summary>
        public static Tweener DOShakeRotation(this Camera target, float duration, Vector3 strength, int vibrato, float randomness)
        {
            Engine.Start(target, null, Shake(target.transform, duration, strength, vibrato));
            return new Tweener();
        }

        static IEnumerator Shake(Transform t, float duration, Vector3 strength, int vibrato)
        {
            Vector3 rest = t.eulerAngles;
            int frames = Math.Max(1, (int)Math.Round(duration / Time.fixedDeltaTime)), shown = -1;
            for (int f = 0; f < frames; f++)
            {
                if (f * vibrato / frames != shown)
                {
                    shown = f * vibrato / frames;
                    t.eulerAngles = rest + new Vector3(Turn(strength.x), Turn(strength.y), Turn(strength.z)) * (1 - (float)f / frames);
                }
                yield return null;
            }
            t.eulerAngles = rest;
        }

        static float Turn(float strength)
        {
            return (float)(random.NextDouble() * 2 - 1) * strength;
        }
    }
}
