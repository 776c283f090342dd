using UnityEngine;

/// <summary>
/// Also runs OnGUI in the editor outside Play mode.
/// </summary>
[ExecuteInEditMode]
public class Radar : MonoBehaviour
{
	public enum RadarLocationValues
	{
		TopLeft = 0,
		TopCenter = 1,
		TopRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		BottomLeft = 6,
		BottomCenter = 7,
		BottomRight = 8,
		Custom = 9
	}
	
	// Radar textures declared.
	public Texture radarBackground;
	public Texture compassBackground;
	public Texture blip;
	public Texture blipChasing;
	
	// Declare the target object, usually it is the player.
	public Transform centerObject;
	public RadarLocationValues radarLocation;
	
	// Blip size.
	public Vector2 blipSize = new Vector2 (4, 4);
	
	// Scale value for maps with huge scale numbers.
	public float mapScale = 0.3f;
	
	// Percent value of map size against the screen resolution.
	public float mapSizePercent = 15;
	
	// Whether to detect AIScript from enemies.
	public bool checkAIScript = true;
	public string enemyTag = "Enemy";
	
	// Map size calculated from percent.
	private float mapSize;
	
	// Resulting map center point is calculated inside SetMapLocation(), 
	// you can use this value if you needed the value along the project.
	// For the custom value, you must input within the mapCenterCustom variable.
	public Vector2 mapCenterCustom = new Vector2(128, 128);
	private Vector2 mapCenter;
	
	// Blip resources.
	private float guiRatioX;
	private float guiRatioY;

	/// <summary>
	/// Layout is done in an 800x480 reference space and scaled to the real screen through
	/// GUI.matrix.
	/// </summary>
	private int sizegui = 1;
	private int Screen_width = 800;
	private int Screen_height = 480;
	
	private float sWidth;
	private float sHeight;
	
	private Vector3 GUIsF;
    
	////
	/// Start() is called when the game starts.
	///
	
	void Start ()
	{
		// Call SetMapLocation() function from initialization.
		SetMapLocation ();
		
		sWidth = Screen.width;
		sHeight = Screen.height;
		// Computed once in Start. For example, a 1600x960 screen gives ratios of 2 and 2.
		guiRatioX = sWidth / Screen_width * sizegui;
		guiRatioY = sHeight / Screen_height * sizegui;
		
		GUIsF = new Vector3 (guiRatioX, guiRatioY, 1);
		StaticManager.getInstance();
	}
	
	////
	/// This part calculates the positions of radar components everytime this GUI function is called.
	///

	private void OnGUI ()
	{
		// Keep the aspect ratio in check when playing. Live editing of the resolution is not guaranteed.
		GUI.matrix = Matrix4x4.TRS (new Vector3 (GUIsF.x, GUIsF.y, 0), Quaternion.identity, GUIsF);
		
		// First, draw the background of the minimap, which represents the absolute front.
		GUI.DrawTexture (new Rect (mapCenter.x - mapSize / 2, mapCenter.y - mapSize / 2, mapSize, mapSize), radarBackground);
		
		// Next, draw the blips onto the radar background.
		DrawBlipsForEnemies ();
		
		// Then, rotate the compass background image assigned as compassBackground, so that it will remain true to the lonely arrow pointing to the absolute north.
		// Rotating the GUI based on the [object name].eulerAngles.[x/y/z direction]
		
		GUIUtility.RotateAroundPivot ((-centerObject.eulerAngles.y + 90) % 360, GUI.matrix * mapCenter);
		
		// Draw the compass background.
		GUI.DrawTexture (new Rect (mapCenter.x - mapSize / 2, mapCenter.y - mapSize / 2, mapSize, mapSize), compassBackground);
	}
	
	////
	/// Draw a single blip at the position of the target.
	///
	
