/*
 * Connects the pause panel's music and effects sliders to the game model. SetSlider* set the
 * sliders from code, and the Slide* handlers pass the player's changes on to the model.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePausePanel : BasicCanvasFader
{
    public HiddenScenesGameLogic model;

    public Slider sliderBG;
    public Slider sliderFX;

    /// <summary>
    /// While true, the Slide* handlers do nothing. This lets callers set slider values without also
    /// changing the model's volume.
    /// </summary>
    public bool ignoreSlides; 
	
	//------------------------------------------------------------------------------
	public void SetSliderFX(float v)
	{
        sliderFX.value = v;
	}
	
	//------------------------------------------------------------------------------
	public void SetSliderBG(float v)
	{
        sliderBG.value = v;
	}
	
	//------------------------------------------------------------------------------
	public void SlideFX(float v)
	{
		if(!ignoreSlides)
		{
		    model.SetFXVolume(v);
		}
	}
	
	//------------------------------------------------------------------------------
	public void SlideMusic(float v)
	{
		if(!ignoreSlides)
		{
            model.SetBGVolume(v);
		}
	}
}
