/*
 * Mirrors the size and tuning sliders in their labels, keeps the height to width ratio in check,
 * and hands the chosen values to the Loader when play starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour {
	
	public GameObject WidthSlider;
	public GameObject HeightSlider;
	
	public GameObject WidthText;
	public GameObject HeightText;
	
	public GameObject BGCanvas;
	
	public GameObject TuningSlider;
	
	private int maxWidth = 14;
	private int maxHeight = 20;
	private int tuning = 2;

	public void WidthChanged() {
		Slider heightslider = HeightSlider.GetComponent<Slider>();
		Text heighttext = HeightText.GetComponent<Text>();
		float width = WidthSlider.GetComponent<Slider>().value;
		float height = heightslider.value;
		
		WidthText.GetComponent<Text>().text = width.ToString();
		heighttext.text = height.ToString();
		
		// Height drops one step at a time until height/width is at most 1.6; for example, width 10
		// with height 20 ends at height 16.
		while(height/width > 1.6f) {
			height--;
			heightslider.value = height;
			heighttext.text = height.ToString();
		}
		
		maxWidth = (int)width;
		maxHeight = (int)height;
	}
	
	public void HeightChanged() {
		Slider widthslider = WidthSlider.GetComponent<Slider>();
		Text widthtext = WidthText.GetComponent<Text>();
		float width = WidthSlider.GetComponent<Slider>().value;
		float height = HeightSlider.GetComponent<Slider>().value;
		
		HeightText.GetComponent<Text>().text = height.ToString();
		widthtext.text = width.ToString();
		
		// Width grows by a single step here; for example, height 17 with width 10 gives 1.7, so
		// width becomes 11.
		if(height/width > 1.6f) {
			width++;
			widthslider.value = width;
			widthtext.text = width.ToString();
		}
		
		maxWidth = (int)width;
		maxHeight = (int)height;
	}
	
	public void TuningChanged() {
		tuning = (int)TuningSlider.GetComponent<Slider>().value;
	}
	
	public void Exit() {
		Application.Quit();
	}
	
	public void StartGame() {
		Loader loader = BGCanvas.GetComponent<Loader>();
		loader.MaxWidth = maxWidth;
		loader.MaxHeight = maxHeight;
		loader.Tuning = tuning;
		loader.Load();
		gameObject.SetActive(false);
	}
}
