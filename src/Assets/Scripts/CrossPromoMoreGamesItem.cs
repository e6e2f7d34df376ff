/*
 * Copies a promoted game's name and sprite into its title text and thumbnail image when Initialize
 * is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossPromoMoreGamesItem : MonoBehaviour
{

    public CrossPromoGame gamePromo;
    public Text title;
    public Image thumbnail;

    public void Initialize(CrossPromoGame _game)
    {
        gamePromo = _game;
        title.text = gamePromo.name;
        thumbnail.sprite = gamePromo.sprite;
    }

}
