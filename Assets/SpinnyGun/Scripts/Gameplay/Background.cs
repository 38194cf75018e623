/*
 * Cross-fades a full-screen background. The incoming texture goes in the material's _SwitchTex
 * slot, the main color's alpha fades from 1 to 0, and then that texture becomes the main texture.
 * Awake stretches the object to the screen's aspect ratio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Background : MonoBehaviour {
    public Texture2D[] textures;
    
    private Material _material;
    private int _currentBackground;
    public float fadeDuration = 0.25f;
    private void Awake()
    {
        _material = GetComponent<Renderer>().material;

        Vector3 scale = transform.localScale;
        // Width equals height times the aspect ratio: a y scale of 10 on a 1080×1920 screen gives
        // an x scale of 5.625.
        scale.x = scale.y * Screen.width / Screen.height;
        transform.localScale = scale;
    }

    public void SelectNextBackground()
    {
        StartCoroutine(FadeFront());  
    }

    IEnumerator FadeFront(int index = -1)
    {
        int newIndex = index;

        if(newIndex < 0)
        {
            newIndex = _currentBackground;
	        // Keeps rolling until a different index comes up, so the textures array needs at least
	        // two entries.
	        while(newIndex == _currentBackground)
    	    {
        	    newIndex = Random.Range(0, textures.Length);
	        }
        }

        _currentBackground = newIndex;
        _material.SetTexture("_SwitchTex", textures[_currentBackground]);

        Color color = Color.white;

        // Steps once per frame, so alpha falls from 1 toward 0 over fadeDuration seconds.
        for(float t = 0; t <= fadeDuration; t += Time.deltaTime)
        {
            color.a = Mathf.Lerp(1, 0, t / fadeDuration);
            _material.color = color;
            yield return null;
        }
        _material.color = Color.white;
        _material.mainTexture = textures[_currentBackground];
    }

    /// <summary>
    /// Returns to texture 0, either at once or through the same fade.
    /// </summary>
    public void Clear(bool withFade = false)
    {
        if (withFade)
        {
            StartCoroutine(FadeFront(0));
            return;
        }
        
        _currentBackground = 0;
        _material.mainTexture = textures[0];
        _material.color = Color.white;
    }
}
