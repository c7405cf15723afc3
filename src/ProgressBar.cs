/*
 * Drives a filled Image child named "imageProgress" as a progress bar. Awake finds that child.
 * SetProgress sets its fill amount directly or tweens it with LeanTween, and for HORIZONTAL_REVERS
 * it also slides the image left as it empties. Type must be assigned after Awake, because its
 * setter reads the image's width and start position.
 */
using System;

using UnityEngine.UI;
using UnityEngine;


public class ProgressBar : MonoBehaviour
{
	ProgressBarType			m_type;
	Image					m_progressImage = null;	

	float					m_progressImageSize;
	Vector2					m_startPos = new Vector2();

	// Public methods	

	public void SetProgressImage(Sprite newSprite)
	{
		m_progressImage.sprite = newSprite;
		m_progressImage.SetNativeSize();
	}

	// C# Properies

	public ProgressBarType Type
	{
		set
		{
			m_type = value;

			if (m_type == ProgressBarType.HORIZONTAL_REVERS)
			{
				Rect rect = m_progressImage.rectTransform.rect;

				m_progressImageSize = rect.width;
				m_startPos = m_progressImage.rectTransform.localPosition;
			}
		}
		get
		{
			return(m_type);
		}
	}

	public float GetProgress()
	{
		return(m_progressImage.fillAmount);
	}
	
	public float GetProgressImageCurrentWidth()
	{
		return(m_progressImage.preferredWidth * m_progressImage.fillAmount);
	}


	public void SetProgress(float progress, bool needTween = false, float progressCoeff = 1.0f, float time = 0.4f)
	{
		float startValue = m_progressImage.fillAmount;
		// progressCoeff scales the target: progress 0.5 with a coefficient of 0.8 fills to 0.4.
		float endValue = progress * progressCoeff;

		if (needTween == true)
		{
			LeanTween.value(m_progressImage.gameObject, startValue, endValue, time).setOnUpdate( (float value) => { UpdateClipRect(value); });
		}
		else
		{
			UpdateClipRect(endValue);
		}
	}
			
	// MonoBehaviour methods

	void Awake()
	{
		InitProgressImage();
	}

	// Private methods
	
	private void InitProgressImage()
	{
		foreach (Transform child in transform)
		{
			if (child.gameObject.name == "imageProgress")
			{
				m_progressImage = child.gameObject.GetComponent<Image>();
				break;
			}
		}

		if (m_progressImage == null)
		{
			CommonFunctions.myassert(false, "ImageProgress object not found");
		}
	}
	
	private void UpdateClipRect(float valueTo)
	{
		if (m_type == ProgressBarType.HORIZONTAL_REVERS)
		{
			Vector2 newPos = m_startPos;
			// The shift equals the unfilled width. With a width of 200 and a value of 0.25, the
			// image sits 150 units left of its start position.
			newPos.x -= (m_progressImageSize - (m_progressImageSize * valueTo));
			m_progressImage.rectTransform.localPosition = newPos;
		}

		m_progressImage.fillAmount = valueTo;
	}
}
