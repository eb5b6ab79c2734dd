/*
 * Replaces any current level with a fresh copy of the Level prefab, sets its Generator's size and
 * tuning before newGame reads them, and starts play; ShowMenu removes the level and shows the
 * menu.
 */
using UnityEngine;

public class Loader : MonoBehaviour {

	public GameObject Level;
	private GameObject CurrentLevel;
	public GameObject MainMenu;
	public Camera Camera;
	public int MaxWidth = 14;
	public int MaxHeight = 20;
	public int Tuning = 2;
	
	public void Load() {
		if(CurrentLevel != null) {
			Destroy(CurrentLevel);
		}
		CurrentLevel = (GameObject)Instantiate(Level);
		Generator generator = CurrentLevel.GetComponent<Generator>();
		generator.Camera = Camera;
		generator.MaxWidth = MaxWidth;
		generator.MaxHeight = MaxHeight;
		generator.Tuning = Tuning;
		generator.newGame();
	}
	
	public void ShowMenu() {
		if(CurrentLevel != null) {
			Destroy(CurrentLevel);
		}
		MainMenu.SetActive(true);
	}
}
