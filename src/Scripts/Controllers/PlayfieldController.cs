/*
 * Maps layouts made for a 1920×1080 screen onto the current one and bounds the play area. The
 * scale factors are the screen size over the reference size. The world corners come from the main
 * camera, and the margins are scaled by the same factors.
 */
using UnityEngine;

public class PlayfieldController : UnitySingleton<PlayfieldController> {
	
	// the screen the scenes are laid out for
	private const float REFERENCE_WIDTH = 1920.0f;
	private const float REFERENCE_HEIGHT = 1080.0f;
	
	[SerializeField]
	[Tooltip("Margin of the play area from the screen's left and right edges, in reference pixels.")]
	private float widthAdjust = 20.0f;
	[SerializeField]
	[Tooltip("Margin of the play area from the screen's top and bottom edges, in reference pixels.")]
	private float heightAdjust = 20.0f;
	
	public float WidthScale {
		// For example, a 1280-wide screen gives 1280 / 1920 ≈ 0.667.
		get { return Screen.width / REFERENCE_WIDTH; }
	}
	
	public float HeightScale {
		get { return Screen.height / REFERENCE_HEIGHT; }
	}
	
	public float WidthAdjust {
		get { return this.widthAdjust; }
	}
	
	public float HeightAdjust {
		get { return this.heightAdjust; }
	}
	
	public Vector3 BottomLeft {
		get { return Camera.main.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f)); }
	}
	
	public Vector3 TopRight {
		get { return Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0.0f)); }
	}
	
	public bool IsInsidePlayArea(Vector3 position) {
		// Each margin is inset from the matching world edge. At a width scale of 1.5, the 20
		// reference margin becomes 30 on each side.
		return position.x >= BottomLeft.x + this.widthAdjust * WidthScale && position.x <= TopRight.x - this.widthAdjust * WidthScale &&
			position.y >= BottomLeft.y + this.heightAdjust * HeightScale && position.y <= TopRight.y - this.heightAdjust * HeightScale;
	}
	
	/// <summary>
	/// A position laid out on the reference screen, on this screen.
	/// </summary>
	public Vector3 AdjustScalePosition(Vector3 position) {
		return new Vector3(position.x * WidthScale, position.y * HeightScale, position.z);
	}
	
	public Vector3 AdjustScaleSize(Vector3 scale) {
		// Uses the width scale only, so a size keeps its proportions on screens of another aspect
		// ratio.
		return scale * WidthScale;
	}
	
	public Vector3 AdjustScaleSizeInverse(Vector3 scale) {
		return scale / WidthScale;
	}
}
