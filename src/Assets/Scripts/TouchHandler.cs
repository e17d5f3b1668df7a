/*
 * Turns mouse presses into scrolling and taps for the level map, the classic and gallery grids,
 * and the active puzzle. The game state picks the camera and, on the menu screens, the holder to
 * scroll, with its Y bounds taken from the config; in any other state the press is dropped. A
 * press that starts over UI is ignored. One that moves past the threshold scrolls the holder, and
 * one that never does is a tap: a raycast finds what was hit, and the tap goes to the model for
 * the current state.
 */
using UnityEngine;

public class TouchHandler {

	public GameCore gameCore;

	// screen pixels a press may move and still be a tap
	private const float DRAG_THRESHOLD = 20f;

	/// <summary>
	/// touching and dragging last from press to release across calls; touchStart is in screen
	/// pixels, and lastWorldPoint is the previous frame's world point.
	/// </summary>
	private bool touching;
	private bool dragging;
	private Vector3 touchStart;
	private Vector3 lastWorldPoint;

	public void HandleTouches() {
		BaseGameConfig config = gameCore.gameConfig;
		Camera camera = gameCore.cameraMenu;
		GameObject holder = null;
		float minY = 0f;
		float maxY = 0f;

		switch (gameCore.gameState) {
			case GameCore.GameState.GameActive:
				camera = gameCore.cameraEngine;
				break;
			case GameSettings.GAME_STATE_LEVEL_SELECT:
				holder = config.goMapHolder;
				minY = config.mapMinY;
				maxY = config.mapMaxY;
				break;
			case Constants.STATE_CLASSIC_CHOOSE_LEVEL:
				holder = config.goClassicModeLevelHolder;
				minY = config.classicMapMinY;
				maxY = config.classicMapMaxY;
				break;
			case Constants.STATE_GALLERY_MULTIVIEW:
				holder = config.goGalleryLevelHolder;
				minY = config.galleryMapMinY;
				maxY = config.galleryMapMaxY;
				break;
			default:
				touching = false;
				// Clearing it here means a press held through a state change does not scroll or
				// tap once the state comes back.
				return;
		}

		if (Input.GetMouseButtonDown(0)) {
			// Tracks the press only if it did not start over a UI object, so button presses on the
			// canvases neither scroll nor tap the world.
			touching = !GameSettings.IsPointerOverUIObject();
			dragging = false;
			touchStart = Input.mousePosition;
			lastWorldPoint = camera.ScreenToWorldPoint(Input.mousePosition);
		}

		if (!touching) {
			return;
		}

		if (Input.GetMouseButton(0)) {
			// Measured from the press point, not per frame, so a slow drift that adds up to 21
			// pixels still makes a drag. Once set, dragging stays true until the next press.
			if ((Input.mousePosition - touchStart).magnitude > DRAG_THRESHOLD) {
				dragging = true;
			}

			if (dragging && holder != null) {
				// the holder follows the finger up or down, within its bounds
				Vector3 worldPoint = camera.ScreenToWorldPoint(Input.mousePosition);
				Vector3 position = holder.transform.position;
				// Moves by the world-space change since the last frame, so the content follows the
				// pointer: a pointer 0.5 units lower drops the holder 0.5, but never below minY or
				// above maxY.
				position.y = Mathf.Clamp(position.y + worldPoint.y - lastWorldPoint.y, minY, maxY);
				holder.transform.position = position;
				lastWorldPoint = worldPoint;

				// With mapSize 20, a holder 5 units below mapMaxY gives ceil(0.25) = 1, and 25
				// units below gives 2.
				if (holder == config.goMapHolder) {
					// map 1 shows at mapMaxY, each map further down by mapSize
					config.UpdateCurrentMap(Mathf.CeilToInt((config.mapMaxY - position.y) / config.mapSize));
				}
			}
		}

		if (Input.GetMouseButtonUp(0)) {
			touching = false;

			RaycastHit hit;
			// Physics.Raycast hits only 3D colliders, like the box colliders on the tappable
			// sprites. A release after a drag is never a tap.
			if (!dragging && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit)) {
				GameObject go = hit.collider.gameObject;

				switch (gameCore.gameState) {
					case GameCore.GameState.GameActive:
						if (go.GetComponent<HiddenScenesPiece>() != null) {
							gameCore.modelHiddenScenes.PieceClicked(go.GetComponent<HiddenScenesPiece>());
						}
						break;
					case GameSettings.GAME_STATE_LEVEL_SELECT:
						// a holder, gate or chest that allows no clicks (art not loaded, opened) takes no tap
						GameMenuLevelHolder level = go.GetComponent<GameMenuLevelHolder>();
						MapLock mapLock = go.GetComponent<MapLock>();
						SuperChest chest = go.GetComponent<SuperChest>();
						if (level != null && level.allowClicks) {
							gameCore.modelMenu.ClickLevel(level);
						}
						else if (mapLock != null && mapLock.allowClicks) {
							gameCore.modelMenu.MapLockClicked(mapLock.lockIndex);
						}
						else if (chest != null && chest.allowClicks) {
							gameCore.modelMenu.SuperChestClicked(chest.chestIndex);
						}
						break;
					case Constants.STATE_CLASSIC_CHOOSE_LEVEL:
						if (go.GetComponent<ClassicModeLevelHolder>() != null) {
							gameCore.modelClassicMode.ClickLevel(go.GetComponent<ClassicModeLevelHolder>());
						}
						break;
					case Constants.STATE_GALLERY_MULTIVIEW:
						if (go.GetComponent<GalleryItemHolder>() != null) {
							gameCore.modelGallery.ClickGalleryItem(go.GetComponent<GalleryItemHolder>().levelModel);
						}
						break;
				}
			}
		}
	}
}
