/*
 * Fills one row of a level recap: the level number text, the badge and gun sprites, and the tint
 * of the mask image, all set in one SetParameters call.
 */
using UnityEngine;
using UnityEngine.UI;

public class SGLevelRecapItem : MonoBehaviour
{
    [SerializeField] private Text _levelNumber;
    [SerializeField] private Image _badgeImg;
    [SerializeField] private Image _gunImg;
    [SerializeField] private Image _maskColor;

    public void SetParameters(int levelNumber, Sprite badgeSprite, Sprite gunSprite, Color col)
    {
        _levelNumber.text = levelNumber.ToString();
        _badgeImg.sprite = badgeSprite;
        _gunImg.sprite = gunSprite;
        _maskColor.color = col;
    }
}
