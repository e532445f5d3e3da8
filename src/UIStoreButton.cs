/*
 * Holds references to one store entry's widgets: description, price, icon, bought marker, discount
 * and banner.
 */
using UnityEngine;

public class UIStoreButton : MonoBehaviour {

	public UILabel desc;
	public UILabel price;
	public UISprite icon;
	public UIButtonMessageProp buttonMessageProp;
	public GameObject bought;
	public GameObject discountObject;
	public UILabel discount;
	public UITexture banner;
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
