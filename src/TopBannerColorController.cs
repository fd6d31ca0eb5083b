/*
 * Sets a banner image to the first theme's first colour, the same colour the pencil starts with.
 * It then fades the banner from the old to the new pencil colour over 0.25 seconds on each change
 * event it hears while enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TopBannerColorController : MonoBehaviour
{
    private Image img;
    private float colorChangeTime = 0.25f;

    // Use this for initialization
    void Start()
    {
        
        this.img = this.GetComponent<Image>();
		Color color;
		ColorUtility.TryParseHtmlString(ApplicationModel.ColorThemes[0].Colors[0],out color);

        this.img.color = color;
    }

    void OnEnable()
    {
        WorkShopManagerController.onPencilColorChanged += changeBannerColor;
    }

    void OnDisable()
    {
        WorkShopManagerController.onPencilColorChanged -= changeBannerColor;
    }

    void changeBannerColor(Color from, Color to)
    {
        // Earlier fades are not stopped, so during quick changes several coroutines write the
        // colour in the same frame.
        StartCoroutine(graduallyChangeColor(from, to));

    }

    IEnumerator graduallyChangeColor(Color from, Color to)
    {
        float timeEslaped = 0;
        while (timeEslaped < colorChangeTime)
        {
            timeEslaped += Time.deltaTime;
            this.img.color = Color.Lerp(from, to, timeEslaped / colorChangeTime);
            yield return null;
        }
        this.img.color = to;
    }
}
