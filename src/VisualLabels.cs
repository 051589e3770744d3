/*
 * Reads and writes a UILabel's text, falling back in Awake to the label on the same object.
 */
using UnityEngine;

public class VisualLabels : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	private void Awake()
	{
		if(label == null)
		{
			label = GetComponent<UILabel>();
		}
	}

	public void SetText(string text)
	{
		label.text = text;
		
	}

	public string GetText()
	{
		return label.text;
	}
}
