/*
 * Makes a Text blink by fading its alpha down to minAlpha and back to 1, each fade taking
 * fadeDuration. The loop ends when the component is disabled, or at once if there is no Text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BlinkText : MonoBehaviour
{
    public float fadeDuration;
    [Range(0f, 1f)]
    public float minAlpha;

    void OnEnable()
    {
        StartCoroutine(Blink());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Blink()
    {
        Text txt = GetComponent<Text>();

        if (txt == null)
        {
            yield break;
        }
        while(true)
        {
            txt.CrossFadeAlpha(minAlpha, fadeDuration, false);
            yield return new WaitForSeconds(fadeDuration);
            txt.CrossFadeAlpha(1f, fadeDuration, false);
            yield return new WaitForSeconds(fadeDuration);
        }
    }
}
