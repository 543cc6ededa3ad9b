/*
 * Draws the level-select menu with immediate-mode GUI while gameState is Menu: a title, a Quit
 * button, a grid of numbered buttons built from LevelManager's level list, and a label for the
 * hovered level. Clicking a button asks LevelManager to load that level. On success the state
 * switches to Play, and the menu stops drawing.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;



public class MenuManager : MonoBehaviour
{
	public GameState gameState;

	private LevelManager levelManager;
	private GUISkin skin;
	private List<String> levelNames;

	public Texture2D back;

	public enum GameState
	{
		Menu,
		Play
	}

	/// <summary>
	/// Returns the MenuManager on the object tagged "MenuManager", creating it from the prefab
	/// resource if there is none.
	/// </summary>
	public static MenuManager Get()
	{
		GameObject menuManager = GameObject.FindGameObjectWithTag("MenuManager");
		if(menuManager == null) {
			menuManager = (GameObject)(Instantiate(Resources.Load("Prefabs/Utils/menuManager")));
		}
		return menuManager.GetComponent<MenuManager>();
	}

	void Start()
	{
		skin = (GUISkin)Resources.Load("baseSkin");
		gameState = GameState.Menu;
		levelManager = LevelManager.Get();
		levelNames = levelManager.GetLevelList();
	}

	void Update()
	{

	}

	private string GetLevelStats(string name) {
		// Best scores are stored in PlayerPrefs under the level path followed by Global.statScore;
		// a level without one shows nothing.
		if(PlayerPrefs.HasKey(name + Global.statScore)) {
			int score = PlayerPrefs.GetInt(name + Global.statScore);
			return "Best score : " + score;
		} else {
			return string.Empty;
		}
	}

	void OnGUI()
	{
		if(gameState == GameState.Menu) {
			float screenWidth = Screen.width;
			float screenHeight = Screen.height;
			GUI.skin = skin;
			// Font sizes scale with screen height so the text keeps its proportions at any
			// resolution.
			GUI.skin.button.fontSize = (int)(.026041666666667F * screenHeight * Global.fontScale);
			GUI.skin.label.fontSize = (int)(.083333333333333F * screenHeight * Global.fontScale);


			int numberRow = 6;
			int numberColumn = 10;

			// for now these calcs are equal but one day we might change the size individualy
			float leftSpace = .02F * screenWidth;
			float topSpace = .02F * screenHeight;

			// Ten columns share the width with equal gaps, and six rows share the lower half of
			// the screen. At 1000 by 600 the gaps are 20 and 12 and each button is 78 by 36.
			float buttonWidth = (screenWidth - (numberColumn + 1) * leftSpace) / numberColumn;
			float buttonHeight =(.5F * screenHeight - (numberRow + 1) * topSpace) / numberRow;

			GUI.DrawTexture(new Rect(0, 0, screenWidth, screenHeight), back);

			Utils.OutlinedLabel(new Rect(leftSpace, .05F * screenHeight, screenWidth, .15F * screenHeight), "World Of Ninjas");

			GUI.skin.label.fontSize = (int)(.026041666666667F * screenHeight * Global.fontScale);
			// Quit takes the last column's slot near the top of the screen.
			if(Utils.OutlinedButton(new Rect(leftSpace + (numberColumn - 1) * (buttonWidth + leftSpace), .05F * screenHeight, buttonWidth, buttonHeight), "Quit")) {
				Application.Quit();
			}


			// Label for the current hovered button
			string hoveredButtonText = string.Empty;
			
			// Mouse position flipped into GUI coordinates, where y is measured from the top.
			Vector2 mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			
			for(int i = 0; i < levelNames.Count; i++) {
				// Level i goes to column i % 10 and row i / 10, so level 13 lands in column 3 of
				// row 1.
				int column = i % numberColumn;
				int row = i / numberColumn;
				if(Utils.OutlinedButton(new Rect(leftSpace + column * (buttonWidth + leftSpace), .5F * screenHeight + topSpace + row * (topSpace + buttonHeight), buttonWidth, buttonHeight), string.Empty + (i + 1) + "/" + levelNames.Count)) {					
					if(LevelManager.Get().LoadLevel(levelNames[i])) {
						gameState = GameState.Play;
					}
				}


				// checks the rect for mouse hover
				Rect buttonRect = new Rect(leftSpace + column * (buttonWidth + leftSpace), .5F * screenHeight + topSpace + row * (topSpace + buttonHeight), buttonWidth, buttonHeight);
				if(buttonRect.Contains(mousePosition)) {
					hoveredButtonText = Path.GetFileNameWithoutExtension(levelNames[i]) + "\n" + GetLevelStats(levelNames[i]);
				}
			}
			
			Utils.OutlinedLabel(new Rect(leftSpace, .2F * screenHeight, screenWidth, .35F * screenHeight), hoveredButtonText);
		}
	}
}
