/*
 * Chooses this thumbnail's sprite from the model: chapter 1 always gets the normal sprite, a
 * chapter that is not enabled gets the locked one, and otherwise chapters up to one past the saved
 * chapter are normal and later ones disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterThumbnail : MonoBehaviour
{
    public Sprite spriteNormal;
    public Sprite spriteLocked;
    public Sprite spriteDisabled;
    public int chapter;

	// Use this for initialization
	void Start ()
    {
        UpdateThumbnail();
	}

    public void UpdateThumbnail()
    {
        Image image = GetComponent<Image>();

        if(chapter == 1)
        {
            image.sprite = spriteNormal;
            return;
        }

        if(!Model.Instance.IsChapterEnabled(chapter))
        {
            image.sprite = spriteLocked;
            return;
        }

        int incompleteChapter = Model.Instance.GetSavedChapter() + 1;

        // E.g. saved chapter 2 makes chapter 3 normal and chapter 4 disabled.
        image.sprite = incompleteChapter >= chapter ? spriteNormal : spriteDisabled;
    }
	
}
