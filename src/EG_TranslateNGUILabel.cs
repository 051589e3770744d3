/*
 * Shows a translated string on the UILabel of the same object, using the label's own text as the
 * key when none is set. Each update re-registers with the core so that the label refreshes when
 * translations change.
 */
using UnityEngine;

using welvalin;
using welvalin.welvalin.util;
using System;

public class EG_TranslateNGUILabel : MonoBehaviour 
{
	public string key;
	
	private bool mStarted = false;

	[SerializeField]
	private bool setUppercase = false;

	public string Value
	{
		set
		{
			if(!string.IsNullOrEmpty(value))
			{
				UILabel label = GetComponent<UILabel>();
				
				if(label != null)
				{
					label.text = setUppercase?value.ToUpper():value;
				}
			}	
		}
	}

	public string GetValue()
	{
		UILabel label = GetComponent<UILabel>();
		
		if(label != null)
		{
			return label.text;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Unity calls OnEnable before Start, so mStarted delays the first localization to Start; later
	/// re-enables localize again.
	/// </summary>
	void OnEnable () { if (mStarted) OnLocalize(); }
	
	void Start ()
	{
		mStarted = true;
		OnLocalize();
	}

	void OnDestroy()
	{
		if(EG_Core.GetInstance()!=null)
		{
			EG_Core.GetInstance().Unsuscribe(UpdateTranslation);
		}
	}

	void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel lbl = GetComponent<UILabel>();
			
			if(lbl!=null)
			{
				// With no key, the label's current text becomes the key, and from then on it stays
				// fixed.
				key = lbl.text;
			}
		}
		
		UpdateTranslation();
	}
	
	void UpdateTranslation()
	{
		if(!string.IsNullOrEmpty(key) && EG_Core.GetInstance()!=null)
		{
			// Suscribe da un fallo que si llama varias veces se suscribira varias veces y llamara varias veces al mismo callback
			EG_Core.GetInstance().Unsuscribe(UpdateTranslation);
			EG_Core.GetInstance().Suscribe(UpdateTranslation);
			
			// The Value setter ignores null or empty results, which leaves the previous text in
			// place.
			Value = EG_Core.GetInstance().GetString(key);
		}
	}
}
