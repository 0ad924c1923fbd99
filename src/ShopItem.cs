/*
 * A touchable shop button that carries its price label.
 */
using UnityEngine;

public class ShopItem : TouchManager {

    public UILabel priceLabel;
}
