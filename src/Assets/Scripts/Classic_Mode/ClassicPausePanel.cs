/*
 * Relays pause panel buttons and volume sliders to ClassicModeModel, which in turn sets the
 * sliders from the saved volumes.
 */
using UnityEngine.UI;

public class ClassicPausePanel : BasicCanvasFader {
	
	public ClassicModeModel model;
	public Slider sliderBG;
	public Slider sliderFX;

	public void ClickContinue() {
		model.ClosePauseMenu();
	}

	public void SetSliderFX(float v) {
		sliderFX.value = v;
	}

	public void SetSliderBG(float v) {
		sliderBG.value = v;
	}

	public void SlideFX(float v) {
		model.SetFXVolume(v);
	}

	public void SlideMusic(float v) {
		model.SetBGVolume(v);
	}

}
