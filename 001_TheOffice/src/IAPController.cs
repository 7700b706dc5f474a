/*
 * Handles a successful purchase: it unlocks the character whose name matches the product id, hides
 * the purchase text and records the purchase, which stops interstitial ads. GetFormattedPrice
 * always returns an empty string.
 */
using UnityEngine;

public class IAPController : MonoBehaviour {

	public string[] productIdentifiers;
	public static string[] formattedPrices;

	public static string GetFormattedPrice (string productId)
	{
		return string.Empty;
	}

	//success responses:	
	public static void UnlockProduct(string productIdentifier)
	{	
		//prod identifiers are same as character names for now;
		CharacterManager.UnlockCharacter(productIdentifier);
		UIManager.instance.hideIapText();
		PlayerPrefsHelper.saveUserDidMakeIAP();
	}
}
