using UnityEngine;
using UnityEngine.UI;

public class ImageUtil
{
    /// <summary>
    /// Puts the sprite at that Resources path onto the image.
    /// </summary>
    public static void SetSprite(Image image, string spriteName)
    {
        image.sprite = Resources.Load<Sprite>(spriteName);
    }
}
