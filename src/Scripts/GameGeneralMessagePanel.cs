/*
 * Shows one text message on a fading canvas and hands closing back to the menu model.
 */
using UnityEngine;
using TMPro;

public class GameGeneralMessagePanel : BasicCanvasFader {
	
	public GameMenuModel model;
	public GameObject messageText;
	
	
	public void InitMessage(string message) {
		
		messageText.GetComponent<TextMeshProUGUI>().SetText(message);
		
	}
	
	
	public void ClickContinue() {
		model.CloseMessagePanel();
	}
	
}
