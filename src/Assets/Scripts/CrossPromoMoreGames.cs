/*
 * Shows a full-screen list of promoted games. Start fills the parent rect, disables Back and
 * starts a coroutine that waits until Advertising reports the promos loaded. It then hides the
 * spinner, enables Back and creates one prefab item per game under content; clicking an item opens
 * that game's url. Back or Escape triggers the hide animation, and its completion runs
 * completeCallback and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CrossPromoMoreGames : MonoBehaviour
{
    public GameObject crossPromoItemPrefab;
    public RectTransform content;
    public GameObject loadingAnimation;
    public Button btnBack;
    public OnCallback completeCallback;

    void Start()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;

        transform.localScale = Vector3.one;

        // Back stays off until the promos load, and Update also checks interactable, so Escape
        // cannot close the panel while it waits.
        btnBack.interactable = false;
        StartCoroutine(IsCrossPromoReady(() =>
        {
            List<CrossPromoGame> gamePromos = Advertising.Instance.GetCrossPromoGames();
            loadingAnimation.SetActive(false);
            btnBack.interactable = true;

            for (int i = 0; i < gamePromos.Count; i++)
            {
                CrossPromoGame promoGame = gamePromos[i];
                GameObject crossPromoItem = Instantiate(crossPromoItemPrefab);
                CrossPromoMoreGamesItem cpmItem = crossPromoItem.GetComponent<CrossPromoMoreGamesItem>();
                cpmItem.Initialize(promoGame);
                cpmItem.transform.SetParent(content);
                cpmItem.transform.localScale = Vector3.one;
                // promoGame is declared inside the loop, so each listener captures its own game
                // rather than the last one.
                cpmItem.GetComponent<Button>().onClick.AddListener(delegate
                {
                    Debug.Log("CrossPromoMoreGamesItem::OnClick");
                    Application.OpenURL(promoGame.url);
                });
            }

        }));
    }

    public static IEnumerator IsCrossPromoReady(OnCallback _completeCallback)
    {
        // Checks once per frame with no timeout, so if the promos never load the callback never
        // runs.
        while (!Advertising.Instance.IsCrossPromoLoaded())
        {
            yield return null;
        }
        _completeCallback();
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && btnBack.interactable)
        {
            OnBackPressed();
        }
    }

    public void OnBackPressed()
    {
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1f);
        GetComponent<Animator>().SetTrigger("hide");
    }

    public void OnAnimationHideComplete()
    {
        if (completeCallback != null)
        {
            completeCallback();
        }
        Destroy(gameObject);
    }

}
