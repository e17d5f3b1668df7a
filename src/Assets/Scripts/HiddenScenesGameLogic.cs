/*
 * Runs one level of a picture-swapping puzzle. InitializeLevel resets the level state and maybe
 * shows the tutorial, then FinishSetup builds the layout and pieces one second later. PlayClicked
 * tweens the pieces into shuffled slots and then enables input. Clicks pass through PieceClicked
 * and FinishClick into a swap (CheckSwapResults) or, at mastery 4 and 5, a flip or rotation
 * (FlipComplete), and both feed PiecesMatched, which scores matches and calls EndGame once every
 * piece except id 0 is placed. The gameActive flag blocks input while tweens and panels run, and
 * Update drives the bobbing selection, the hint fade panel, the rising score counter and the
 * deferred single tap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HiddenScenesGameLogic : MonoBehaviour {

	public GameCore gameCore;

	public Camera engineCamera;
	public Material pieceSideMaterial;

	public ParticleSystem particlesSelected;
	public ParticleSystem particlesMatched;
	public ParticleSystem paricleCoinFirework;
	public ParticleSystem firework1;
	public ParticleSystem firework2;
	public ParticleSystem firework3;
	public ParticleSystem firework4;

	public GameObject goEngine;
	public GameObject prefabTextFader;
	public GameObject buttonPlay;

	public GameObject goPuzzle;

	public GamePausePanel goPausePanel;
	public GameOutOfHintsPanel goHintsPanel;
	public GameObject goFadePanel;

	public GameObject hintText;
	public GameObject[] stars;
	public GameObject coinsText;

	public GameObject goContinuePanel;
	public HiddenScenesWinPanel goWinPanel;
	public GameObject goCongratsPanel;

	public GameObject goTutorialPanel;

	public GameObject goTopPanel;
	public GameObject goDebugPanel;

	/// <summary>
	/// Selects which popup message AddGameText builds.
	/// </summary>
	enum GameTextType {
		Streak,
		Fast
	}

	/// <summary>
	/// Timestamps of recent matches, used by the quick-matcher bonus in PiecesMatched;
	/// matchesInARow is the current streak and is reset by any swap or flip that places nothing.
	/// </summary>
	List<float> matches;
	int matchesInARow = 0;

	/// <summary>
	/// Fraction of the visible height given to the puzzle image in InitializeLayout.
	/// </summary>
	float heightPercentage = 0.90f;

	/// <summary>
	/// The piece lifted by the first click. While floating is true, Update bobs it around startY
	/// using the amplitude and speed below.
	/// </summary>
	HiddenScenesPiece selectedPuzzlePiece;
	float floatAmplitude = 0.01f;
	float floatSpeed = 2f;
	bool floating = false;
	float startY;
	float startX;

	/// <summary>
	/// The second piece of a swap, held until CheckSwapResults checks it and clears it.
	/// </summary>
	HiddenScenesPiece movingPuzzlePiece;

	public int currentScene;
	/// <summary>
	/// gameActive blocks input during animations and panels; gameStarted turns true only after the
	/// shuffle tween, so clicks before Play are ignored even when gameActive is true.
	/// </summary>
	bool gameActive = false;
	bool gameStarted = false;
	int currentScoreDisplayed = 0;
	int hintsRemaining;

	float timeSinceScoreUpdate;

	public int score = 0;
	public int currentMastery = 0;
	public int totalHintsUsed = 0;
	public bool perfectGame;

	/// <summary>
	/// Three materials handed to the piece factory: slot 0 holds the scene image, slots 1 and 2 the
	/// side material.
	/// </summary>
	Material[] pieceMaterials;
	GameObject[] puzzlePieces;
	/// <summary>
	/// Borderless copies shown in place of the pieces once they are correct, and for every piece
	/// while a hint is up.
	/// </summary>
	GameObject[] correctPieces;

	/// <summary>
	/// State for the hint fade panel: which direction is running, the alpha, and the start time
	/// that UpdatePanelFading measures from.
	/// </summary>
	float fadeSecondsPanel = 0.5f;
	bool fadePanelIn = false;
	bool fadePanelOut = false;
	float currentPanelAlpha;
	float startTimePanel;
	float tPanel;

	/// <summary>
	/// True during a hint cycle, which tells UpdatePanelFading to reveal the solved image instead
	/// of the current board.
	/// </summary>
	bool showingHint;

	GameSettings.LayoutType currentLayout = GameSettings.LayoutType.Diamond;
	int piecesPerRow = 5;
	float imageWidth = 10f;
	float imageHeight = 10f;
	float pieceDepth = 0.2f;
	float selectedZ = -0.5f;

	public float selectedParticlesZ = 0.3f;
	public float selectedParticleScale;
	/// <summary>
	/// Height divided by width of the image area, passed to the shape factories.
	/// </summary>
	float heightRatio;

	bool forceSquare;
	/// <summary>
	/// Number of rotation steps a piece has at mastery 5: 6 for hexagons, otherwise 4.
	/// </summary>
	int maxRotations;

	/// <summary>
	/// Time of the last tap and how many taps fell within GameSettings.DOUBLE_TAP_TIMER of each
	/// other. Any piece counts, not only the same piece.
	/// </summary>
	float lastTap = 0;
	int tapCount = 0;

	/// <summary>
	/// A single tap on the selected piece at mastery 4 or 5, held back until the double-tap window
	/// passes.
	/// </summary>
	HiddenScenesPiece delayedClick;
	float delayWaited;

	public GameObject goDebugLevelText;
	public GameObject textFPS;
	public GameObject textGameState;

	/// <summary>
	/// Smoothed frame time for the debug FPS readout.
	/// </summary>
	float deltaTime;
	float lastUpdate;
	bool classicMode;

	public float lastTextSent;

	/// <summary>
	/// Runs every frame. It moves the selected piece, advances the hint fade, steps the score
	/// counter and releases any delayed click.
	/// </summary>
	void Update () {

		// Float the selected piece
		if (floating) {
			// Only y changes: a sine of amplitude 0.01 around startY. With speed 2, one cycle
			// lasts about 3.14 seconds.
			selectedPuzzlePiece.transform.position = new Vector3 (
				selectedPuzzlePiece.transform.position.x, 
				startY + floatAmplitude * Mathf.Sin (floatSpeed * Time.time),
				selectedPuzzlePiece.transform.position.z);
		}

		// Update fading panels
		UpdatePanelFading ();
		UpdateTimers ();

		UpdateClickDelay ();

		if (goDebugPanel.activeSelf == true) {
			// Exponential smoothing, where each frame moves the average 10% toward the latest
			// delta. At a steady 60 fps it settles near 0.0167 s, which shows as 60.
			deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
			float fps = 1.0f / deltaTime;
			// Refresh the FPS text at most once per second so it stays readable.
			if (Time.time - lastUpdate >= 1.0f) {
				textFPS.GetComponent<TextMeshProUGUI> ().SetText (Mathf.Ceil (fps).ToString());
				lastUpdate = Time.time;
			}

			textGameState.GetComponent<TextMeshProUGUI>().SetText (gameCore.gameState.ToString());
		}
	}

	/// <summary>
	/// Steps the score counter at most once a frame, and only once 0.01 s has built up. The timer
	/// resets to zero instead of carrying the remainder, so the frame rate sets how fast the
	/// counter climbs.
	/// </summary>
	void UpdateTimers () {
		timeSinceScoreUpdate += Time.deltaTime;
		if (timeSinceScoreUpdate >= .01f) {
			UpdateScoreTimer ();
			timeSinceScoreUpdate = 0f;
		}
	}

	/// <summary>
	/// Resets all per-level state and builds the material and UI for a scene. The pieces themselves
	/// are made later by FinishSetup. mastery is expected to be 1 to 5, because it indexes
	/// tutorialsShown at mastery - 1.
	/// </summary>
	public void InitializeLevel (int scene, int mastery, bool classic) {

		Debug.Log ("Initialize Level: " + scene + " mastery: " + mastery + " classic: " + classic);
		this.classicMode = classic;

		// Variable resets
		gameActive = false;
		gameStarted = false;
		currentScene = scene;
		currentMastery = mastery;
		gameCore.LogLevelStart (scene);
		score = 0;
		currentScoreDisplayed = 0;
		hintsRemaining = 3;
		timeSinceScoreUpdate = 0f;
		totalHintsUsed = 0;
		perfectGame = true;
		lastTextSent = Time.time;

		// Fresh match history and streak, so bonuses never carry over between levels.
		matches = new List<float> (); 
		matchesInARow = 0;

		// Update Displays
		UpdateMasteryDisplay ();
		SetScoreText (0);
		goDebugLevelText.GetComponent<TextMeshProUGUI> ().SetText ("Level: " + scene);

		// Create pieces
		Material material = DgArtManager.GetSceneMaterial (gameCore.GetSceneTexture (scene), scene, gameCore.gameConfig.liveEffects[scene], MaterialType.Live);

		pieceMaterials = new Material[3];
		pieceMaterials [0] = material;
		pieceMaterials [1] = pieceSideMaterial;
		pieceMaterials [2] = pieceSideMaterial;

		UpdateHintsRemainingDisplay ();

		buttonPlay.SetActive (false);

		// Each mastery level has its own tutorial flag, shown once. The flag is saved as soon as
		// the tutorial opens, not when it closes.
		if (GamePersistence.current.tutorialsShown [currentMastery - 1] == true) {
			goTutorialPanel.SetActive (false);
			gameCore.gameState = GameCore.GameState.GameActive;
		} else {
			gameStarted = false;
			goTutorialPanel.GetComponent<HiddenScenesTutorialPanel> ().Init ();
			goTutorialPanel.GetComponent<HiddenScenesTutorialPanel> ().FadePanel (true);
			GamePersistence.current.tutorialsShown [currentMastery - 1] = true;
			SaveLoad.Save ();

			gameCore.gameState = GameCore.GameState.Tutorial;

			// Funnel events are logged once per install. The flag is saved right away so a restart
			// does not repeat the event.
			if (GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_TUTORIAL_SHOWN] == false) {
				gameCore.LogCustomEvent ("FirstPlayFunnel:Tutorial:Complete");
				GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_TUTORIAL_SHOWN] = true;
				SaveLoad.Save ();
			}
		}

		goPausePanel.SetSliderBG (GamePersistence.current.volumeBG);
		goPausePanel.SetSliderFX (GamePersistence.current.volumeFX);

		// The pieces and the Play button appear one second after the level starts.
		Invoke ("FinishSetup", 1f);
	}

	/// <summary>
	/// Builds the layout and the pieces, then shows Play. It must run before PlayClicked, which
	/// reads puzzlePieces.
	/// </summary>
	void FinishSetup () {
		InitializeLayout ();
		// InitializeLayout can raise hintsRemaining (5 at mastery 2, 10 at mastery 3), so the
		// label set in InitializeLevel is refreshed here.
		UpdateHintsRemainingDisplay ();
		CreatePieces ();

		buttonPlay.GetComponent<Button> ().interactable = true;
		buttonPlay.GetComponent<CanvasGroup> ().alpha = 1f;
		buttonPlay.SetActive (true);
	}

	/// <summary>
	/// Shuffles every piece except index 0 into another piece's slot, tweening it over 2 seconds.
	/// At mastery 4 it flips some pieces and at mastery 5 it applies random rotations.
	/// </summary>
	public void PlayClicked () {
		// PLAY SOUND, ANIM OUT
		gameCore.PlaySound (SoundsScenes.FX_PLAYBUTTON);

		// validIndeces starts as 1..n-1, the slot numbers for pieces 1..n-1. Entry k holds slot k
		// + 1, so the loop overwrites the 0 written at index 0.
		int[] validIndeces = new int[puzzlePieces.Length-1];
		validIndeces [0] = 0;
		for (int i = 1; i < puzzlePieces.Length; i++) {
			validIndeces [i - 1] = i;
		}
		validIndeces = ShuffleArray (validIndeces);

		Debug.Log ("Check for matching piece");
		// Double-check to make sure no pieces are correct
		for (int i = 1; i < puzzlePieces.Length; i++) {
			if (i == validIndeces [i - 1]) {
				Debug.Log ("Error!  piece already matched: " + i);
			}
		}

		// Shuffle and move pieces
		for (int i = 1; i < puzzlePieces.Length; i++) {
			LeanTween.moveX (puzzlePieces [i], puzzlePieces [validIndeces [i-1]].transform.position.x, 2f).setEase (LeanTweenType.easeInQuad);
			// Every shuffle tween lasts 2 seconds, so one completion callback is enough to call
			// ActivateGame once the shuffle settles.
			if (i == validIndeces.Length - 1) {
				LeanTween.moveY (puzzlePieces [i], puzzlePieces [validIndeces [i - 1]].transform.position.y, 2f).setEase (LeanTweenType.easeInQuad).setOnComplete (ActivateGame);
			} else {
				LeanTween.moveY (puzzlePieces [i], puzzlePieces [validIndeces [i - 1]].transform.position.y, 2f).setEase (LeanTweenType.easeInQuad);
			}

			// pieceSlot records the slot the piece is moving into. A piece counts as correct when
			// pieceSlot equals pieceId.
			puzzlePieces [i].GetComponent<HiddenScenesPiece> ().pieceSlot = validIndeces [i - 1];
			// Random.Range(0, 2) returns 0 or 1, so each piece has about an even chance of
			// starting flipped.
			if (currentMastery == 4) {
				int rand = Random.Range (0, 2);
				if (rand == 0) {
					puzzlePieces [i].GetComponent<HiddenScenesPiece> ().FlipPiece ();
				}
			} else if (currentMastery == 5) {
				puzzlePieces [i].GetComponent<HiddenScenesPiece> ().maxRotations = maxRotations;
				puzzlePieces[i].GetComponent<HiddenScenesPiece>().ForceRotatePiece (Random.Range(0, maxRotations));
			}
		}

		// Turn off PLAY button
		buttonPlay.GetComponent<Button> ().interactable = false;
		buttonPlay.GetComponent<BasicCanvasFader> ().FadePanel (false);
	}

	/// <summary>
	/// Entry point for a click on a piece. Nothing happens until the shuffle has finished and input
	/// is enabled, and the piece with id 0 is ignored.
	/// </summary>
	public void PieceClicked (HiddenScenesPiece piece) {
		if (gameActive == true && gameStarted == true) {
			Debug.Log ("Piece clicked! " + piece.pieceId + " z: " + piece.transform.position.z);

			// Check for doubletap
			if (Time.time - lastTap > GameSettings.DOUBLE_TAP_TIMER) {
				tapCount = 0;
			}

			bool doubleTap = false;
			tapCount++;
			lastTap = Time.time;

			if (tapCount > 1) {
				doubleTap = true;
				Debug.Log ("DOUBLE TAP!");
			}

			if (piece.pieceId > 0) {
				if (currentMastery <= 3) {
					FinishClick (piece, false);
				} else {
					// Mastery 4/5.  Since normal click is to rotate/flip, have to check for doubletaps on diff ids
					if ((doubleTap == true) || (selectedPuzzlePiece == null) || (selectedPuzzlePiece.pieceId != piece.pieceId)) {
						delayedClick = null;
						FinishClick (piece, doubleTap);
					} else {
						delayWaited = 0f;
						delayedClick = piece;
					}
				}
			}
		}
	}

	/// <summary>
	/// Releases a held single tap once the double-tap window passes with no second tap. FinishClick
	/// then treats it as clicking the selected piece again, which deselects it.
	/// </summary>
	void UpdateClickDelay () {
		
		// Check for delayed click on same piece
		if (delayedClick != null) {
			delayWaited += Time.deltaTime;
			if (delayWaited >= GameSettings.DOUBLE_TAP_TIMER) {
				FinishClick (delayedClick, false);
				delayedClick = null;
			}
		}
	}

	/// <summary>
	/// Applies a click. At mastery 4 and 5 a double tap flips or rotates a piece. Otherwise the
	/// first click selects, a second click on the same piece deselects, and a click on another
	/// piece swaps the two.
	/// </summary>
	void FinishClick (HiddenScenesPiece piece, bool doubleTap) {

		// Change double tap to rotate/flip
		if ((currentMastery > 3) && (doubleTap == true)) {
			// A double tap on a piece other than the selected one falls through and is handled as
			// an ordinary swap click.
			if ((selectedPuzzlePiece == null) || (piece.pieceId == selectedPuzzlePiece.pieceId)) {

				if (selectedPuzzlePiece == null) {
					piece.transform.position = new Vector3 (piece.transform.position.x, piece.transform.position.y, selectedZ);
					selectedPuzzlePiece = piece;
					startY = selectedPuzzlePiece.transform.position.y;
					startX = selectedPuzzlePiece.transform.position.x;
					floating = true;
					selectedPuzzlePiece.SetSelected (true);
				}

				// Input stays off until FlipComplete sets gameActive back to true. Any mastery
				// above 3 other than 4 rotates.
				if (currentMastery == 4) {
					selectedPuzzlePiece.FlipPiece ();
					gameCore.PlaySound (SoundsScenes.FX_PIECEDROP);
					gameActive = false;
				} else {
					selectedPuzzlePiece.RotatePiece ();
					gameCore.PlaySound (SoundsScenes.FX_PIECEDROP);
					gameActive = false;
				}

				return;
			}
		}
			
		// Check if this is the first click
		if (selectedPuzzlePiece == null) {
			if (GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_FIRSTPIECE_SELECT] == false) {
				gameCore.LogCustomEvent ("FirstPlayFunnel:FirstPieceSelect:Complete");
				GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_FIRSTPIECE_SELECT] = true;
				SaveLoad.Save ();
			}
			// Select piece, put it in front
			piece.transform.position = new Vector3 (piece.transform.position.x, piece.transform.position.y, selectedZ);
			selectedPuzzlePiece = piece;
			startY = selectedPuzzlePiece.transform.position.y;
			startX = selectedPuzzlePiece.transform.position.x;
			floating = true;
			selectedPuzzlePiece.SetSelected (true);
			gameCore.PlaySound (SoundsScenes.FX_PIECEDROP);
		} else {
			// A piece is already slected!
			// Check to see if selected has been selected again
			if (piece.pieceId == selectedPuzzlePiece.pieceId) {
				// Deselect selected piece
				piece.transform.position = new Vector3 (piece.transform.position.x, piece.transform.position.y, 0);
				floating = false;
				selectedPuzzlePiece.SetSelected (false);
				selectedPuzzlePiece = null;
				gameCore.PlaySound (SoundsScenes.FX_PIECEDROP);
			} else {
				// Stop UI from doing anything until animations are done
				gameActive = false;

				// Move the two pieces
				float t_move = 0.25f;
				movingPuzzlePiece = piece;

				piece.transform.position = new Vector3 (piece.transform.position.x, piece.transform.position.y, selectedZ);
				LeanTween.moveX (piece.gameObject, selectedPuzzlePiece.transform.position.x, t_move).setEase (LeanTweenType.easeInQuad);
				LeanTween.moveY (piece.gameObject, selectedPuzzlePiece.transform.position.y, t_move).setEase (LeanTweenType.easeInQuad);
				// Each piece slides to the other's x and y in 0.25 s, then drops back to z 0 over
				// 0.125 s after a 0.25 s delay. The motion ends at 0.375 s.
				LeanTween.moveZ (piece.gameObject, 0f, t_move / 2f).setEase (LeanTweenType.easeInQuad).setDelay (0.25f);

				LeanTween.moveX (selectedPuzzlePiece.gameObject, piece.transform.position.x, t_move).setEase (LeanTweenType.easeInQuad);
				LeanTween.moveY (selectedPuzzlePiece.gameObject, piece.transform.position.y, t_move).setEase (LeanTweenType.easeInQuad);
				LeanTween.moveZ (selectedPuzzlePiece.gameObject, 0f, t_move / 2f).setEase (LeanTweenType.easeInQuad).setDelay (0.25f);

				// start check for match timer
				Invoke ("CheckSwapResults", 0.4f);

				// Do the swap
				int existingPieceSlot = piece.GetComponent<HiddenScenesPiece> ().pieceSlot;
				piece.GetComponent<HiddenScenesPiece> ().pieceSlot = selectedPuzzlePiece.GetComponent<HiddenScenesPiece> ().pieceSlot;
				selectedPuzzlePiece.GetComponent<HiddenScenesPiece> ().pieceSlot = existingPieceSlot;
				floating = false;
				selectedPuzzlePiece.SetSelected (false);
			}
		}
	}

	/// <summary>
	/// Checks both swapped pieces and passes any correct ones to PiecesMatched. A swap that places
	/// nothing breaks the streak and rules out a perfect game.
	/// </summary>
	void CheckSwapResults () {
		gameCore.PlaySound (SoundsScenes.FX_COIN_TICK);

		if (GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_FIRSTPIECE_SWAP] == false) {
			gameCore.LogCustomEvent ("FirstPlayFunnel:FirstPieceSwap:Complete");
			GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_FIRSTPIECE_SWAP] = true;
			SaveLoad.Save ();
		}

		bool isMatch = false;
		List<HiddenScenesPiece> pieces = new List<HiddenScenesPiece> ();

		if (selectedPuzzlePiece != null) {
			// A piece is correct only in its own slot, unflipped, and at rotation index 0. At
			// mastery 1 to 3 the last two checks hold from the start.
			if ((selectedPuzzlePiece.pieceSlot == selectedPuzzlePiece.pieceId) && (selectedPuzzlePiece.flipped == false) && (selectedPuzzlePiece.targetRotationIndex == 0)) {
				pieces.Add (selectedPuzzlePiece);
				isMatch = true;
			}
		}

		if (movingPuzzlePiece != null) {
			if ((movingPuzzlePiece.pieceSlot == movingPuzzlePiece.pieceId) && (movingPuzzlePiece.flipped == false) && (movingPuzzlePiece.targetRotationIndex == 0)) {
				pieces.Add (movingPuzzlePiece);
				isMatch = true;
			}
		}

		// Input is re-enabled before PiecesMatched, because PiecesMatched can reach EndGame, which
		// turns it off again for the finished level.
		gameActive = true;
		PiecesMatched (pieces);

		// Funnel steps form an else-if chain, so a single swap logs at most one of them. The
		// second-correct event can fire only on a later match.
		if (isMatch == false) {
			matchesInARow = 0;
			perfectGame = false;
		} else if (GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_FIRST_PIECE_CORRECT] == false) {
			gameCore.LogCustomEvent ("FirstPlayFunnel:FirstPieceCorrect:Complete");
			GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_FIRST_PIECE_CORRECT] = true;
			SaveLoad.Save ();
		} else if (GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_SECOND_PIECE_CORRECT] == false) {
			gameCore.LogCustomEvent ("FirstPlayFunnel:SecondPieceCorrect:Complete");
			GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_SECOND_PIECE_CORRECT] = true;
			SaveLoad.Save ();
		}

		selectedPuzzlePiece = null;
		movingPuzzlePiece = null;
	}

	/// <summary>
	/// Runs after a flip or rotation finishes. At mastery 4 it checks only the flip and at mastery
	/// 5 only the rotation, then scores the piece and re-enables input.
	/// </summary>
	public void FlipComplete (HiddenScenesPiece piece) {
		bool isMatch = false;
		List<HiddenScenesPiece> pieces = new List<HiddenScenesPiece> ();

		if (currentMastery == 4) {
			if ((piece.pieceSlot == piece.pieceId) && (piece.flipped == false)) {
				pieces.Add (piece);
				isMatch = true;
			}
		} else if (currentMastery == 5) {
			if ((piece.pieceSlot == piece.pieceId) && (piece.targetRotationIndex == 0)) {
				pieces.Add (piece);
				isMatch = true;
			}
		}

		gameActive = true;
		PiecesMatched (pieces);
		// A different piece is unhighlighted here. The selected one stays lifted on a miss, so the
		// player can keep double tapping it.
		if (piece != selectedPuzzlePiece) {
			piece.SetSelected (false);
		}

		// On a miss the selection is kept. On a match the piece has just been hidden by
		// PiecesMatched, so the selection is dropped.
		if (isMatch == false) {
			matchesInARow = 0;
			perfectGame = false;
		} else {
			selectedPuzzlePiece = null;
			floating = false;
		}
	}

	/// <summary>
	/// Hides each matched piece behind its borderless copy, adds the base score and bonuses, and
	/// ends the game once no active piece other than id 0 is left. An empty list only re-checks
	/// nothing and never ends the game.
	/// </summary>
	void PiecesMatched (List<HiddenScenesPiece> pieces) {
		
		bool allMatched = true;

		if (pieces.Count == 0) {
			allMatched = false;
		}
		
		for (int i = 0; i < pieces.Count; i++) {
			HiddenScenesPiece piece = pieces [i];

			// Hiding the piece is what later lets the completion scan count it as placed.
			piece.gameObject.SetActive (false);

			correctPieces [piece.pieceId].SetActive (true);
			ParticleSystem newPartObj = GameObject.Instantiate (particlesMatched, correctPieces [piece.pieceId].transform.position, correctPieces [piece.pieceId].transform.rotation);
			newPartObj.transform.SetParent (correctPieces [piece.pieceId].transform);
			// The particles are attached to the correct copy and set one unit toward the camera in
			// its local space.
			newPartObj.transform.localPosition = new Vector3(0,0,-1);

			// Add Score
			gameCore.PlaySound (SoundsScenes.FX_SUCCESS);

			// Base points depend on the action: swap at mastery 1 to 3, flip at 4, rotate at 5.
			if (currentMastery < 4) {
				score += GameSettings.BASE_SWAP_SCORE;
			} else if (currentMastery == 4) {
				score += GameSettings.BASE_FLIP_SCORE;
			} else if (currentMastery == 5) {
				score += GameSettings.BASE_ROTATE_SCORE;
			}
				
			paricleCoinFirework.Play ();

			// Check for "Quick matcher"
			for (int j = 0; j < matches.Count; j++) {
				if (Time.time - matches [j] > 3) {
					matches.RemoveAt (j);
				}
			}
			matches.Add (Time.time);

			// Three matches within 3 seconds earn the speed bonus, for example matches at 10.0,
			// 11.5 and 12.8 s. The history is then cleared, so the next bonus needs three more
			// matches. MASTERY_MULTIPLIERS is indexed directly by mastery 1 to 5.
			if (matches.Count >= 3) {
				AddGameText (GameTextType.Fast, 0);
				gameCore.PlaySound (SoundsScenes.FX_SUCCESSBONUS);
				score += Mathf.RoundToInt((GameSettings.BASE_SPEED_MATCH_SCORE * GameSettings.MASTERY_MULTIPLIERS[currentMastery]));
				matches.Clear ();
			}

			// Check for streak
			matchesInARow++;

			// From the 4th match in a row, each match pays matchesInARow times the streak base
			// times the mastery multiplier, so the 5th pays five times the base. Two pieces placed
			// by one swap count as two.
			if (matchesInARow >= 4) {
				score += Mathf.RoundToInt ((matchesInARow * GameSettings.BASE_STREAK_SCORE) * GameSettings.MASTERY_MULTIPLIERS [currentMastery]);
				AddGameText (GameTextType.Streak, matchesInARow);
				gameCore.PlaySound (SoundsScenes.FX_SUCCESSBONUS);
			}

			// Check if level is complete
			allMatched = true;
			for (int j = 0; j < puzzlePieces.Length; j++) {
				GameObject go = puzzlePieces [j];
				if (go.activeSelf == true) {
					if (go.GetComponent<HiddenScenesPiece> ().pieceId != 0) {
						allMatched = false;
					}
				}
			}
		}

		if (allMatched == true) {
			EndGame ();
		}
	}

	/// <summary>
	/// Spawns a fading popup message below the middle of the engine view.
	/// </summary>
	void AddGameText (GameTextType type, int count) {
		string text = string.Empty;

		switch (type) {
		case GameTextType.Fast:
			text = "Quick Matcher!";
			break;
		case GameTextType.Streak:
			text = count.ToString () + " in a row!";
			break;
		default:
			break;
		}

		Vector3 startPos = new Vector3 (0f, -6.30f, 0f);
		GameObject newFader = GameObject.Instantiate (prefabTextFader, startPos, Quaternion.identity);
		// With worldPositionStays false, the spawn point becomes a local offset from goEngine.
		newFader.transform.SetParent (goEngine.transform, false);
		newFader.GetComponent<GameTextObject> ().ShowMessageAndFade (this, text);
	}

	/// <summary>
	/// Finishes the level. It locks input, flashes the congratulations panel, plays fireworks on a
	/// perfect game and fades in the continue panel after one second.
	/// </summary>
	void EndGame () {
		gameActive = false;

		// The alpha is zeroed before activating the panel so the tween fades it in from
		// transparent. It reaches full in 0.5 s, holds 1 s, then fades out over 1 s.
		Color bgColor = goCongratsPanel.GetComponent<Image> ().color;
		bgColor.a = 0;
		goCongratsPanel.GetComponent<Image> ().color = bgColor;

		goCongratsPanel.SetActive (true);
		LeanTween.alpha (goCongratsPanel.GetComponent<Image>().rectTransform, 1f, 0.5f).setOnComplete(FadeCongratsOut);

		// perfectGame survives only if no swap or flip ever missed. The four fireworks go off at
		// half-second steps from 0.5 to 2 s.
		if (perfectGame == true) {
			gameCore.PlaySound (SoundsScenes.FX_NEWHIGHSCORE);
			Invoke ("PlayFirework1", 0.5f);
			Invoke ("PlayFirework2", 1f);
			Invoke ("PlayFirework3", 1.5f);
			Invoke ("PlayFirework4", 2f);
		} else {
			gameCore.PlaySound (SoundsScenes.FX_LEVELCOMPLETE);
		}

		goContinuePanel.GetComponent<CanvasGroup> ().alpha = 0f;
		goContinuePanel.SetActive (true);
		Invoke ("FadeContinuePanelIn", 1f);

		if (GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_LASTPOINT_COMPLETE] == false) {
			gameCore.LogCustomEvent ("FirstPlayFunnel:LastPieceCorrect:Complete");
			GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_LASTPOINT_COMPLETE] = true;
			SaveLoad.Save ();
		}
	}

	void FadeCongratsOut () {
		LeanTween.alpha (goCongratsPanel.GetComponent<Image> ().rectTransform, 0f, 1f).setDelay (1f).setOnComplete (FadeCongratsDone);
	}

	void FadeCongratsDone () {
		goCongratsPanel.SetActive (false);
	}

	void FadeContinuePanelIn () {
		goContinuePanel.GetComponent<BasicCanvasFader> ().FadePanel (true);
	}

	/// <summary>
	/// Cancels the pending fade-in so that continuing within the first second does not fade the
	/// continue panel back in after it is dismissed.
	/// </summary>
	public void ContinueWin () {
		CancelInvoke ("FadeContinuePanelIn");
		goContinuePanel.GetComponent<BasicCanvasFader> ().FadePanel (false);
		goWinPanel.InitWinPanel ();
		goWinPanel.FadePanel (true);

		if (GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_CONTINUE_COMPLETE] == false) {
			gameCore.LogCustomEvent ("FirstPlayFunnel:ContinueClick:Complete");
			GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_CONTINUE_COMPLETE] = true;
			SaveLoad.Save ();
		}
	}

	/// <summary>
	/// Leaves the level. The level end is logged with the final score, and CleanUp then destroys
	/// the pieces.
	/// </summary>
	public void BackToMap () {
		goWinPanel.FadePanel (false);
		gameCore.BackToMap (this.classicMode);
		gameCore.LogLevelEnd (currentScene, score, currentMastery);
		CleanUp ();

		if (GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_BACKTOMAP_COMPLETE] == false) {
			gameCore.LogCustomEvent ("FirstPlayFunnel:BackToMapClick:Complete");
			GamePersistence.current.logVars [GameSettings.FIRSTPLAYFUNNEL_BACKTOMAP_COMPLETE] = true;
			SaveLoad.Save ();
		}
	}

	void PlayFirework1 () {
		firework1.Play ();
		gameCore.PlaySound (SoundsScenes.FX_FIREWORKS);
	}

	void PlayFirework2 () {
		firework2.Play ();
		gameCore.PlaySound (SoundsScenes.FX_FIREWORKS);
	}

	void PlayFirework3 () {
		firework3.Play ();
		gameCore.PlaySound (SoundsScenes.FX_FIREWORKS);
	}

	void PlayFirework4 () {
		firework4.Play ();
		gameCore.PlaySound (SoundsScenes.FX_FIREWORKS);
	}

	public void SetBGVolume (float v) {
		gameCore.SetBGVolume (v);
	}

	public void SetFXVolume (float v) {
		gameCore.SetFXVolume (v);
	}

	/// <summary>
	/// Opens the tutorial mid-game and blocks piece input while it is shown.
	/// </summary>
	public void ClickHelp () {
		gameCore.PlaySound (SoundsScenes.FX_CLICK);

		gameActive = false;
		goTutorialPanel.GetComponent<HiddenScenesTutorialPanel> ().Init ();
		goTutorialPanel.GetComponent<HiddenScenesTutorialPanel> ().FadePanel (true);
		gameCore.gameState = GameCore.GameState.Tutorial;
	}

	public void QuitHelp () {
		gameCore.PlaySound (SoundsScenes.FX_CLICK);

		goTutorialPanel.GetComponent<HiddenScenesTutorialPanel> ().FadePanel (false);
		gameActive = true;

		// Before Play was pressed, closing help shows the Play button again. gameStarted is still
		// false, so pieces stay unclickable even though gameActive is now true.
		if (gameStarted == false) {
			buttonPlay.GetComponent<Button> ().interactable = true;
			buttonPlay.GetComponent<CanvasGroup> ().alpha = 1f;
			buttonPlay.SetActive (true);
		}
        
		gameCore.gameState = GameCore.GameState.GameActive;
	}

	/// <summary>
	/// Only works while input is enabled. With no hints left it opens the out-of-hints panel;
	/// otherwise it spends one hint and starts the fade cycle that briefly shows the solved image.
	/// </summary>
	public void ClickHint () {
		if (this.gameActive) {
			gameActive = false;

			if (hintsRemaining == 0) {
				goHintsPanel.FadePanel (true);
			} else {
				hintsRemaining--;
				UpdateHintsRemainingDisplay ();
				totalHintsUsed++;
				showingHint = true;
				FadePanel (true);
			}
		}
	}

	/// <summary>
	/// Re-enables input that ClickHint turned off before opening the panel.
	/// </summary>
	public void ClickCloseOutOfHints () {
		gameActive = true;
		goHintsPanel.FadePanel (false);
	}

	public void ReplenishHints () {
		hintsRemaining = 10;
		UpdateHintsRemainingDisplay ();
	}

	/// <summary>
	/// Starts a 0.5 s fade of the hint panel in or out from a fixed start alpha. UpdatePanelFading
	/// advances it each frame from startTimePanel.
	/// </summary>
	public void FadePanel(bool fadingIn) {
		if (fadingIn) {
			this.fadePanelIn = true;
			this.currentPanelAlpha = 0f;
		} else {
			this.fadePanelOut = true;
			this.currentPanelAlpha = 1f;
		}
		goFadePanel.GetComponent<CanvasGroup> ().alpha = currentPanelAlpha;
		goFadePanel.SetActive (true);
		this.startTimePanel = Time.time;
	}

	/// <summary>
	/// Pausing is ignored while input is already off, for example mid-swap or during a hint.
	/// </summary>
	public void ClickPause () {
		if (this.gameActive == true) {
			gameActive = false;
			gameCore.gameState = GameSettings.GAME_STATE_PLAYING_PAUSED;
			goPausePanel.FadePanel (true);
		}
	}

	public void ClickClosePauseMenu () {
		this.gameActive = true;
		gameCore.gameState = GameCore.GameState.GameActive;
		goPausePanel.FadePanel (false);
	}

	/// <summary>
	/// Ends the level early through the core, then destroys this level's pieces.
	/// </summary>
	public void ClickEndGame () {
		gameCore.EndGameEarly (this.classicMode);
		goPausePanel.FadePanel (false);
		CleanUp ();
	}

	public void SliderBG () {
		gameCore.SetBGVolume (goPausePanel.sliderBG.value);
	}

	public void SliderFX () {
		gameCore.SetFXVolume (goPausePanel.sliderFX.value);
	}

	/// <summary>
	/// Debug panel actions: add score, force the win, or rebuild the level one scene or mastery
	/// step away, within scenes 0 to levels.Length - 1 and mastery 1 to 5.
	/// </summary>
	public void DebugThing (int thing) {
		Debug.Log ("Do Debug: " + thing);
		switch (thing) {
		case 0:
			score += 1000;
			gameCore.PlaySound (SoundsScenes.FX_TAP);
			break;
		case 1:
			score += 5000;
			gameCore.PlaySound (SoundsScenes.FX_TAP);
			break;
		case 2:
			EndGame ();
			break;
		case 3:
			if (currentScene > 0) {
				CleanUp ();
				InitializeLevel (currentScene - 1, currentMastery, this.classicMode);
			}
			break;
		case 4:
			if (currentScene < GamePersistence.current.levels.Length - 1) {
				CleanUp ();
				InitializeLevel (currentScene + 1, currentMastery, this.classicMode);
			}
			break;
		case 5:
			goDebugPanel.SetActive (false);
			break;
		case 6:
			if (currentMastery > 1) {
				CleanUp ();
				InitializeLevel (currentScene, currentMastery - 1, this.classicMode);
			}
			break;
		case 7:
			if (currentMastery < 5) {
				CleanUp ();
				InitializeLevel (currentScene, currentMastery + 1, this.classicMode);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Sizes the image area from the camera view and picks piece count, depth, selection offsets,
	/// rotation count and layout from mastery and scene.
	/// </summary>
	void InitializeLayout () {
		// Projects the screen's top-right corner at depth 10 into the world. Doubling it gives
		// full width and height, and the height is cut to 90%.
		Vector3 screenTopRight = engineCamera.ScreenToWorldPoint (new Vector3(Screen.width, Screen.height, 10f));
		this.imageWidth = screenTopRight.x * 2f;
		this.imageHeight = screenTopRight.y * 2f * heightPercentage;

		// The puzzle root goes to the negated corner, the bottom-left of a view centred on the
		// origin.
		goPuzzle.transform.position = new Vector3 (-1f * screenTopRight.x, -1f * screenTopRight.y, 0f);

		heightRatio = imageHeight / imageWidth;
		forceSquare = false;

		// The layout cycles by scene number: remainder 0 gives squares, 1 diamonds and 2 hexagons.
		// For example, scene 7 gives remainder 1, a diamond layout.
		int remainder = currentScene % 3;

		switch (this.currentMastery) {
		case 1:
			this.piecesPerRow = 4;
			this.pieceDepth = 0.4f;
			this.selectedZ = -1f;
			this.selectedParticlesZ = 0.5f;
			this.selectedParticleScale = 2f;
			break;
		case 2:
			this.piecesPerRow = 6;
			this.pieceDepth = 0.2f;
			this.selectedZ = -0.5f;
			this.selectedParticlesZ = 0.3f;
			this.selectedParticleScale = 1.5f;
			// Mastery 2 and 3 give more hints than the 3 set in InitializeLevel; other masteries
			// keep 3.
			hintsRemaining = 5;
			break;
		case 3:
			this.piecesPerRow = 8;
			this.pieceDepth = 0.2f;
			this.selectedZ = -0.5f;
			this.selectedParticlesZ = 0.3f;
			this.selectedParticleScale = 1.5f;
			hintsRemaining = 10;
			break;
		case 4:
			this.piecesPerRow = 6;
			this.pieceDepth = 0.2f;
			this.selectedZ = -0.5f;
			this.selectedParticlesZ = 0.3f;
			this.selectedParticleScale = 1.5f;
			break;
		case 5:
			this.piecesPerRow = 6;
			this.pieceDepth = 0.2f;
			this.selectedZ = -0.5f;
			this.selectedParticlesZ = 0.3f;
			this.selectedParticleScale = 1.5f;
			this.forceSquare = true;
			// Mastery 5 never uses hexagons: a hexagon scene falls back to diamonds with 4
			// rotations.
			if (remainder == 2) {
				remainder = 1;
			}
			break;
		}

		switch (remainder) {
		case 1:
			this.currentLayout = GameSettings.LayoutType.Diamond;
			maxRotations = 4;
			break;
		case 2:
			this.currentLayout = GameSettings.LayoutType.Hexagonal;
			// Hexagon rows are shorter: 6 becomes 4 and 8 becomes 6, while 4 or fewer becomes 3.
			if (this.piecesPerRow > 4) {
				this.piecesPerRow -= 2;
			} else {
				piecesPerRow = 3;
			}
			maxRotations = 6;
			break;
		default:
			this.currentLayout = GameSettings.LayoutType.Square;
			maxRotations = 4;
			break;
		}
	}

	/// <summary>
	/// Builds the shape factory for the chosen layout, then makes the playable pieces and their
	/// borderless correct-position copies through one piece factory.
	/// </summary>
	void CreatePieces () {
		Debug.Log("Create pieces for level " + currentScene + " mastery: " + currentMastery);

		IShapeFactory shapeFactory;

		switch (currentLayout) {
			case GameSettings.LayoutType.Hexagonal:
				shapeFactory = new HexagonShapeFactory (this.piecesPerRow);
				(shapeFactory as HexagonShapeFactory).forceSquare = this.forceSquare;
				(shapeFactory as HexagonShapeFactory).heightRatio = this.heightRatio;

				// Hexagon height modifiers are set only for masteries 1 to 3. Mastery 4 leaves the
				// factory default, and mastery 5 never reaches this branch.
				switch (currentMastery) {
					case 1:
						(shapeFactory as HexagonShapeFactory).heightModifier = 1.44f;
						break;
					case 2:
						(shapeFactory as HexagonShapeFactory).heightModifier = 1.39f;
						break;
					case 3:
						(shapeFactory as HexagonShapeFactory).heightModifier = 1.39f;
						break;
				}
				break;
			case GameSettings.LayoutType.Square:
				shapeFactory = new SquareShapeFactory (this.piecesPerRow);
				(shapeFactory as SquareShapeFactory).forceSquare = this.forceSquare;
				(shapeFactory as SquareShapeFactory).heightRatio = this.heightRatio;
				break;
			default:
				shapeFactory = new DiamondShapeFactory (this.piecesPerRow);
				(shapeFactory as DiamondShapeFactory).forceSquare = this.forceSquare;
				(shapeFactory as DiamondShapeFactory).heightRatio = this.heightRatio;
				break;
		}

		ShapeFactoryDebugger.DebugDrawShapeFactory (shapeFactory, imageWidth, imageHeight, goPuzzle.transform.position);

		HiddenScenesPieceFactory puzzleFactory = new HiddenScenesPieceFactory ();
		puzzleFactory.gameLogic = this;
		puzzleFactory.Initialize (shapeFactory, pieceDepth, imageWidth, imageHeight, this.pieceMaterials, goPuzzle.transform);
		this.puzzlePieces = puzzleFactory.CreatePieces ();

		// hideBevel is switched on only after the bevelled pieces exist, so the same shape factory
		// given to Initialize then makes the borderless copies.
		switch (currentLayout) {
		case GameSettings.LayoutType.Hexagonal:
			(shapeFactory as HexagonShapeFactory).hideBevel = true;
			break;
		case GameSettings.LayoutType.Square:
			(shapeFactory as SquareShapeFactory).hideBevel = true;
			break;
		default:
			(shapeFactory as DiamondShapeFactory).hideBevel = true;
			break;
		}

		this.correctPieces = puzzleFactory.CreateBorderlessPieces ();
	}

	/// <summary>
	/// Shuffles in place and returns the same array. Random.Range with int bounds excludes the
	/// upper bound, so rnd is always below i and every element swaps with an earlier one. This is
	/// Sattolo's shuffle, which yields one cycle, so with two or more entries no value stays where
	/// it started.
	/// </summary>
	int[] ShuffleArray (int[] in_array) {
		for (int i = in_array.Length - 1; i > 0; i--) {
			int rnd = Random.Range (0, i);
			int tmp = in_array [i];
			in_array [i] = in_array [rnd];
			in_array [rnd] = tmp;
		}
		return in_array;
	}

	/// <summary>
	/// Destroys this level's piece objects and drops the material references. It needs CreatePieces
	/// to have run, because it loops over puzzlePieces and correctPieces.
	/// </summary>
	void CleanUp () {
		this.floating = false;
		GameObject go;

		for (int i = 0; i < puzzlePieces.Length; i++) {
			go = puzzlePieces [i];
			Destroy (go);
		}

		for (int i = 0; i < correctPieces.Length; i++) {
			go = correctPieces [i];
			Destroy (go);
		}

		puzzlePieces = null;
		correctPieces = null;

		gameCore.RemoveLiveCameras ();

		for (int i = 0; i < pieceMaterials.Length; i++) {
			pieceMaterials [i] = null;
		}
		pieceMaterials = null;
	}
		
	/// <summary>
	/// Called when the shuffle tween completes; from here pieces accept clicks.
	/// </summary>
	void ActivateGame () {
		this.gameActive = true;
		this.gameStarted = true;
	}

	/// <summary>
	/// Zero hints shows the out-of-hints label instead of a count.
	/// </summary>
	void UpdateHintsRemainingDisplay () {
		if (hintsRemaining == 0) {
			hintText.GetComponent<TextMeshProUGUI> ().SetText ("Free Hints!");
		} else {
			hintText.GetComponent<TextMeshProUGUI> ().SetText ("Hint (" + hintsRemaining + ")");
		}
	}

	/// <summary>
	/// Star i is lit when mastery is at least i + 1, so mastery 3 lights the first three stars.
	/// </summary>
	void UpdateMasteryDisplay () {
		for (int i = 0; i < stars.Length; i++) {
			GameObject star = stars [i];
			if (currentMastery >= i + 1) {
				star.SetActive (true);
			} else {
				star.SetActive (false);
			}
		}
	}

	/// <summary>
	/// The shown score climbs 10 per step toward the real score and is capped so it never
	/// overshoots. Going from 0 to 1000 takes 100 steps, about 1.7 s at 60 fps.
	/// </summary>
	void UpdateScoreTimer () {
		if (score > currentScoreDisplayed) {
			currentScoreDisplayed += 10;
			if (currentScoreDisplayed > score) {
				currentScoreDisplayed = score;
			}
			SetScoreText (currentScoreDisplayed);
		}
	}

	/// <summary>
	/// Pads to seven digits with leading zeros, so 1234 shows as 0001234. Longer numbers are left
	/// unpadded.
	/// </summary>
	void SetScoreText (int displayScore) {
		string text = displayScore.ToString();
		for (int i = text.Length; i < 7; i++) {
			text = "0" + text;
		}
		coinsText.GetComponent<TextMeshProUGUI> ().SetText (text);
	}

	/// <summary>
	/// Drives the hint cycle. Fade in, swap which pieces show while the panel is opaque, fade out,
	/// and during a hint wait 3 s before BackToGame repeats the cycle to restore the board.
	/// </summary>
	void UpdatePanelFading() {
		if (fadePanelIn == true) {
			tPanel = (Time.time - startTimePanel) / fadeSecondsPanel;
			currentPanelAlpha = Mathf.Lerp (0f, 1f, tPanel);
			goFadePanel.GetComponent<CanvasGroup> ().alpha = currentPanelAlpha;

			if (currentPanelAlpha >= 1f) {
				this.fadePanelIn = false;

				// During a hint every piece from index 1 is replaced by its borderless copy, so
				// the whole picture shows solved.
				if (showingHint == true) {
					for (int i = 1; i < puzzlePieces.Length; i++) {
						puzzlePieces [i].SetActive (false);
						correctPieces [i].SetActive (true);
					}
				} else {
					// After the hint the board is rebuilt from slot data. Correct pieces keep
					// their copies, and every other piece comes back.
					for (int i = 1; i < puzzlePieces.Length; i++) {
						if (puzzlePieces [i].GetComponent<HiddenScenesPiece> ().pieceId == puzzlePieces [i].GetComponent<HiddenScenesPiece> ().pieceSlot) {
							puzzlePieces [i].SetActive (false);
							correctPieces [i].SetActive (true);
						} else {
							puzzlePieces [i].SetActive (true);	
							correctPieces [i].SetActive (false);					
						}
					}
				}

				// Fading out starts as soon as the panel is fully opaque, so the swap is hidden
				// behind it.
				FadePanel (false);
			}
		}

		if (fadePanelOut == true) {
			tPanel = (Time.time - startTimePanel) / fadeSecondsPanel;
			currentPanelAlpha = Mathf.Lerp (1f, 0f, tPanel);
			goFadePanel.GetComponent<CanvasGroup> ().alpha = currentPanelAlpha;

			if (currentPanelAlpha <= 0f) {
				this.fadePanelOut = false;
				goFadePanel.SetActive (false);

				// The first fade-out of a hint leaves the solved image up for 3 s. The second one,
				// after BackToGame clears showingHint, re-enables input.
				if (showingHint == true) {
					Invoke ("BackToGame", 3f);
				} else {
					gameActive = true;
				}
			}
		}
	}

	/// <summary>
	/// Clears the hint flag before fading in, so the next opaque moment restores the real board.
	/// </summary>
	void BackToGame () {
		showingHint = false;
		FadePanel (true);
	}
}
