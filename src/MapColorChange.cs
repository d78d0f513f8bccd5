/*
 * Shows the SpriteData entry at index id on MapImage, ignoring ids past the array's end.
 */
using UnityEngine;

public class MapColorChange : MonoBehaviour {

    public Sprite[] SpriteData;
    public SpriteRenderer MapImage;

    public void ChangeColor(int id)
    {
        if (id >= SpriteData.Length)
            return;
        MapImage.sprite = SpriteData[id];
    }
}