	private void DrawBlip (GameObject go, Texture aTexture)
	{
		// Find the direction to the target from the center, which will determine the position of the blip.
		Vector3 centerPos = centerObject.position;
		Vector3 targetPos = go.transform.position;
		float distanceToTarget = Vector3.Distance (centerPos, targetPos);
		
		// Calculate the x and z positions from the map
		float relativeX = centerPos.x - targetPos.x;
		// This is the offset from the target to the player, that is, player minus target.
		float relativeZ = centerPos.z - targetPos.z;
		
		// Subtracting the player's yaw places blips relative to the direction the player faces.
		float mapAngle = Mathf.Atan2 (relativeX, relativeZ) * Mathf.Rad2Deg - 270 - centerObject.eulerAngles.y;
		
		// Calculate projected postions for the map. The distance is scaled so that the farthest
		// drawn target, mapSize × 2 × mapScale away, lands on the rim, mapSize / 2 from the centre.
		float mapDistance = distanceToTarget / (4 * mapScale);
		float posOnMapX = mapDistance * Mathf.Cos (mapAngle * Mathf.Deg2Rad);
		float posOnMapZ = mapDistance * Mathf.Sin (mapAngle * Mathf.Deg2Rad);
		
		// With the defaults, mapSize is 120, so only targets within 120 × 2 × 0.3 = 72 world units
		// are drawn.
		if (distanceToTarget <= mapSize * 2 * mapScale) {
			GUI.DrawTexture (new Rect (mapCenter.x + posOnMapX - blipSize.x / 2, mapCenter.y + posOnMapZ - blipSize.y / 2, blipSize.x, blipSize.y), aTexture);
		}
	}
	
	private void DrawBlipsForEnemies ()
	{
		// Caches target list
		//Can replace with any other shorter method as needed, using FindGameObjectsWithTag() method is not efficient,
		//SphereCollider Events are an optional choice that can be changed. (OnTriggerEnter/OnTriggerExit)
		GameObject[] blipTargets = GameObject.FindGameObjectsWithTag (enemyTag);
		
// 		Note: Please make sure that you assigned the "Enemy" tag to the target to detect.
//      When dealing with huge loads of the target list, using an array of the target itself (by modifying "enemyTag" variable) or
//		using a new list (or array) and cache it can provide better performance.
		foreach (GameObject go in blipTargets) {
			// Default texture for the canvas
			Texture myblipTexture = blip;
			// When checkAIScript is true, every target uses blipChasing. blip is used only when it
			// is false.
			if (checkAIScript == true) {
				// Make the blip represent them.
				myblipTexture = blipChasing;
			}
			DrawBlip (go, myblipTexture);
		}
	}
	
	////
	/// Set the radar map location down to single point (X, Y)
	///
	
	private void SetMapLocation ()
	{
		// Based on the reference width, not Screen.width. For example, 800 × 15 / 100 = 120.
		mapSize = Screen_width * mapSizePercent / 100;
		
		// Set the rectangle position accordingly when the radarLocation variable has been changed.
		if (radarLocation == RadarLocationValues.TopLeft) {
			mapCenter = new Vector2 (mapSize / 2, mapSize / 2);
		} else if (radarLocation == RadarLocationValues.TopCenter) {
			mapCenter = new Vector2 (Screen_width / 2, mapSize / 2);
		} else if (radarLocation == RadarLocationValues.TopRight) {
			mapCenter = new Vector2 (Screen_width - mapSize / 2, mapSize / 2);
		} else if (radarLocation == RadarLocationValues.MiddleLeft) {
			mapCenter = new Vector2 (mapSize / 2, Screen_height / 2);
		} else if (radarLocation == RadarLocationValues.MiddleCenter) {
			mapCenter = new Vector2 (Screen_width / 2, Screen_height / 2);
		} else if (radarLocation == RadarLocationValues.MiddleRight) {
			mapCenter = new Vector2 (Screen_width - mapSize / 2, Screen_height / 2);
		} else if (radarLocation == RadarLocationValues.BottomLeft) {
			mapCenter = new Vector2 (mapSize / 2, Screen_height - mapSize / 2);
		} else if (radarLocation == RadarLocationValues.BottomCenter) {
			mapCenter = new Vector2 (Screen_width / 2, Screen_height - mapSize / 2);
		} else if (radarLocation == RadarLocationValues.BottomRight) {
			// In reference units, for example (800 − 60, 480 − 60) = (740, 420) with the default
			// size.
			mapCenter = new Vector2 (Screen_width - mapSize / 2, Screen_height - mapSize / 2);
		} else if (radarLocation == RadarLocationValues.Custom) {
			mapCenter = mapCenterCustom;
		}
	}
}
