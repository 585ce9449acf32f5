/*
 * Stretches the sprite, and its box collider if present, to cover the UI camera's view. It does
 * this at start and again whenever LateUpdate sees a change in screen size, full-screen mode or
 * the camera's orthographic size. Each axis can be fitted or left at the sprite's size.
 */
using UnityEngine;
 
 
 
[RequireComponent(typeof(SpriteRoot))]
public class FitToScreen : MonoBehaviour
{
	public bool m_FitX = true;
	public bool m_FitY = true;
	
	protected SpriteRoot _sprite;
	protected BoxCollider _collider;
	protected Camera _uiCamera;
	
	/// <summary>
	/// Last seen screen values, compared every LateUpdate so that resizing happens only on change.
	/// </summary>
	protected Vector2 _screenSize;
	protected bool _fullScreen;
	protected float _orthographicSize;
	
	void Awake()
	{
		_sprite = GetComponent(typeof(SpriteRoot)) as SpriteRoot;
		_collider = GetComponent<BoxCollider>();
	}
	
	void Start()
	{
		_screenSize = new Vector2(Screen.width, Screen.height);
		_fullScreen = Screen.fullScreen;
		
		if(CheckCamera())
		{
			_orthographicSize = _uiCamera.orthographicSize;
			ResizeSprite();
		}
	}
	
	void LateUpdate()
	{
		if(!CheckCamera()) {
			return;
		}
		if(Screen.width != _screenSize.x ||
			  Screen.height != _screenSize.y ||
			  Screen.fullScreen != _fullScreen ||
			_orthographicSize != _uiCamera.orthographicSize)
		{
			_screenSize = new Vector2(Screen.width, Screen.height);
			_fullScreen = Screen.fullScreen;
			_orthographicSize = _uiCamera.orthographicSize;
			ResizeSprite();
		}
	}
	
	void ResizeSprite()
	{
		Vector3 posVec = this._sprite.transform.position;

		// grab max value dimensions
		Vector3 worldPos2 = _uiCamera.ScreenToWorldPoint(new Vector3(Screen.width + 10, Screen.height + 10, posVec.z));

		_sprite.transform.position = posVec;

		float width = m_FitX ? worldPos2.x * 2 : _sprite.width;
		float height = m_FitY ? worldPos2.y * 2 : _sprite.height;

		_sprite.SetSize(width, height);

		Vector3 size;

		if (null != _collider)
		{
			size = _collider.size;
			size.x = width;
			size.y = height;
			_collider.size = size;
		}
	}
	
	bool CheckCamera()
	{
		if(null == _uiCamera) {
			// The camera is looked up lazily. Until the UIManager exists and has a UI camera, no
			// resizing happens.
			_uiCamera = UIManager.Exists() && UIManager.instance.uiCameras.Length > 0 ? UIManager.instance.uiCameras[0].camera : null;
		}
		return null != _uiCamera;
	}
}
