/*
 * Builds one label per PickupType from a hidden prototype. Each frame it stacks the labels of
 * loggable powerups with positive PlayerStats values, largest value on top, and parks the rest
 * below the stack.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class UIPowerupStack : MonoBehaviour {

	public float labelSpacing = 32f;
	public Text messageLabel,
				ghostMessageLabel, 
				stackLabelPrototype;
	Text[] stackLabels;

	void Start(){
		stackLabels = new Text[(int)PickupType.COUNT];
		for (int i = 0; i < (int)PickupType.COUNT; i++) {
			Text label = Instantiate( stackLabelPrototype );
			label.gameObject.SetActive( true );
			label.name = ((PickupType)i).ToString();
			label.text = label.name;
            label.rectTransform.SetParent(transform, true);
			label.rectTransform.localScale = Vector3.one;
			// A zero x in sizeDelta makes the label's width follow its anchors.
			label.rectTransform.sizeDelta = new Vector2( 0, label.rectTransform.sizeDelta.y);
			stackLabels[i] = label;
		}
	}

	void Update(){
		List<KeyValuePair<PickupType, float>> powerupsToShow = PlayerStats.values.ToList();
		powerupsToShow = powerupsToShow.FindAll( ( p ) => { return p.Value > 0 && Pickup.ShouldLogPickup( p.Key ); } );
		powerupsToShow.Sort( (firstPair,nextPair) => { return nextPair.Value.CompareTo(firstPair.Value); } );
		foreach( Text t in stackLabels ){
			t.rectTransform.anchoredPosition = new Vector2( 0, -2 * labelSpacing );
		}
		for( int i = 0; i < powerupsToShow.Count; i++ ){
			// Row height counts down from the top: with three labels shown and spacing 32, the
			// largest value sits at 64, then 32, then 0. Indexing by enum value relies on
			// PickupType values running from 0 to COUNT−1.
			stackLabels[(int)powerupsToShow[i].Key].rectTransform.anchoredPosition = new Vector2( 0, (powerupsToShow.Count - i -  1) * labelSpacing );
		}
	}

}
