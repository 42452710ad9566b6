/*
 * Plays a scale pulse on a trigger's transform, shrinking it from double size back to normal one
 * step per fixed update. StartAnimation launches independent pulses. OverwriteAnimation keeps one
 * pulse per trigger and uses the shared progress dictionary to rewind that pulse instead of
 * stacking another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationController : MonoBehaviour {
    #region field: animationProgress, waitForFixedUpdate
    /// <summary>
    /// Holds an entry only while an overwrite pulse for that trigger runs; the value is the step it
    /// has reached.
    /// </summary>
    private Dictionary<IAnimationTrigger, int> animationProgress = new Dictionary<IAnimationTrigger, int>();
    private readonly WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();
    #endregion

    public void StartAnimation(IAnimationTrigger animationTrigger)
        => StartCoroutine(Animate(animationTrigger, false));

    public void OverwriteAnimation(IAnimationTrigger animationTrigger) {
        // Rewinding to 0 restarts the running pulse without starting a second coroutine.
        if (animationProgress.ContainsKey(animationTrigger)) {
            animationProgress[animationTrigger] = 0;
        } else {
            animationProgress.Add(animationTrigger, 0);
            StartCoroutine(Animate(animationTrigger, true));
        }
    }

    #region enumerator: Animate()
    private IEnumerator Animate(IAnimationTrigger animationTrigger, bool overwrite) {
        var transform = animationTrigger.GetAnimatedTransform();
        var length = animationTrigger.GetAnimationLength();

        // i advances once per pass: with length 10, scales go 2, 1.9, ... 1.1, then back to 1.
        // With overwrite, i follows the progress entry, so resetting it restarts the pulse.
        for (var i = 0f; i < length; i += 1.0f) {
            transform.localScale = (2.0f - i / length) * Vector3.one;
            yield return waitForFixedUpdate;
            if (overwrite) i = animationProgress[animationTrigger]++;
        }
        transform.localScale = Vector3.one;
        // Removing the entry lets a later OverwriteAnimation start a new pulse.
        if (overwrite) animationProgress.Remove(animationTrigger);
    }
    #endregion
}
