using UnityEngine;

/// <summary>
/// This component rescales the object to keep the right proportions of a given texture
/// </summary>
public class KeepProportions : MonoBehaviour
{
	/// <summary>
	/// If true, gameobject will be recentered based on the provided pivot
	/// </summary>
	[Tooltip("If true, gameobject will be recentered based on the provided pivot")]
	[SerializeField]
	protected bool _recenter = true;

	/// <summary>
	/// Pivot of the gameobject relative to the graphics, (0,0) means lower-left corner, (1,1) means upper-right corner. For example, a plane mesh has its pivot in (0,1), so upper-left corner
	/// </summary>
	[Tooltip("Pivot of the gameobject relative to the graphics, (0,0) means lower-left corner, (1,1) means upper-right corner. For example, a plane mesh has its pivot in (0,1), so upper-left corner")]
	[SerializeField]
	protected Vector2 _pivot = new Vector2(0, 1);

	/// <summary>
	/// If true, Y is considered to be the height, otherwise Z is considered to be the height
	/// </summary>
	[Tooltip("If true, Y is considered to be the height, otherwise Z is considered to be the height")]
	[SerializeField]
	protected bool _yIsHeight = false;
	
	protected Vector3 _originalScale;
	protected Vector3 _originalPosition;
	protected Vector3 _originalLossyScale;
	protected bool _init = false;
	
	/// <summary>
	/// Initializes some saved properties based on the object current state
	/// </summary>
	protected void Initialize()
	{
		_originalScale = transform.localScale;
		_originalPosition = transform.localPosition;
		_originalLossyScale = transform.lossyScale;
		
		_init = true;
	}
	
	/// <summary>
	/// Refreshes the object proportions
	/// </summary>
	/// <param name="texture">Texture.</param>
	public void RefreshProportions(Texture texture)
	{
		if( !_init ) //Initialize at the first call, so we are sure the object has been initialized properly and position is no 0.
			Initialize();
		
		//Texture info
		float textureWidth = texture.width;
		float textureHeight = texture.height;
		
		//Mesh/Object info
		float meshWidth = _originalScale.x;
		float meshHeight = (_yIsHeight?_originalScale.y:_originalScale.z);
		
		//Local Parent info
		float localParentWidth = _originalLossyScale.x;
		float localParentHeight = (_yIsHeight?_originalLossyScale.y:_originalLossyScale.z);
		bool parentHasBeenRescaled = transform.localScale != transform.lossyScale;

		//Computation
		float ratio = localParentWidth / localParentHeight;
		float textRatio = textureWidth / textureHeight;

		//Do some crazy computation to keep the right proportions
		float multiplicationValue = 1;
		Vector3 scaleProportionned = new Vector2(textureWidth * multiplicationValue, textureHeight * multiplicationValue);
		if(textRatio > ratio) //Based on the width
		{
			multiplicationValue = localParentWidth / textureWidth;
			scaleProportionned = new Vector2( meshWidth, textureHeight * multiplicationValue / (parentHasBeenRescaled?localParentHeight:1));
		}
		else //Based on the height
		{
			multiplicationValue = localParentHeight / textureHeight;
			scaleProportionned = new Vector2(textureWidth * multiplicationValue / (parentHasBeenRescaled?localParentWidth:1), meshHeight);
		}
		
		//Pivot, based on the right mesh size
		Vector2 meshSize = new Vector2(meshWidth / 2f, meshHeight / 2f);
		Vector2 localTextureSize = new Vector2(scaleProportionned.x / 2f, scaleProportionned.y / 2f);
		Vector2 pivot = new Vector2(_pivot.x * 2f - 1f, _pivot.y * 2f - 1f);

		//Here, we apply the new scale to the right y or z
		if(_yIsHeight)
		{
			transform.localScale = new Vector3(scaleProportionned.x, scaleProportionned.y, transform.localScale.z);
			if(_recenter) //If true the gameobject will be repositioned to keep the pivot
				transform.localPosition = _originalPosition + transform.localRotation * new Vector3(meshSize.x * pivot.x - localTextureSize.x * pivot.x, meshSize.y * pivot.y - localTextureSize.y * pivot.y, 0);
		}
		else
		{
			transform.localScale = new Vector3(scaleProportionned.x, transform.localScale.y, scaleProportionned.y);
			if(_recenter) //If true the gameobject will be repositioned to keep the pivot
				transform.localPosition = _originalPosition + transform.localRotation * new Vector3(meshSize.x * pivot.x - localTextureSize.x * pivot.x, 0, meshSize.y * pivot.y - localTextureSize.y * pivot.y);
		}
	}
}
