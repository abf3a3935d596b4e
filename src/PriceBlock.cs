/*
 * Shows an integer price as text in its label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PriceBlock : MonoBehaviour
{
	[SerializeField] private Text PriceText;

	public void SetPrice(int price)
	{
		PriceText.text = price.ToString();
	}
}
