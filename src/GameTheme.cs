/*
 * Holds one ring colour theme: its icon, purchase flags and back, ring and wall colours. FillIcon
 * hides the given image when no icon is set and shows it otherwise. The price comes from the
 * shared prices manager, chosen by the special flag, and the number is the theme's 1-based place
 * in the themes list.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A colour set for the rings; the object name is its id.
/// </summary>
public class GameTheme : MonoBehaviour
{
	public Sprite Icon;
	public bool IsSpecial;
	public bool DisabledForPurchase;
	public bool PurchaseForSubscription;

	public Color BackColor;
	public Color RingColor;
	public Color WallColor;

	public string ThemeId => gameObject.name;

	public void FillIcon(Image iconImage)
	{
		if (Icon == null)
		{
			iconImage.gameObject.SetActive(false);
			return;
		}
		iconImage.gameObject.SetActive(true);
		iconImage.sprite = Icon;
	}

	public int GetPrice()
	{
		return IsSpecial ? Singleton<PricesManager>.Instance.SpecialThemePrice : Singleton<PricesManager>.Instance.StandartThemePrice;
	}

	public int GetNumber()
	{
		// IndexOf returns -1 for a theme missing from the list, so the number is then 0.
		return Singleton<ThemesPlayersManager>.Instance.Themes.IndexOf(this) + 1;
	}
}
