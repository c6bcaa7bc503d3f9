/*
 * Wraps Unity's legacy Input class in static queries, so gameplay code asks for actions rather
 * than keys. Each direction accepts both an arrow key and its WASD key, and the pointer queries
 * use mouse button 0. The plain "Key" methods are true for every frame the key is held, while the
 * "Down" methods are true only on the frame the key is first pressed.
 */
using UnityEngine;

public class GameInputManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Start, so it stays null until this component's Start has run; the query methods
	/// are static and never read it.
	/// </summary>
	public static GameInputManager instance; 

	void Start(){
		instance = this; 
	}

	public static bool GetEscape()
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}

	public static bool GetKeyJump()
	{
		return Input.GetKey(KeyCode.Space); 
	}

	public static bool GetKeyForward()
	{
		if(Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) return true; 
		return false; 
	}

	public static bool GetKeyBack()
	{
		if(Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) return true; 
		return false; 
	}

	public static bool GetKeyLeft()
	{
		if(Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) return true; 
		return false; 
	}

	public static bool GetKeyRight()
	{
		if(Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) return true; 
		return false; 
	}

	public static bool GetKeyLeftDown()
	{
		if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A)) return true; 
		return false; 
	}

	public static bool GetKeyRightDown()
	{
		if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D)) return true; 
		return false; 
	}

	public static bool GetAnyKeyDown()
	{
		return Input.anyKeyDown; 
	}

	public static bool GetPointerUp(){
		return Input.GetMouseButtonUp (0); 
	}

	public static bool GetPointerDown(){
		return Input.GetMouseButtonDown (0); 
	}

	public static bool GetPointerButton(){
		return Input.GetMouseButton(0); 
	}

	public static float GetPointerAxisX(){
		return Input.GetAxis("Mouse X");
	}

	public static float GetPointerAxisY(){
		return Input.GetAxis("Mouse Y");
	}

	public static Vector2 GetPointerPosition(){
		return Input.mousePosition; 
	}

}
