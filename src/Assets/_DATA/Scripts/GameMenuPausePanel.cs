/*
 * Pause dialog for the level-select map. GameMenuModel.Initialize fills its sliders from saved
 * volumes, slider moves are forwarded to the model's volume setters, and Continue closes the
 * dialog through the model.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameMenuPausePanel : BasicCanvasFader //basically a modal 
{
    public GameMenuModel model;
     
    public Slider sliderBG, sliderFX;

    public void ClickContinue()
    {
        model.ClosePauseMenu();
    }

    public void SetSliderFX(float v)
    {
        sliderFX.value = v;
    }

    public void SetSliderBG(float v)
    {
        sliderBG.value = v;
    }

    public void SlideFX(float v)
    {
        model.SetFXVolume(v);
    }

    public void SlideMusic(float v)
    {
        model.SetBGVolume(v);
    }
}
