/*
 * Fades a sprite in and out over fadeTime seconds, peaking at maxOpacityT of the way through, then
 * deactivates the object. With fadeTime 1 and maxOpacityT 0.5, alpha is 0.5 at 0.25 s, 1 at 0.5 s,
 * 0.5 at 0.75 s and 0 at 1 s.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;



using DG.Tweening;

public class ParticleScript : MonoBehaviour {

    private SpriteRenderer spriteRenderer;

    [SerializeField]
    private float fadeTime = 1.0f;

    [SerializeField]
    private float maxOpacityT = 0.5f;

    private float progress;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        progress = 0.0f;
    }

    void OnEnable()
    {
        // Each activation restarts the fade from transparent, so a pooled object reused later
        // fades in again.
        progress = 0.0f;

        if (spriteRenderer == null) {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        Color tempColor = spriteRenderer.material.color;
        tempColor.a = 0.0f;
        spriteRenderer.material.color = tempColor;
    }

	// Update is called once per frame
	void Update () {
        progress += Time.deltaTime / fadeTime;

        if (progress < maxOpacityT)
        {
            Color tempColor = spriteRenderer.material.color;
            tempColor.a = progress / maxOpacityT;
            spriteRenderer.material.color = tempColor;
        }
        else {
            Color tempColor = spriteRenderer.material.color;
            // Falls from 1 at maxOpacityT to 0 at progress 1.
            tempColor.a = (1.0f - progress) / (1.0f - maxOpacityT);
            spriteRenderer.material.color = tempColor;
        }

        if (progress >= 1.0f) {
            gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Changes the tint but keeps the current fade alpha.
    /// </summary>
    public void SetColor(Color newColor) {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        Color tempColor = newColor;
        tempColor.a = spriteRenderer.material.color.a;
        spriteRenderer.material.color = tempColor;
    }
}
