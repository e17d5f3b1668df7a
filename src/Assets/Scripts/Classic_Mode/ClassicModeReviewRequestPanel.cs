/// <summary>
/// Review prompt buttons: yes defers to the model's review handler, while back closes the panel and
/// saves the refusal.
/// </summary>
public class ClassicModeReviewRequestPanel : BasicCanvasFader {
	
	public ClassicModeModel model;

	public void ClickYes() {
		model.ClickReview();
	}

	public void ClickBackToGame() {
		model.ClickCloseReviewRequestPanel();
		GamePersistence.current.reviewRefused = true;
		SaveLoad.Save();
	}

}
