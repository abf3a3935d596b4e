using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives a group of texts one font size, the smallest among them.
/// </summary>
public class TextEqualer : MonoBehaviour
{
	[SerializeField] private List<Text> Texts = new List<Text>();

	public void EqualTexts()
	{
		int size = Texts.Aggregate(int.MaxValue, (min, text) => Mathf.Min(min, text.fontSize));
		foreach (var text in Texts)
			text.fontSize = size;
	}
}
