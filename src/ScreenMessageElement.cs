/*
 * Shows one on-screen message that fades and then removes itself. Start sets the removal time
 * timeToLife seconds ahead and starts two delayed fades, one for the background and one for the
 * text. Update unregisters the element from ScreenMessageManager and destroys its GameObject once
 * that time is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenMessageElement : MonoBehaviour
{
    public Text UIText;
    public Image UIBackgroundImage;
    float endTime;

    public float fadeOutBGAfterTime = 1.0f;
    public float fadeOutBGSpeed = 5.0f;
    public float fadeOutTextAfterTime = 1.5f;
    public float fadeOutTextSpeed = 5.0f;
    public float timeToLife = 5.0f;

    // Start is called before the first frame update
    void Start()
    {
        endTime = Time.time + timeToLife;
        // Started by name, so these calls depend on the method names staying as they are.
        StartCoroutine("FadeOutBGAfterTime");
        StartCoroutine("FadeOutTextAfterTime");
    }

    // Update is called once per frame
    void Update()
    {
        if (endTime <= Time.time)
        {
            ScreenMessageManager.RemoveMsg(this);
            Destroy(gameObject);
        }
    }

    public void SetBGColor(Color newColor)
    {
        UIBackgroundImage.color = newColor;
    }

    public void SetTextColor(Color newColor)
    {
        UIText.color = newColor;
    }

    public void SetMessageText(string text)
    {
        UIText.text = text;
    }

    IEnumerator FadeOutBGAfterTime()
    {
        yield return new WaitForSeconds(fadeOutBGAfterTime);
        StartCoroutine(FadeOutBG());
    }

    IEnumerator FadeOutTextAfterTime()
    {
        yield return new WaitForSeconds(fadeOutTextAfterTime);
        StartCoroutine(FadeOutText());
    }

    IEnumerator FadeOutBG()
    {
        // One loop pass per frame, with a count of starting alpha times 255. An alpha of 1 gives
        // 256 passes. At speed 5 and 1/60 s frames, each pass removes about 0.083, so alpha
        // reaches zero after about 12 frames.
        int alphaSteps = (int)(UIBackgroundImage.color.a * 255);
        for (int i = alphaSteps; i >= 0; i--)
        {
            Color col = UIBackgroundImage.color;
            col.a -= fadeOutBGSpeed * Time.deltaTime;
            UIBackgroundImage.color = col;
            yield return null;
        }
    }

    IEnumerator FadeOutText()
    {
        // Same stepping as the background fade, using the text's alpha and fadeOutTextSpeed.
        int alphaSteps = (int)(UIText.color.a * 255);
        for (int i = alphaSteps; i >= 0; i--)
        {
            Color col = UIText.color;
            col.a -= fadeOutTextSpeed * Time.deltaTime;
            UIText.color = col;
            yield return null;
        }
    }
}
