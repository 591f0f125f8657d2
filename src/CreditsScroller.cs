/*
 * Scrolls a label through the visible box of its panel's collider in an endless loop, moving it by
 * a scroll fraction that grows 0.05 per second.
 */
using UnityEngine;

public class CreditsScroller : MonoBehaviour 
{
	public UILabel oTextLabel;//テキスト

	private float mTextSize;

	private float mWindowSize;//テキストが見えている面積
	
	private Vector2 mCenterPos = Vector2.zero;//中心
	
	private Vector3 mTextPos = Vector3.zero;//テキストの座標

	private float mScrollPercent;//％

	private float mScrollSpeed = 0.05f;//速度

	private Transform _transform;
	
	private void Awake()
	{
		if( oTextLabel == null )
		{
			oTextLabel = GetComponent<UILabel>();
		}
		// Scaled by the local y scale so the height is in the same units as the collider size.
		mTextSize = oTextLabel.height * transform.localScale.y;
		Debug.Log("mTextSize : " + mTextSize);
		mWindowSize = (oTextLabel.panel.collider as BoxCollider).size.y;
		mCenterPos = (oTextLabel.panel.collider as BoxCollider).center;
		// Cached before SetScrollPos, which writes the position through it.
		_transform = transform;
		mTextPos.z = _transform.localPosition.z;
		SetScrollPos();
	}
	
	private void SetScrollPos()
	{
		// At fraction 0 the text sits just below the window, and at 1 just above it; text 200 and
		// window 100 give -150 to +150 around the center.
		float start = -((mTextSize / 2) + (mWindowSize / 2));
		float len  = (mTextSize + mWindowSize) * mScrollPercent;
		mTextPos.y = start + len + mCenterPos.y;
		_transform.localPosition = mTextPos;
	}

	private void Update()
	{
		mScrollPercent += mScrollSpeed * Time.deltaTime;
		// Wraps back to 0 about every 20 seconds at the default speed.
		if( mScrollPercent > 1 )
		{
			mScrollPercent = 0;
		}
		SetScrollPos();
	}
}
